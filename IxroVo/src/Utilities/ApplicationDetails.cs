using IxroVo.Models;

namespace IxroVo.Utilities
{
    /// <summary>
    /// The versions of the application, its shell and the downloaded package.
    /// </summary>
    public class ApplicationDetails
    {
        /// <summary>
        /// Gets the version id of the application package downloaded from the server.
        /// </summary>
        public int PackageVersion => LocalSettingService.GetCurrentSettings()?.VersionId ?? 0;

        /// <summary>
        /// Gets the version of the shell, the compiled application code.
        /// </summary>
        public string ShellVersion => typeof( ApplicationDetails ).Assembly.GetName().Version?.ToString();

        /// <summary>
        /// Gets the version of the application as the store shows it.
        /// </summary>
        public string ApplicationVersion => AppInfo.Current.VersionString;

        /// <summary>
        /// Gets the build number of the application.
        /// </summary>
        public string BuildVersion => AppInfo.Current.BuildString;

        /// <summary>
        /// Determines if the application package asks for the legacy styles.
        /// </summary>
        /// <returns><c>true</c> if the legacy styles are used.</returns>
        public static bool UseLegacyStyleMode()
        {
            return LocalSettingService.GetCurrentSettings()?.UseLegacyStyles ?? false;
        }
    }
}
