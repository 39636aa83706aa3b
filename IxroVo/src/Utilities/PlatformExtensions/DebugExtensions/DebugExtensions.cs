#if ANDROID
using Android.Content;
#endif

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.PlatformExtensions.DebugExtensions
{
    internal static class DebugExtensions
    {
        public static string DebugAndroidLayout( this View view )
        {
            return string.Empty;
        }
    }
}
