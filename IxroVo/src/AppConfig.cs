namespace IxroVo
{
    /// <summary>
    /// This class is used by the build system to perform text replacements and other
    /// modifications on the app as necessary for it to work correctly on your particular
    /// Rock system.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// The Rock Application Id. This value is provided by your Rock system and will be
        /// shown under the "Mobile App Info" section in.
        /// </summary>
        public const int AppId = 12;

        /// <summary>
        /// The url to your Rock API. This is used to communicate between the app and Rock.
        /// </summary>
        public const string ApiUrl = "https://app-server.example/api";

        /// <summary>
        /// The API Key to use while communicating with the Rock Server.
        /// </summary>
        public const string ApiKey = "YOUR_API_KEY";

        #region AppCenter

        /// <summary>
        /// Gets the iOS version of the App Center SDK key for analytics
        /// </summary>
        /// <value>
        /// The app center SDK iOS.
        /// </value>
        public const string AppCenterSdkKey_iOS = "";

        /// <summary>
        /// Gets the Android version of the App Center SDK key for analytics
        /// </summary>
        /// <value>
        /// The app center SDK android.
        /// </value>
        public const string AppCenterSdkKey_Android = "";

        #endregion

        #region Firebase

        /// <summary>
        /// The Firebase application id
        /// </summary>
        public const string Firebase_ApplicationId = "YOUR_FIREBASE_APPLICATION_ID";

        /// <summary>
        /// The Firebase project identifier
        /// </summary>
        public const string Firebase_ProjectId = "example-project";

        /// <summary>
        /// The Firebase application programming interface key
        /// </summary>
        public const string Firebase_ApiKey = "YOUR_FIREBASE_API_KEY";

        /// <summary>
        /// The Firebase sender identifier
        /// </summary>
        public const string Firebase_SenderId = "YOUR_FIREBASE_SENDER_ID";

        #endregion

        /// <summary>
        /// The number of milliseconds to wait before giving up on API calls.
        /// </summary>
        public const int ApiTimeout = 30000;

        /// <summary>
        /// A flag to indicate that authentication and push notifications will not
        /// process which causes the app to display the demo interface and data.
        /// </summary>
        private const bool DemoMode = false;

        /// <summary>
        /// The ABI version to use when talking with a Rock server.
        /// </summary>
        public const int AbiVersion = 5;

        /// <summary>
        /// Returns true if the application is in demo mode.
        /// </summary>
        public static bool IsDemoMode
        {
            // DemoMode is private and exposed only through this getter, so other assemblies read
            // its value from this assembly when they run. The public constants in this class
            // behave differently: C# copies them into each assembly that references them at
            // compile time, so changing one needs those assemblies rebuilt as well.
            get
            {
                // The value is fixed when this class is compiled and cannot be switched while the
                // app runs. A true result means authentication and push notifications are not
                // processed and the demo interface and data are shown instead.
                return DemoMode;
            }
        }
    }
}
