/*
 * Holds the inputs for an SMS-sending action as a XAML markup extension: a bindable message and a
 * list of recipients. The object itself is returned as the extension's value, so markup can build
 * and bind it in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

using RestSharp;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Action for sending an SMS message.
    /// </summary>
    [ContentProperty( "Recipients" )]
    public class SendSmsParameters : BindableObject, IMarkupExtension<SendSmsParameters>
    {
        #region Properties

        /// <summary>
        /// The message property.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create( nameof( Message ),
            typeof( string ),
            typeof( SendSmsParameters ),
            string.Empty,
            BindingMode.TwoWay );

        /// <summary>
        /// Bindable, so it can follow a binding; when unset it reads as an empty string, not null.
        /// </summary>
        public string Message
        {
            get { return ( string ) GetValue( MessageProperty ); }
            set { SetValue( MessageProperty, value ); }
        }

        /// <summary>
        /// A plain property, not bindable, and the XAML content property; it has no initializer, so
        /// it stays null until assigned.
        /// </summary>
        [TypeConverter( typeof( ListStringTypeConverter ) )]
        public List<string> Recipients { get; set; }

        #endregion

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns></returns>
        public SendSmsParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( ( IMarkupExtension<SendSmsParameters> ) this ).ProvideValue( serviceProvider );
        }
    }
}
