/*
 * A menu element that holds child menu elements, filled from XAML through its content property.
 * When its own binding context changes, it passes that context down to each current child.
 */
using System.Collections.ObjectModel;

using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    [ContentProperty( "Children" )]
    public class MenuGroup : MenuElement
    {
        public ObservableCollection<MenuElement> Children
        {
            get => ( ObservableCollection<MenuElement> ) GetValue( ChildrenProperty );
            set => SetValue( ChildrenProperty, value );
        }

        public static readonly BindableProperty ChildrenProperty
            = BindableProperty.Create( "Children", typeof( ObservableCollection<MenuElement> ), typeof( MenuGroup ), new ObservableCollection<MenuElement>(), BindingMode.OneWay );

        public MenuGroup()
        {
            // A fresh collection is assigned so that each group gets its own list rather than the
            // default instance created once for the property.
            Children = new ObservableCollection<MenuElement>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only children present at this moment receive the context; children added later get
            // none until the next change.
            foreach ( var child in Children )
            {
                SetInheritedBindingContext( child, BindingContext );
            }
        }
    }
}
