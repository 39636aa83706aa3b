/*
 * Supplies the permission list that MAUI checks or requests for posting notifications. The list
 * holds one runtime entry only when the device runs API 33 or later, the app targets Tiramisu or
 * higher, and the manifest declares the permission.
 */
using Android;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;

namespace IxroVo.Droid
{
    public class PostNotificationPermission : Permissions.BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var results = new List<(string androidPermission, bool isRuntime)>();

                // Only add the permission if supported and declared
                if ( OperatingSystem.IsAndroidVersionAtLeast( 33, 0 ) &&
                    global::Android.App.Application.Context.ApplicationInfo.TargetSdkVersion >= Android.OS.BuildVersionCodes.Tiramisu &&
                    Permissions.IsDeclaredInManifest( Manifest.Permission.PostNotifications ) )
                {
                    results.Add( (Manifest.Permission.PostNotifications, true) );
                }

                // If any condition fails, the array is empty.
                return results.ToArray();
            }
        }
    }
}
