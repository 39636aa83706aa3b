using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics.Platform;

using IxroVo.Cms;

namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// This effect does no padding work itself as we will do our best to simulate
    /// a safe area with the SafeAreaPaddingBehavior instead. We initialize that
    /// behavior on the attached view and let it do all the logic.
    /// </summary>
    public class SafeAreaPaddingEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if ( Element is not View view )
            {
                return;
            }

            // Edges come from the shared effect on the element, and default to All when that
            // effect cannot be found.
            var behaviorEdge = ( Element.Effects.FirstOrDefault( e => e is Cms.SafeAreaPaddingEffect ) as Cms.SafeAreaPaddingEffect )?.Edges ?? SafeAreaEdge.All;

            // Adds the behavior at most once, so attaching again does not stack duplicates.
            // OnDetached leaves the behavior in place.
            if ( !view.Behaviors.Any( a => a is SafeAreaPaddingBehavior ) )
            {
                view.Behaviors.Add( new SafeAreaPaddingBehavior( behaviorEdge ) );
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
