// Stands in for SkiaSharp.Extended.UI's SKLottieViewResources (not served here): the resource
// dictionary App.xaml merges for the Lottie view. The stand-in view needs no template, so it is empty.

using Microsoft.Maui.Controls;

namespace SkiaSharp.Extended.UI.Controls.Themes
{
    /// <summary>
    /// The resources of <see cref="SkiaSharp.Extended.UI.Controls.SKLottieView"/>.
    /// </summary>
    public class SKLottieViewResources : ResourceDictionary
    {
    }
}
