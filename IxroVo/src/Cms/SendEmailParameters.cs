/*
 * Carries the subject, message body and recipient list for sending an email, set from XAML.
 * Subject and Message are two-way bindable and default to empty strings. Recipients is a plain
 * property: as the content property it takes what is written between the tags, converted by
 * ListStringTypeConverter. ProvideValue hands back the instance itself.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics.Text;

namespace IxroVo.Cms
{
    /// <summary>
    /// Recipients has no initializer, so it stays null unless the markup supplies recipients.
    /// </summary>
    [ContentProperty( nameof( Recipients ) )]
    public class SendEmailParameters : BindableObject, IMarkupExtension<SendEmailParameters>
    {
        /// <summary>
        /// Defaults to an empty string rather than null, so an unset subject reads as empty.
        /// </summary>
        public static readonly BindableProperty SubjectProperty =
            BindableProperty.Create(
                nameof( Subject ),
                typeof( string ),
                typeof( SendEmailParameters ),
                string.Empty,
                BindingMode.TwoWay );

        public string Subject
        {
            get => ( string ) GetValue( SubjectProperty );
            set => SetValue( SubjectProperty, value );
        }

        /// <summary>
        /// Like Subject, an unset message reads as an empty string.
        /// </summary>
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(
                nameof( Message ),
                typeof( string ),
                typeof( SendEmailParameters ),
                string.Empty,
                BindingMode.TwoWay );

        public string Message
        {
            get => ( string ) GetValue( MessageProperty );
            set => SetValue( MessageProperty, value );
        }

        /// <summary>
        /// Gets or sets the recipient.
        /// </summary>
        /// <value>The recipients.</value>
        [System.ComponentModel.TypeConverter( typeof( ListStringTypeConverter ) )]
        public List<string> Recipients { get; set; }

        /// <summary>
        /// Provides a value to be used as the binding source.
        /// </summary>
        /// <param name="serviceProvider">Provides services for markup extensions.</param>
        public SendEmailParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns this instance, so the consumer reads the same bound Subject and Message
            // values.
            return this;
        }

        /// <summary>
        /// Routes the untyped interface call to the typed method.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
    }
}
