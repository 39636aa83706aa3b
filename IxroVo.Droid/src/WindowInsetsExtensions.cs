using System;
using Android.Graphics;
using Android.Views;

namespace IxroVo.Droid
{
    public static class WindowInsetsExtensions
    {
        /// <summary>
        /// Gets the minimum safe distances for the insets, taking into account stable insets,
        /// display cutout, and fallback to system insets.
        /// </summary>
        /// <param name="insets"></param>
        /// <returns></returns>
        public static Rect GetMinimumSafeDistance( this WindowInsets insets )
        {
            // Each edge takes the largest of the stable, system-window and cutout-safe insets, and
            // a missing cutout counts as 0. E.g. top values 63, 0 and 80 give 80.
            return new Rect
            {
                // Using stable insets for this test since we typically display this behind the status bar
                Left = Math.Max( insets.StableInsetLeft, Math.Max( insets.SystemWindowInsetLeft, insets.DisplayCutout?.SafeInsetLeft ?? 0 ) ),
                Top = Math.Max( insets.StableInsetTop, Math.Max( insets.SystemWindowInsetTop, insets.DisplayCutout?.SafeInsetTop ?? 0 ) ),
                Right = Math.Max( insets.StableInsetRight, Math.Max( insets.SystemWindowInsetRight, insets.DisplayCutout?.SafeInsetRight ?? 0 ) ),
                Bottom = Math.Max( insets.StableInsetBottom, Math.Max( insets.SystemWindowInsetBottom, insets.DisplayCutout?.SafeInsetBottom ?? 0 ) )
            };
        }
    }
}
