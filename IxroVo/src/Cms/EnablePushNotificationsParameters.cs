/*
 * Carries two bindable text properties, EnabledMessage and DisabledMessage, each with a built-in
 * default. It also acts as a XAML markup extension that returns itself, so an instance with its
 * properties set can be written inline where a value is expected.
 */
using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    public class EnablePushNotificationsParameters : BindableObject, IMarkupExtension<EnablePushNotificationsParameters>
    {
        /// <summary>
        /// The default applies until a value is set or bound; reads go through GetValue, so a bound
        /// value wins.
        /// </summary>
        public static readonly BindableProperty EnabledMessageProperty = BindableProperty.Create( nameof( EnabledMessage ), typeof( string ), typeof( EnablePushNotificationsParameters ), defaultValue: "You're all set to receive push notifications." );
        public string EnabledMessage
        {
            get
            {
                return ( string )GetValue( EnabledMessageProperty );
            }
            set
            {
                SetValue( EnabledMessageProperty, value );
            }
        }


        public static readonly BindableProperty DisabledMessageProperty = BindableProperty.Create( nameof( DisabledMessage ), typeof( string ), typeof( EnablePushNotificationsParameters ), defaultValue: "Looks like you didn't allow push notifications. If you need to turn them on you can do that in your Settings app." );
        public string DisabledMessage
        {
            get
            {
                return ( string )GetValue( DisabledMessageProperty );
            }
            set
            {
                SetValue( DisabledMessageProperty, value );
            }
        }


        /// <summary>
        /// Returns the same instance rather than a copy, so values set in markup stay with it.
        /// </summary>
        public EnablePushNotificationsParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        /// <summary>
        /// The non-generic path forwards to the generic one, so both return the identical object.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( this as IMarkupExtension<EnablePushNotificationsParameters> ).ProvideValue( serviceProvider );
        }
    }
}
