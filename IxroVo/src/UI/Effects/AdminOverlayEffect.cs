using Microsoft.Maui.Controls;

using IxroVo.UI.Effects;

using System.Windows.Input;

namespace IxroVo.UI.Effects
{
    /// <summary>
    /// A routing effect that will show a device overlay on the whole screen capturing long presses. Used to enter admin settings in the app.
    /// </summary>
    public class AdminOverlayEffect : RoutingEffect
    {
        /// <summary>
        /// Command run when the overlay detects a long press.
        /// </summary>
        public ICommand Command { get; set; }

        public ITouchEffect PlatformEffect { get; set; }

        public AdminOverlayEffect()
        {
        }
    }
}
