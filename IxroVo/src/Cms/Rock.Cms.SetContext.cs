/*
 * Holds the inputs for an action that sets a named context value: a bindable name and a nullable
 * Guid value, both defaulting to null. The object acts as its own markup extension value, so XAML
 * that uses it as an extension gets this same instance back, bindings included.
 */
using System;
using System.ComponentModel;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Action for setting a context value.
    /// </summary>
    public class SetContextParameters : BindableObject, IMarkupExtension<SetContextParameters>
    {
        #region Properties

        /// <summary>
        /// The name property.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create( nameof( Name ),
            typeof( string ),
            typeof( SetContextParameters ),
            null,
            BindingMode.TwoWay );

        public string Name
        {
            get { return ( string ) GetValue( NameProperty ); }
            set { SetValue( NameProperty, value ); }
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ),
            typeof( Guid? ),
            typeof( SetContextParameters ),
            null,
            BindingMode.TwoWay );

        /// <summary>
        /// The named converter is used when XAML supplies the value as text; null stays a valid
        /// value, and it is also the default.
        /// </summary>
        [TypeConverter( typeof( NullableGuidTypeConverter ) )]
        public Guid? Value
        {
            get { return ( Guid? ) GetValue( ValueProperty ); }
            set { SetValue( ValueProperty, value ); }
        }

        #endregion

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns></returns>
        public SetContextParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        /// <summary>
        /// The non-generic interface member, used by the XAML loader, forwards to the typed method,
        /// so both return this instance.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( ( IMarkupExtension<SetContextParameters> ) this ).ProvideValue( serviceProvider );
        }
    }
}
