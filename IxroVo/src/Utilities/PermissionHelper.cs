using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Wraps MAUI permission checks so that callers get a simple granted or not-granted result.
    /// </summary>
    public static class PermissionHelper
    {
        /// <summary>
        /// Ensures that the application has permission to use the device's camera.
        /// </summary>
        /// <returns>True if permission has been granted, otherwise false;</returns>
        public static async Task<bool> AskForCameraPermissionAsync()
        {
            // The check and request run on the main thread because a permission request can show
            // system UI.
            return await MainThread.InvokeOnMainThreadAsync( async () =>
            {
                try
                {
                    // on iOS you need to set MediaDeviceUsageDescription in the Info.plist
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    // Ask for permission if needed
                    if ( status != PermissionStatus.Granted )
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    return status == PermissionStatus.Granted;
                }
                catch ( Exception )
                {
                    // Any failure while checking or requesting counts as not granted, so callers
                    // never see the exception.
                    return false;
                }
            } );
        }

        /// <summary>
        /// Returns the status of the requested permission.
        /// </summary>
        /// <typeparam name="TPermission">The type of permission to return the status of.</typeparam>
        /// <returns>The permission status.</returns>
        public static async Task<PermissionStatus> GetPermissionStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            // This only reads the status and never prompts the user.
            return await Permissions.CheckStatusAsync<TPermission>();
        }

        /// <summary>
        /// Verifies if the specified permission has been granted and then asks
        /// for permission if it has not been asked before or we think it will
        /// work therefore attempting a best effort to get the permission without
        /// breaking the user experience.
        /// </summary>
        /// <typeparam name="TPermission">The type of permission to verify or request.</typeparam>
        /// <returns><c>true</c> if we have or now have the permission; otherwise <c>false</c></returns>
        public static async Task<bool> VerifyOrRequestPermissionAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();

            // The request is made only when the permission is missing and a prompt is likely to
            // appear. Otherwise the current status is returned without showing anything.
            if ( status != PermissionStatus.Granted && ShouldAskForPermission( status ) )
            {
                status = await Permissions.RequestAsync<TPermission>();
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Verifies the permission as been granted.
        /// </summary>
        /// <typeparam name="TPermission">The type of permission to verify.</typeparam>
        /// <returns><c>true</c> if we have the permission; otherwise <c>false</c></returns>
        public static async Task<bool> VerifyPermissionAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();

            // This never prompts, even when the permission has not been asked for yet.
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Determines if we should ask for permission.
        /// </summary>
        /// <param name="status">The permission status.</param>
        /// <returns><c>true</c> if should ask for permission; otherwise <c>false</c></returns>
        private static bool ShouldAskForPermission( PermissionStatus status )
        {
            // Checking the status always prompts the user if permission has
            // not been asked for yet so we can bail out early.
            if ( status == PermissionStatus.Unknown )
            {
                // Unknown means the user has never been asked, so a request will show the prompt.
                return true;
            }

            // On Android, Denied is reported both before the first request and after a
            // refusal, and asking prompts in both cases; only after "Don't ask again" does
            // the request return Denied without a prompt. iOS never prompts again once
            // the permission was denied.
            return status == PermissionStatus.Denied
                && DeviceInfo.Platform == DevicePlatform.Android;
        }
    }
}
