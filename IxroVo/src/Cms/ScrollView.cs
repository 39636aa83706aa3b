namespace IxroVo.Cms
{
    /// <summary>
    /// A scroll view with additional display options.
    /// </summary>
    public class ScrollView : Microsoft.Maui.Controls.ScrollView
    {
        /// <summary>
        /// Gets or sets a value indicating whether should the content scroll
        /// past the edges of the views bounds. This is only support on iOS and
        /// will be ignored on Android devices.
        /// </summary>
        /// <value><c>true</c> if this view should return bounce; otherwise, <c>false</c>.</value>
        public bool IsBounceEnabled
        {
            // Defaults to true. This class only stores the flag and applies nothing itself.
            get => ( bool ) GetValue( IsBounceEnabledProperty );
            set => SetValue( IsBounceEnabledProperty, value );
        }

        /// <summary>
        /// The IsBounceEnabled BindableProperty.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsBounceEnabledProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( IsBounceEnabled ), typeof( bool ), typeof( ScrollView ), true );

        /// <summary>
        /// Defaults to false. Like IsBounceEnabled, this class only stores the value and applies
        /// nothing itself.
        /// </summary>
        public bool NoSafeArea
        {
            get => ( bool ) GetValue( NoSafeAreaProperty );
            set => SetValue( NoSafeAreaProperty, value );
        }

        /// <summary>
        /// The NoSafeArea BindableProperty.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty NoSafeAreaProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( NoSafeArea ), typeof( bool ), typeof( ScrollView ), default( bool ) );
    }
}
