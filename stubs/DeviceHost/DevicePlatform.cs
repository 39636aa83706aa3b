// Stands in for the phone's OS where MAUI Essentials has no code on plain net10.0 (its members there
// throw NotImplementedInReferenceAssembly): permission prompts are answered "granted", as a user who
// allows them does, and picked files are read from this machine's disk, with their content type told
// by their extension, as the phone's file provider does. Essentials' own methods are patched (Harmony),
// so the app calls them as it does on the phone.

using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The phone's permissions and file reads.
    /// </summary>
    public static class DevicePlatform
    {
        private static readonly Dictionary<string, string> _contentTypes = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
        {
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".gif"] = "image/gif",
            [".webp"] = "image/webp",
            [".heic"] = "image/heic",
            [".pdf"] = "application/pdf",
            [".txt"] = "text/plain",
            [".csv"] = "text/csv",
            [".mp4"] = "video/mp4",
            [".mov"] = "video/quicktime",
            [".mp3"] = "audio/mpeg"
        };

        private static bool _installed;

        /// <summary>
        /// Patches Essentials' permission and file members once; call it before the app asks for either.
        /// </summary>
        public static void Install()
        {
            if ( _installed )
            {
                return;
            }

            _installed = true;

            var harmony = new Harmony( "IxroVo.DeviceHost.DevicePlatform" );
            var permission = typeof( Permissions.BasePlatformPermission );

            Patch( harmony, AccessTools.Method( permission, nameof( Permissions.BasePlatformPermission.CheckStatusAsync ) ), nameof( Granted ) );
            Patch( harmony, AccessTools.Method( permission, nameof( Permissions.BasePlatformPermission.RequestAsync ) ), nameof( Granted ) );
            Patch( harmony, AccessTools.Method( permission, nameof( Permissions.BasePlatformPermission.EnsureDeclared ) ), nameof( Declared ) );
            Patch( harmony, AccessTools.Method( typeof( FileBase ), "PlatformOpenReadAsync" ), nameof( OpenRead ) );
            Patch( harmony, AccessTools.Method( typeof( FileBase ), "PlatformGetContentType" ), nameof( ContentType ) );
        }

        private static void Patch( Harmony harmony, System.Reflection.MethodBase original, string prefix )
        {
            harmony.Patch( original, prefix: new HarmonyMethod( typeof( DevicePlatform ), prefix ) );
        }

        // The user allows every permission the app asks for.
        private static bool Granted( ref Task<PermissionStatus> __result )
        {
            __result = Task.FromResult( PermissionStatus.Granted );
            return false;
        }

        // The app declares what it asks for (its manifest is not checked here).
        private static bool Declared()
        {
            return false;
        }

        // A picked file is read from where it lies.
        private static bool OpenRead( FileBase __instance, ref Task<Stream> __result )
        {
            __result = Task.FromResult<Stream>( File.OpenRead( __instance.FullPath ) );
            return false;
        }

        // The content type the OS tells for an extension (Essentials falls back to application/octet-stream).
        private static bool ContentType( string extension, ref string __result )
        {
            __result = _contentTypes.GetValueOrDefault( extension ?? string.Empty );
            return false;
        }
    }
}
