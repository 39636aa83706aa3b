using System;

using X = Microsoft.Maui.Controls.Xaml;

using Rock.Common.Mobile.Enums;
using DevicePlatform = Rock.Common.Mobile.Enums.DevicePlatform;

namespace IxroVo.Conversion
{
	/// <summary>
	/// Provides a simplified platform based value where different values can be provided
	/// per operating system. Use this instead of the Xamarin.Forms OnPlatform converter.
    /// 
    /// THIS EXTENSION IS OBSOLETE!
    /// USE Microsoft.Maui.Controls.Xaml.OnPlatformExtension instead.
	/// </summary>
    /// <example>
    /// <xml>
    /// <conv:OnDevicePlatform x:TypeArguments="x:Int32" iOS="15" Android="23" />
    /// </xml>
    /// </example>
    [Obsolete( "This class is obsolete. Please use Microsoft.Maui.Controls.Xaml.OnPlatformExtension for a cross-platform alternative." )]
	public class OnDevicePlatform : X.IMarkupExtension<object>
	{
		/// <summary>
		/// The value to be used when the platform is Android.
		/// </summary>
		public object Android { get; set; }

        /// <summary>
        /// The value to be used when the platform is iOS.
        /// </summary>
        public object iOS { get; set; }

        /// <summary>
        /// The value to be used when the device platform is not specified.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Gets the provided value.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue( IServiceProvider serviceProvider)
		{
            // Each platform falls back to Default when its own value is null, and other platforms
            // always get Default.
            if (AppState.Current.DeviceData.DevicePlatform == DevicePlatform.Android )
            {
                return Android ?? Default;
            }
            else if ( AppState.Current.DeviceData.DevicePlatform == DevicePlatform.iOS )
            {
                return iOS ?? Default;
            }

            return Default;
        }

        /// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue( IServiceProvider serviceProvider)
		{
            return ( this as X.IMarkupExtension<object> ).ProvideValue( serviceProvider );
        }
	}
}
