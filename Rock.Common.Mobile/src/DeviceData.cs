using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// What the app tells the server about the device, with every request.
    /// </summary>
    public class DeviceData
    {
        /// <summary>
        /// The kind of device.
        /// </summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// The operating system.
        /// </summary>
        public DevicePlatform DevicePlatform { get; set; }

        /// <summary>
        /// The maker of the device.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// The model of the device.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The name the owner gave the device.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The version of the application.
        /// </summary>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// The version of the app's shell code.
        /// </summary>
        public string ShellVersion { get; set; }

        /// <summary>
        /// How many device pixels make one display unit.
        /// </summary>
        public double Density { get; set; }

        /// <summary>
        /// The width of the screen in display units.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// The height of the screen in display units.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// The current orientation of the screen.
        /// </summary>
        public DeviceOrientation Orientation { get; set; }
    }
}
