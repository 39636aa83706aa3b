using System;

using X = Microsoft.Maui.Controls.Xaml;

using Rock.Common.Mobile.Enums;
using DeviceType = Rock.Common.Mobile.Enums.DeviceType;

namespace IxroVo.Conversion
{
	/// <summary>
	/// Provides a simplified device type based value where different values can be provided
	/// per device type. Use this instead of the Xamarin.Forms OnPlatform converter.
    /// 
    /// THIS EXTENSION IS OBSOLETE!
    /// USE Microsoft.Maui.Controls.Xaml.OnIdiomExtension instead.
	/// </summary>
	/// <example>
	/// <xml>
    /// <conv:OnDeviceType x:TypeArguments="x:Int32" Phone="15" Tablet="23" />
	/// </xml>
	/// </example>
    [Obsolete( "This class is obsolete. Please use Microsoft.Maui.Controls.Xaml.OnIdiomExtension for a cross-platform alternative." )]
	public class OnDeviceType : X.IMarkupExtension<object>
	{
		/// <summary>
		/// The value to be used when the device type is Phone.
		/// </summary>
		public object Phone { get; set; }

        /// <summary>
        /// The value to be used when the device type is Tablet.
        /// </summary>
        public object Tablet { get; set; }

        /// <summary>
        /// The value to be used when the device type is not specified.
        /// </summary>
        public object Default { get; set; }

        /// <summary>
        /// Gets the provided value.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public object ProvideValue( IServiceProvider serviceProvider )
		{
            // Phone and Tablet fall back to Default when null, and any other device type always
            // gets Default.
            if ( AppState.Current.DeviceData.DeviceType == DeviceType.Phone )
            {
                return Phone ?? Default;
            }
            else if ( AppState.Current.DeviceData.DeviceType == DeviceType.Tablet )
            {
                return Tablet ?? Default;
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
