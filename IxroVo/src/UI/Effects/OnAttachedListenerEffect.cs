using System;

using Microsoft.Maui.Controls;

namespace IxroVo.UI.Effects
{
    /// <summary>
    /// A routing effect that will listen for when the attached view is attached
    /// to and detached from the window.
    /// </summary>
    public class OnAttachedListenerEffect : RoutingEffect
    {
        /// <summary>
        /// Set by the caller; invoked when the view is attached to the window.
        /// </summary>
        public Action OnAttachedToWindow { get; set; }

        public Action OnDetachedFromWindow { get; set; }

        public OnAttachedListenerEffect()
        {
        }
    }
}
