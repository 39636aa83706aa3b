/*
 * Holds the values that a XAML page supplies to pray for a request: the request's identifier, an
 * optional workflow type identifier and whether to record an interaction. Each value is a two-way
 * bindable property. As a markup extension the object returns itself, so the instance that XAML
 * builds is the one the consumer receives.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;
using System;

namespace IxroVo.Cms
{
    public class PrayForRequestParameters : BindableObject, IMarkupExtension<PrayForRequestParameters>
    {
        /// <summary>
        /// Defaults to Guid.Empty because Guid is a value type and cannot be null when no value is
        /// given.
        /// </summary>
        public static readonly BindableProperty GuidProperty =
            BindableProperty.Create(
                nameof( Guid ),
                typeof( Guid ),
                typeof( PrayForRequestParameters ),
                Guid.Empty,
                BindingMode.TwoWay );

        /// <summary>
        /// The converter lets a XAML attribute string be turned into a Guid for this property.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( GuidTypeConverter ) )]
        public Guid Guid
        {
            get => ( Guid ) GetValue( GuidProperty );
            set => SetValue( GuidProperty, value );
        }

        /// <summary>
        /// Nullable and defaulting to null, so a missing workflow type stays distinct from any
        /// supplied identifier.
        /// </summary>
        public static readonly BindableProperty WorkflowTypeGuidProperty =
            BindableProperty.Create(
                nameof( WorkflowTypeGuid ),
                typeof( Guid? ),
                typeof( PrayForRequestParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// Uses the nullable converter, so attribute text can fill a Guid? rather than only a plain
        /// Guid.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( NullableGuidTypeConverter ) )]
        public Guid? WorkflowTypeGuid
        {
            get => ( Guid? ) GetValue( WorkflowTypeGuidProperty );
            set => SetValue( WorkflowTypeGuidProperty, value );
        }

        /// <summary>
        /// Defaults to true, so an interaction is recorded unless the markup sets this to False.
        /// </summary>
        public static readonly BindableProperty RecordInteractionProperty =
            BindableProperty.Create(
                nameof( RecordInteraction ),
                typeof( bool ),
                typeof( PrayForRequestParameters ),
                true,
                BindingMode.TwoWay );

        public bool RecordInteraction
        {
            get => ( bool ) GetValue( RecordInteractionProperty );
            set => SetValue( RecordInteractionProperty, value );
        }

        /// <summary>
        /// Provides a value to be used as the binding source.
        /// </summary>
        /// <param name="serviceProvider">Provides services for markup extensions.</param>
        public PrayForRequestParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns the same instance rather than a copy, so the consumer reads the values bound
            // on it.
            return this;
        }

        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
    }
}
