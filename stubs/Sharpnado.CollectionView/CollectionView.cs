// Stand-in for Sharpnado.CollectionView (the MAUI version; not served here): a MAUI CollectionView
// that shows its items through its item template, with the item spacing, the sized templates and
// the infinite-list loader the app uses.

using Sharpnado.CollectionView.Paging;

namespace Sharpnado.CollectionView.Paging
{
    /// <summary>
    /// Loads more items as the list is scrolled towards its end.
    /// </summary>
    public interface IInfiniteListLoader
    {
        /// <summary>
        /// Called as the list scrolls.
        /// </summary>
        /// <param name="lastVisibleIndex">The index of the last item in view.</param>
        void OnScroll( int lastVisibleIndex );
    }
}

namespace Sharpnado.CollectionView
{
    /// <summary>
    /// A vertical list of items, each made from <see cref="ItemsView.ItemTemplate"/>.
    /// </summary>
    public class CollectionView : Microsoft.Maui.Controls.CollectionView
    {
        /// <summary>Bindable property for <see cref="ItemSpacing"/>.</summary>
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create( nameof( ItemSpacing ), typeof( int ), typeof( CollectionView ), 0,
            propertyChanged: ( b, o, n ) => ( ( CollectionView ) b ).ItemsLayout = new LinearItemsLayout( ItemsLayoutOrientation.Vertical ) { ItemSpacing = ( int ) n } );

        /// <summary>Bindable property for <see cref="InfiniteListLoader"/>.</summary>
        public static readonly BindableProperty InfiniteListLoaderProperty = BindableProperty.Create( nameof( InfiniteListLoader ), typeof( IInfiniteListLoader ), typeof( CollectionView ) );

        /// <summary>
        /// Creates the list.
        /// </summary>
        public CollectionView()
        {
            Scrolled += ( s, e ) => InfiniteListLoader?.OnScroll( e.LastVisibleItemIndex );
        }

        /// <summary>Gets or sets the space between items.</summary>
        public int ItemSpacing
        {
            get => ( int ) GetValue( ItemSpacingProperty );
            set => SetValue( ItemSpacingProperty, value );
        }

        /// <summary>Gets or sets what is told of scrolling so it can load more items.</summary>
        public IInfiniteListLoader InfiniteListLoader
        {
            get => ( IInfiniteListLoader ) GetValue( InfiniteListLoaderProperty );
            set => SetValue( InfiniteListLoaderProperty, value );
        }
    }

    /// <summary>
    /// An item template whose items have a fixed height.
    /// </summary>
    public class SizedDataTemplate : DataTemplate
    {
        /// <summary>
        /// Creates a template that makes items from another template, at a fixed height.
        /// </summary>
        /// <param name="dataTemplate">The template that makes the items.</param>
        /// <param name="size">The height of each item.</param>
        public SizedDataTemplate( DataTemplate dataTemplate, double size ) : base( () => Sized( dataTemplate.CreateContent(), size ) )
        {
        }

        /// <summary>
        /// Gives an item its height.
        /// </summary>
        private static object Sized( object content, double size )
        {
            if ( content is VisualElement view )
            {
                view.HeightRequest = size;
            }

            return content;
        }
    }

    /// <summary>
    /// A cell that holds a view in a list.
    /// </summary>
    public class DraggableViewCell : ViewCell
    {
    }
}
