/*
 * Re-exposes the toolkit's TouchBehavior unchanged under this namespace, as an internal class.
 */
using CommunityToolkit.Maui.Behaviors;

namespace IxroVo.Cms
{
    class TouchBehavior : CommunityToolkit.Maui.Behaviors.TouchBehavior
    {
    }
}
