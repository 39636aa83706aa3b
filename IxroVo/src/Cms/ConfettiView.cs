using SkiaSharp.Extended.UI.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// A view to show colorful confetti.
    /// </summary>
    public class ConfettiView : SKConfettiView
    {
    }
}
