using Android.Views;

using Rect = Android.Graphics.Rect;

namespace IxroVo.Droid;

/// <summary>
/// Extension methods for the <see cref="WindowInsets"/> class.
/// </summary>
public static class WindowInsetsExtensions
{
    /// <summary>
    /// Gets the safe areas we need to account for should the user only have
    /// the status bar visible.
    /// </summary>
    /// <param name="insets">The window inset to operate on.</param>
    /// <returns>A <see cref="Rect"/> that describes the safe area.</returns>
    public static Rect GetMinimumSafeDistance( this WindowInsets insets )
    {
        // Each edge takes the largest of the stable, system window and display cutout insets. For
        // example, a top with stable 24, system 0 and cutout 80 gives 80. A missing cutout counts
        // as 0.
        return new Rect
        {
            Left = Math.Max( insets.StableInsetLeft, Math.Max( insets.SystemWindowInsetLeft, insets.DisplayCutout?.SafeInsetLeft ?? 0 ) ),
            Top = Math.Max( insets.StableInsetTop, Math.Max( insets.SystemWindowInsetTop, insets.DisplayCutout?.SafeInsetTop ?? 0 ) ),
            Right = Math.Max( insets.StableInsetRight, Math.Max( insets.SystemWindowInsetRight, insets.DisplayCutout?.SafeInsetRight ?? 0 ) ),
            Bottom = Math.Max( insets.StableInsetBottom, Math.Max( insets.SystemWindowInsetBottom, insets.DisplayCutout?.SafeInsetBottom ?? 0 ) )
        };
    }
}
