/*
 * Re-exposes AddCssClassWhenTrue unchanged and defines a CollectionView behavior whose attach step
 * does nothing beyond calling the base behavior.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using IxroVo.UI.Behaviors;

namespace IxroVo.Cms
{
    public class AddCssClassWhenTrueBehavior : AddCssClassWhenTrue
    {
    }

    public class CollectionViewResizeHeaderBehavior : Behavior<CollectionView>
    {
        protected override void OnAttachedTo( CollectionView bindable )
        {
            base.OnAttachedTo( bindable );
        }
    }
}
