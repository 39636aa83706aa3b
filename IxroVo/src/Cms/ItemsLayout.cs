/*
 * Defines an abstract bindable layout strategy: subclasses create the container view, then add,
 * remove or clear item views within it. It also has a bindable orientation that defaults to
 * vertical.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ItemsLayoutOrientation), typeof(ItemsLayout), defaultValue: ItemsLayoutOrientation.Vertical);

        public ItemsLayoutOrientation Orientation
        {
            get { return (ItemsLayoutOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public ItemsLayout()
        {
            Orientation = ItemsLayoutOrientation.Vertical;
        }

        /// <summary>
        /// The abstract members take the container as a parameter, so this base class stores no
        /// reference to it.
        /// </summary>
        public abstract void AddItemView(View layoutView, int itemIndex, View view);

        public abstract void RemoveItemView(View layoutView, int itemIndex);

        public abstract void ClearItemViews(View layoutView);

        public abstract View CreateLayoutView();
    }
}
