using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Contains the parameters that will be used when invoking the follow command.
    /// </summary>
    public class FollowParameters : BindableObject, IMarkupExtension<FollowParameters>
    {
        #region Bindable Properties

        /// <summary>
        /// The EntityId property.
        /// </summary>
        public static readonly BindableProperty EntityIdProperty =
            BindableProperty.Create( nameof( EntityId ), typeof( int ), typeof( FollowParameters ),
                0,
                BindingMode.OneWay );

        /// <summary>
        /// Gets the EntityId.
        /// </summary>
        /// <value>
        /// The EntityId.
        /// </value>
        public int EntityId
        {
            // Read through the bindable property so a value applied by XAML or a binding is what
            // the command sees. The default is 0 when nothing has been applied.
            get => (int)GetValue( EntityIdProperty );
        }

        /// <summary>
        /// The EntityTypeId property.
        /// </summary>
        public static readonly BindableProperty EntityTypeIdProperty =
            BindableProperty.Create( nameof( EntityTypeId ), typeof( int ), typeof( FollowParameters ),
                0,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the EntityTypeId.
        /// </summary>
        /// <value>
        /// The EntityTypeId.
        /// </value>
        public int EntityTypeId
        {
            // Defaults to 0 when not set, so a zero here means no entity type was given.
            get => (int)GetValue( EntityTypeIdProperty );
            set => SetValue( EntityTypeIdProperty, value );
        }

        /// <summary>
        /// The PurposeKey property.
        /// </summary>
        public static readonly BindableProperty PurposeKeyProperty =
            BindableProperty.Create( nameof( PurposeKey ), typeof( string ), typeof( FollowParameters ),
                string.Empty,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the PurposeKey.
        /// </summary>
        /// <value>
        /// The PurposeKey.
        /// </value>
        public string PurposeKey
        {
            // Defaults to an empty string rather than null, so readers can treat it as text
            // without a null check.
            get => (string)GetValue( PurposeKeyProperty );
            set => SetValue( PurposeKeyProperty, value );
        }

        /// <summary>
        /// The NotificationText property.
        /// </summary>
        public static readonly BindableProperty NotificationTextProperty =
            BindableProperty.Create( nameof( NotificationText ), typeof( string ), typeof( FollowParameters ),
                null,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the NotificationText.
        /// </summary>
        /// <value>
        /// The NotificationText.
        /// </value>
        public string NotificationText
        {
            // Defaults to null, unlike PurposeKey. Code reading it must allow for no notification
            // text at all.
            get => (string)GetValue( NotificationTextProperty );
            set => SetValue( NotificationTextProperty, value );
        }

        /// <summary>
        /// The NotificationType property.
        /// </summary>
        public static readonly BindableProperty NotificationTypeProperty =
            BindableProperty.Create( nameof( NotificationType ), typeof( NotificationType ), typeof( FollowParameters ),
                NotificationType.Information,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the NotificationType.
        /// </summary>
        /// <value>
        /// The NotificationType.
        /// </value>
        public NotificationType NotificationType
        {
            // Defaults to Information, so this value is meaningful even when no notification text
            // is set.
            get => (NotificationType)GetValue( NotificationTypeProperty );
            set => SetValue( NotificationTypeProperty, value );
        }

        /// <summary>
        /// The IsFollow property.
        /// </summary>
        public static readonly BindableProperty IsFollowProperty =
            BindableProperty.Create( nameof( IsFollow ), typeof( bool ), typeof( FollowParameters ),
                true,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the IsFollow.
        /// </summary>
        /// <value>
        /// The IsFollow.
        /// </value>
        public bool IsFollow
        {
            // Defaults to true, so a command with no IsFollow setting follows rather than
            // unfollows.
            get => (bool)GetValue( IsFollowProperty );
            set => SetValue( IsFollowProperty, value );
        }

        /// <summary>
        /// The UseHapticFeedback property.
        /// </summary>
        public static readonly BindableProperty UseHapticFeedbackProperty =
            BindableProperty.Create( nameof( UseHapticFeedback ), typeof( bool ), typeof( FollowParameters ),
                true,
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the UseHapticFeedback.
        /// </summary>
        /// <value>
        /// The UseHapticFeedback.
        /// </value>
        public bool UseHapticFeedback
        {
            // Defaults to true, so haptic feedback is on unless a page turns it off.
            get => (bool)GetValue( UseHapticFeedbackProperty );
            set => SetValue( UseHapticFeedbackProperty, value );
        }

        #endregion

        #region IMarkupExtension<FollowParameters>

        /// <inheritdoc/>
        public FollowParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returning the same instance lets XAML attribute values set on the extension reach
            // the command as-is. No copy is made, so every use of one markup element shares this
            // object.
            return this;
        }

        /// <summary>
        /// The non-generic interface is implemented explicitly so the XAML loader, which only knows
        /// IMarkupExtension, gets the same result as the typed overload.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // Forwards to the typed ProvideValue so both entry points stay in step if that method
            // ever does more than return this.
            return ( this as IMarkupExtension<FollowParameters> ).ProvideValue( serviceProvider );
        }

        #endregion
    }
}
