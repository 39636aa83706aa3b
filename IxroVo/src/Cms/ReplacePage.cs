/*
 * Defines the parameter objects for replacing the current page or pushing a new one: the target
 * page's Guid, a flag for waiting until that page is ready, and a list of Parameter children.
 * Child elements written inside the tag go into Parameters. Each change of binding context is
 * passed down to those children. PushPageParameters adds no members and only retypes the markup
 * extension result.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Utilities;

namespace IxroVo.Cms
{
    ///
    /// All objects in this file are used for syntax checking only. They are only
    /// for design purposes and are not used during the runtime.
    ///
    [ContentProperty( nameof( Parameters ) )]
    public class ReplacePageParameters : BindableObject, IMarkupExtension<ReplacePageParameters>
    {
        public static readonly BindableProperty PageGuidProperty =
            BindableProperty.Create(
                nameof( PageGuid ),
                typeof( Guid ),
                typeof( ReplacePageParameters ),
                Guid.Empty,
                BindingMode.TwoWay );

        /// <summary>
        /// The converter lets the page Guid be written as attribute text in XAML.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( GuidTypeConverter ) )]
        public Guid PageGuid
        {
            get => ( Guid ) GetValue( PageGuidProperty );
            set => SetValue( PageGuidProperty, value );
        }

        /// <summary>
        /// Defaults to false, so waiting happens only when the markup asks for it.
        /// </summary>
        public static readonly BindableProperty WaitForReadyProperty =
            BindableProperty.Create(
                nameof( WaitForReady ),
                typeof( bool ),
                typeof( ReplacePageParameters ),
                false,
                BindingMode.TwoWay );

        public bool WaitForReady
        {
            get => ( bool ) GetValue( WaitForReadyProperty );
            set => SetValue( WaitForReadyProperty, value );
        }

        /// <summary>
        /// Created once and never replaced; as the content property it receives the child elements
        /// declared inside the tag.
        /// </summary>
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Provides a value to be used as the binding source.
        /// </summary>
        /// <param name="serviceProvider">Provides services for markup extensions.</param>
        public ReplacePageParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
        /// <summary>
        /// Gives every current Parameter this object's new binding context, so bindings declared on
        /// them resolve against the same source; items added later receive it only on the next
        /// context change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach ( var item in Parameters )
            {
                SetInheritedBindingContext( item, BindingContext );
            }
        }
    }

    public class PushPageParameters : ReplacePageParameters, IMarkupExtension<PushPageParameters>
    {
        /// <summary>
        /// Hides the base method with the same body, so callers get a PushPageParameters without a
        /// cast.
        /// </summary>
        public new PushPageParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        /// <summary>
        /// Reimplemented explicitly so untyped IMarkupExtension calls on this type go to the
        /// derived ProvideValue; either path yields the same instance.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
    }
}
