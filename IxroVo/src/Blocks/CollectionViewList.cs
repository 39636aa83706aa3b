using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using Rock.Common.Mobile.Blocks.CollectionViewList;
using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.ViewModels;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Displays list of items from a data source.
    /// </summary>
    [BlockTypeGuid( "32f1da96-82a9-441f-80bb-a82218ddec8d" )]
    public class CollectionViewList : BlockBase<Configuration, CollectionViewListViewModel>
    {
        /// <summary>
        /// The number of the page (from 0) to load next.
        /// </summary>
        private int _pageNumber;

        /// <summary>
        /// Executes during the block's load event, after the block has been
        /// fully loaded and displayed.
        /// </summary>
        /// <remarks>At this point it is safe to use 'await'.</remarks>
        /// <returns>A <see cref="Task"/> object representing the operation.</returns>
        protected override async Task OnLoadAsync()
        {
            // The activity indicator is placed on the main thread before any awaited server call,
            // so the user sees a loading state while items are fetched; LoadItemsAsync later
            // replaces it with the list or an error notice.
            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                var control = new IxroVo.Cms.ActivityIndicator();

                base.Content = control;

                return control;
            } );

            await LoadItemsAsync();
        }

        /// <summary>
        /// Loads the items to display using an API action.
        /// </summary>
        /// <returns>An awaiable <see cref="Task"/>.</returns>
        protected virtual async Task LoadItemsAsync()
        {
            // The first load asks for page 0; each scroll to the end asks for the page after.
            var parameters = new Dictionary<string, object>
            {
                { "PageNumber", _pageNumber }
            };

            try
            {
                // A missing or non-numeric CacheDuration attribute is converted by AsInteger, and
                // a zero result gives a zero-length cache window; for example "30" keeps the
                // fetched items for thirty seconds, each page under its own "Items-{page}" key.
                var cacheTimeSpan = TimeSpan.FromSeconds( GetAttributeValue( "CacheDuration" ).AsInteger() );
                // The fetch delegate runs only when no cached value is available within the
                // window, so a cached list can be shown without calling GetItems.
                var items = await this.GetCachedValueAsync( $"Items-{_pageNumber++}", cacheTimeSpan, async () =>
                {
                    return await ExecuteBlockActionAsync<List<Dictionary<string, object>>>( "GetItems", parameters );
                } );

                // The view model collection is bound to the UI, so it is only created or changed
                // on the main thread.
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    if ( ViewModel.Items == null )
                    {
                        // On the initial load create a new collection instance and assign it to the view model.
                        // This allows any UI elements bound to the collection to not get updated on every new page load.
                        ViewModel.Items = new System.Collections.ObjectModel.ObservableCollection<DataItem>( items.Select( i => new DataItem( ViewModel, i ) ) );
                        // Rendering happens once, when the collection is first created; later
                        // loads only add items, so the rendered template and its event handlers
                        // are never installed twice.
                        RenderContent();
                    }
                    else
                    {
                        // On any subsequent page load append the new data onto the end of the collection. This will
                        // update the rendered list of items without losing our current scroll position.
                        foreach ( var item in items )
                        {
                            // Each record is wrapped in a DataItem that carries the view model, so
                            // item templates can still reach block-level properties.
                            ViewModel.Items.Add( new DataItem( ViewModel, item ) );
                        }
                    }
                } );
            }
            catch ( Exception ex )
            {
                // Any failure while fetching or building items replaces the whole block content
                // with an error notice, including a list that was already shown.
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var control = ex.GetNotificationBox( "An error occurred trying to display this content." );

                    base.Content = control;

                    return control;
                } );
            }
        }

        /// <summary>
        /// Render the block content.
        /// </summary>
        protected virtual void RenderContent()
        {
            // The item template comes from the block attribute rather than from
            // ViewModel.ConfigurationValues.
            var xamlText = GetAttributeValue( AttributeKeys.ListDataTemplate );

            // Empty or whitespace-only markup produces an error notice instead of an empty list,
            // and no events are installed.
            if ( xamlText.IsNullOrWhiteSpace() )
            {
                base.Content = new NotificationBox
                {
                    HeaderText = "Invalid configuration data",
                    Text = "Could not display this block as there was nothing configured to display.",
                    NotificationType = NotificationType.Error
                };
                return;
            }

            // Markup that has no CollectionView of its own is placed inside a CollectionView item
            // template bound to Items; markup that already has one is expected to supply its own
            // binding.
            xamlText = xamlText.WrapInnerXamlContent( "CollectionView",
                ( s ) => $@"
<CollectionView ItemsSource=""{{Binding Items}}"">
    <CollectionView.ItemTemplate>
        <DataTemplate>
            {xamlText}
        </DataTemplate>
    </CollectionView.ItemTemplate>
</CollectionView>"
                );

            // The outer ContentView wrapper gives LoadFromXaml a single root whose content becomes
            // this block's Content.
            xamlText = xamlText.WrapOuterXamlContent( "ContentView" );

            try
            {
                this.LoadFromXaml( xamlText );

                // The items layout is given the block's binding context directly, because a layout
                // object does not pick up the binding context of the view that holds it.
                if ( base.Content is CollectionView collectionView && collectionView.ItemsLayout is BindableObject bindableLayout )
                {
                    bindableLayout.BindingContext = BindingContext;
                }

                // Events are installed only after a successful load, since they depend on the type
                // of the root content that was created.
                InstallEvents();
            }
            catch ( Exception ex )
            {
                base.Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <summary>
        /// Installs event handlers onto the rendered block content.
        /// </summary>
        protected virtual void InstallEvents()
        {
            // Only a CollectionView or an ItemsView at the root gets a tap handler; any other root
            // is left without selection handling.
            if ( base.Content is CollectionView collectionView )
            {
                // If the user has enabled a page navigation, and the first element does not have
                // any single tap gesture defined assume they want to install one.
                if ( ViewModel.ConfigurationValues.ItemSelectedPage != null
                    && collectionView.SelectionChangedCommand == null )
                {
                    // Single selection is turned on so that a tap raises SelectionChanged; a
                    // command set in the markup takes priority and stops this handler from being
                    // added.
                    collectionView.SelectionMode = Microsoft.Maui.Controls.SelectionMode.Single;
                    collectionView.SelectionChanged += CollectionView_SelectionChanged;
                }
                else
                {
                    // With no detail page configured, or when the markup handles selection through
                    // its own command, selection is disabled so tapped rows do not stay
                    // highlighted.
                    collectionView.SelectionMode = Microsoft.Maui.Controls.SelectionMode.None;
                }

                // The next page is loaded when the list is scrolled to its last item.
                collectionView.RemainingItemsThreshold = 0;
                collectionView.RemainingItemsThresholdReached += async ( s, e ) => await LoadItemsAsync();
            }
            else if ( base.Content is IxroVo.Cms.ItemsView itemsView )
            {
                // If the user has enabled a page navigation, and the first element does not have
                // any single tap gesture defined assume they want to install one.
                if ( ViewModel.ConfigurationValues.ItemSelectedPage != null
                    && itemsView.SelectionChangedCommand == null )
                {
                    itemsView.SelectionChanged += ItemsView_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Called when the selection in one of the collection views has been changed.
        /// </summary>
        /// <param name="sender">The CollectionView that has been changed.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual async void CollectionView_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var parameters = new Dictionary<string, string>();
            var collectionView = ( CollectionView ) sender;

            // Ignore changes to nothing.
            if ( collectionView.SelectedItem == null )
            {
                // Clearing the selection after navigating raises this event again with a null
                // item, and this return stops it from navigating a second time.
                return;
            }

            if ( ViewModel.ConfigurationValues.ItemSelectedKey.IsNotNullOrWhiteSpace()
                && ViewModel.ConfigurationValues.ItemSelectedParameter.IsNotNullOrWhiteSpace() )
            {
                // The selected item is always a DataItem because ItemsSource is the Items
                // collection created in LoadItemsAsync.
                var selectedItem = ( DataItem ) collectionView.SelectedItem;

                // ToStringSafe keeps a missing or null key value from throwing; the parameter is
                // only added when both the key and the parameter name are configured.
                var value = selectedItem[ViewModel.ConfigurationValues.ItemSelectedKey].ToStringSafe();

                parameters.Add( ViewModel.ConfigurationValues.ItemSelectedParameter, value );
            }

            // ItemSelectedPage was checked for a value before this handler was attached, so Value
            // can be read here.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ItemSelectedPage.Value, NavigateMode.Push, parameters );

            // Remove the selection.
            collectionView.SelectedItem = null;
        }

        /// <summary>
        /// Called when the selection in one of the items views has been changed.
        /// </summary>
        /// <param name="sender">The ItemsView that has been changed.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual async void ItemsView_SelectionChanged( object sender, EventArgs e )
        {
            var parameters = new Dictionary<string, string>();
            var itemsView = ( IxroVo.Cms.ItemsView ) sender;

            // Ignore changes to nothing.
            if ( itemsView.SelectedItem == null )
            {
                // Resetting SelectedItem after navigation raises this event again, and this check
                // ignores that second call.
                return;
            }

            if ( ViewModel.ConfigurationValues.ItemSelectedKey.IsNotNullOrWhiteSpace()
                && ViewModel.ConfigurationValues.ItemSelectedParameter.IsNotNullOrWhiteSpace() )
            {
                var selectedItem = ( DataItem ) itemsView.SelectedItem;

                var value = selectedItem[ViewModel.ConfigurationValues.ItemSelectedKey].ToStringSafe();

                parameters.Add( ViewModel.ConfigurationValues.ItemSelectedParameter, value );
            }

            // The handler is only attached when ItemSelectedPage has a value, which makes reading
            // Value here valid.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ItemSelectedPage.Value, NavigateMode.Push, parameters );

            // Remove the selection.
            itemsView.SelectedItem = null;
        }

        /// <summary>
        /// The data item class that will be used as the binding context for
        /// each item in the collection. This class provides common functionality
        /// for accessing the view model while also not polluting the actual
        /// view model properties that should be accessed.
        /// </summary>
        public class DataItem : Utilities.Dynamic.DictionaryModel
        {
            /// <summary>
            /// Gets the parent binding context for this item.
            /// </summary>
            public BindableObject BindingContext
            {
                get;
                private set;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DataItem"/> class.
            /// </summary>
            /// <param name="bindingContext">The binding context to use.</param>
            /// <param name="dictionary">The dictionary of underlying data.</param>
            public DataItem( BindableObject bindingContext, Dictionary<string, object> dictionary )
                : base( dictionary )
            {
                BindingContext = bindingContext;
            }
        }

        /// <summary>
        /// Attribute keys used by this block.
        /// </summary>
        public static class AttributeKeys
        {
            /// <summary>
            /// The xaml content that defines each item in the list.
            /// </summary>
            public const string ListDataTemplate = "ListDataTemplate";
        }
    }
}
