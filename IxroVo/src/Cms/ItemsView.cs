/*
 * Renders a bindable collection as a custom MAUI view. Items are built from a data template and
 * placed into a container that the chosen layout object creates. ConfigureContentView builds the
 * container tree: the item layout, then header and footer, then an optional scroll view, then
 * fixed header and footer. ReloadData then fills that tree item by item. Later changes to an
 * observable source are patched in place through CollectionChanged, and UpdateContentOrEmpty swaps
 * between the built tree and EmptyView. When scrolling nears the end, a caller-supplied
 * LoadMoreItemsAsync is run in the background and its results are appended to the source list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace IxroVo.Cms
{
    /// <summary>
    /// Rebuilds its whole content tree whenever a display-related property changes while it has a
    /// parent. Tapping an item sets SelectedItem, which triggers both the selection command and the
    /// SelectionChanged event.
    /// </summary>
    public class ItemsView : ContentView
    {
        #region Fields

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null, propertyChanged: ItemsSourcePropertyChanged);

        /// <summary>
        /// The default is the shared static ListItemsLayout.Vertical instance. Whenever a new
        /// layout is assigned, this view's current binding context is passed to it, so bindings
        /// declared on the layout resolve against the same context as the view.
        /// </summary>
        public static readonly BindableProperty ItemsLayoutProperty =
            BindableProperty.Create(nameof(ItemsLayout), typeof(ItemsLayout), typeof(ItemsView), ListItemsLayout.Vertical, propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue != null)
                {
                    var layout = newValue as BindableObject;
                    if (layout != null)
                    {
                        BindableObject.SetInheritedBindingContext(layout, bindable.BindingContext);
                    }
                }
            });

        /// <summary>
        /// When true, AddScrollableView wraps the items, including HeaderView and FooterView, in a
        /// ScrollView. That ScrollView is also the only place the load-more paging is wired up.
        /// </summary>
        public static readonly BindableProperty IsScrollableProperty =
            BindableProperty.Create(nameof(IsScrollable), typeof(bool), typeof(ItemsView), false);

        public static readonly BindableProperty HeaderViewProperty =
            BindableProperty.Create(nameof(HeaderView), typeof(View), typeof(ItemsView), null);

        public static readonly BindableProperty FooterViewProperty =
            BindableProperty.Create(nameof(FooterView), typeof(View), typeof(ItemsView), null);

        /// <summary>
        /// Fixed header and footer are added outside the scroll view, so they stay in place while
        /// the items scroll. HeaderView and FooterView are inside it and scroll with the items.
        /// </summary>
        public static readonly BindableProperty FixedHeaderViewProperty =
            BindableProperty.Create(nameof(FixedHeaderView), typeof(View), typeof(ItemsView), null);

        public static readonly BindableProperty FixedFooterViewProperty =
            BindableProperty.Create(nameof(FixedFooterView), typeof(View), typeof(ItemsView), null);

        public static readonly BindableProperty EmptyViewProperty =
            BindableProperty.Create(nameof(EmptyView), typeof(View), typeof(ItemsView), null);

        /// <summary>
        /// Two-way, so a tap that sets this value flows back to a bound view model.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ItemsView), null, BindingMode.TwoWay, propertyChanged: SelectedItemPropertyChanged);

        /// <summary>
        /// Runs with SelectionChangedCommandParameter, not with the selected item. A bound command
        /// that needs the item has to read it from SelectedItem itself.
        /// </summary>
        public static readonly BindableProperty SelectionChangedCommandProperty =
            BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(ItemsView), null);

        public static readonly BindableProperty SelectionChangedCommandParameterProperty =
            BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(ItemsView), null);

        /// <summary>
        /// The last fully built tree (layout plus headers, footers and scroll wrapper).
        /// UpdateContentOrEmpty restores it after EmptyView has been shown.
        /// </summary>
        View _mainContentView;
        /// <summary>
        /// The container that item views are inserted into, as created by ItemsLayout. It stays
        /// null when ConfigureContentView cannot build it, and every item method returns early in
        /// that case.
        /// </summary>
        View _layoutView;

        #endregion

        #region Properties

        public event EventHandler<EventArgs> SelectionChanged;

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ItemsLayout ItemsLayout
        {
            get { return (ItemsLayout)GetValue(ItemsLayoutProperty); }
            set { SetValue(ItemsLayoutProperty, value); }
        }

        public bool IsScrollable
        {
            get { return (bool)GetValue(IsScrollableProperty); }
            set { SetValue(IsScrollableProperty, value); }
        }

        public View HeaderView
        {
            get { return (View)GetValue(HeaderViewProperty); }
            set { SetValue(HeaderViewProperty, value); }
        }

        public View FooterView
        {
            get { return (View)GetValue(FooterViewProperty); }
            set { SetValue(FooterViewProperty, value); }
        }

        public View FixedHeaderView
        {
            get { return (View)GetValue(FixedHeaderViewProperty); }
            set { SetValue(FixedHeaderViewProperty, value); }
        }

        public View FixedFooterView
        {
            get { return (View)GetValue(FixedFooterViewProperty); }
            set { SetValue(FixedFooterViewProperty, value); }
        }

        public View EmptyView
        {
            get { return (View)GetValue(EmptyViewProperty); }
            set { SetValue(EmptyViewProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        public object SelectionChangedCommandParameter
        {
            get { return GetValue(SelectionChangedCommandParameterProperty); }
            set { SetValue(SelectionChangedCommandParameterProperty, value); }
        }

        /// <summary>
        /// A function that will be called when more data should be
        /// requested to add to the ItemsSource.
        /// </summary>
        public Func<Task<IEnumerable>> LoadMoreItemsAsync { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Used to manually paginate any items. This allows the native system
        /// to recycle items as well.
        /// </summary>
        private bool _canLoadMoreItems = true;

        /// <summary>
        /// True while a LoadMoreItemsAsync call is in flight; it blocks overlapping requests fired
        /// by repeated Scrolled events. It is cleared on the main thread on both the success and
        /// the failure path.
        /// </summary>
        private bool _requestingItems;

        /// <summary>
        /// Building is deferred until the view is attached. Once a parent exists, the tree is built
        /// and filled in that order, because ReloadData needs _layoutView to exist.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                ConfigureContentView();
                ReloadData();
            }
        }

        /// <summary>
        /// Any of these properties changing rebuilds the container from scratch and refills every
        /// item, rather than patching the current tree.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if(propertyName == nameof(ItemsSource)
                || propertyName == nameof(ItemTemplate)
                || propertyName == nameof(ItemsLayout)
                || propertyName == nameof(IsScrollable)
                || propertyName == nameof(HeaderView)
                || propertyName == nameof(FooterView)
                || propertyName == nameof(FixedHeaderView)
                || propertyName == nameof(FixedFooterView)
                || propertyName == nameof(EmptyView))
            {
                if (Parent != null)
                {
                    //This is only run if a parent exists, basically at the end of the render process
                    //It used to be run when an ItemsSource was available but this caused problems
                    //Any binding to the ItemsView will cause ItemsView to perform a background rendering
                    //Making a call here, without a parent, does the rendering that would be canceled later
                    //which causes errors.
                    ConfigureContentView();
                    ReloadData();
                }
            }
        }

        /// <summary>
        /// Keeps the layout object's bindings in step with this view's context when the context
        /// changes after the layout was assigned.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            BindableObject.SetInheritedBindingContext(ItemsLayout, BindingContext);
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old source to the new one, so only the
        /// current source can patch the views. A plain IEnumerable gets no subscription and is
        /// displayed only by full reloads.
        /// </summary>
        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ItemsView)bindable;

            if (oldValue is INotifyCollectionChanged oldObservableCollection)
            {
                oldObservableCollection.CollectionChanged -= control.CollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newObservableCollection)
            {
                newObservableCollection.CollectionChanged += control.CollectionChanged;
            }
        }

        #endregion

        /// <summary>
        /// Issue request to LoadMoreItems to add more items to the collection,
        /// unless a request is already in progress.
        /// </summary>
        /// <param name="scrollView">The scroll view the request originated from.</param>
        private void RequestMoreItems( ScrollView scrollView )
        {
            // Ensure we are not currently loading items.
            if ( _requestingItems )
            {
                return;
            }

            // Set before the background task starts, so a second Scrolled event arriving during
            // the load returns at once.
            _requestingItems = true;

            /*
             * Request the additional items on a background thread so that we
             * don't block the scrolling. Then when we have the items on the
             * background thread we push the updates back to the UI thread.
             */
            _ = Task.Run( async () =>
              {
                  // LoadMoreItemsAsync runs on a thread-pool thread. A failure is written to debug
                  // output and the flag is cleared on the main thread so a later scroll can try
                  // again.
                  IEnumerable newItems;
                  try
                  {
                      newItems = await LoadMoreItemsAsync();
                  }
                  catch ( Exception ex )
                  {
                      System.Diagnostics.Debug.WriteLine( ex );
                      MainThread.BeginInvokeOnMainThread( () => _requestingItems = false );
                      return;
                  }

                  // Go back to main thread and add items.
                  MainThread.BeginInvokeOnMainThread( () =>
                  {
                      // A null result leaves _canLoadMoreItems unchanged, so paging keeps going.
                      // An empty sequence sets it to false, and no further loads are requested
                      // because no other code sets it back.
                      if ( newItems != null )
                      {
                          bool itemsWereAdded = false; 
                          
                          // Each Add on an observable list raises CollectionChanged, which inserts
                          // the matching item view through the Add case below.
                          foreach ( var item in newItems )
                          {
                              // Setting the ItemsSource will push the added items to the layout control.
                              ( ItemsSource as IList ).Add( item );

                              itemsWereAdded = true;
                          }

                          // Have the inner scrollview to force relayout. This wil cause the scroll
                          // update events, and they will cause the load more request. This is really
                          // needed only when a really small amount of data was loaded. Then the page
                          // can be larger than the scrollable area, and while scrolling isn't needed,
                          // the user can still attempt to flick up. This causes the ScrolledEventArgs
                          // to fire that iniates the further item load.
                          if( itemsWereAdded )
                          {
                              scrollView.ForceLayout();
                          }

                          // Disable further load queries if no items were loaded.
                          _canLoadMoreItems = itemsWereAdded;
                      }

                      // Cleared only after the items are appended, so a scroll event caused by the
                      // new layout can start the next request.
                      _requestingItems = false;
                  } );
              } );
        }

        /// <summary>
        /// Every item yields exactly one child view, even when the template content is not a View.
        /// This keeps child positions aligned with source indices, which the positional insert and
        /// remove calls depend on.
        /// </summary>
        private View CreateItemView(object item)
        {
            var res = ItemTemplate.CreateContent() as View;
            
            if (res != null)
            {
                res.BindingContext = item;

                return WrapItemViewInGesture( res, item );
            }

            // This is needed when rerendering items.
            else
            {
                // An empty placeholder keeps the index alignment intact when the template produced
                // no usable view.
                var emptyView = new ContentView();

                return emptyView;
            }

        }

        /// <summary>
        /// The concrete container type depends entirely on ItemsLayout; ListItemsLayout, for
        /// example, returns a StackLayout.
        /// </summary>
        private void CreateLayoutView()
        {
            _layoutView = ItemsLayout.CreateLayoutView();
        }

        /// <summary>
        /// With neither view set, the layout is returned unwrapped. Otherwise it is stacked between
        /// them with zero spacing, so the header and footer sit flush against the items.
        /// </summary>
        private View AddHeaderFooterViews(View contentView)
        {
            if (HeaderView == null && FooterView == null)
                return contentView;

            var combinedView = new StackLayout { Spacing = 0 };

            if (HeaderView != null)
                combinedView.Children.Add(HeaderView);

            combinedView.Children.Add(contentView);

            if (FooterView != null)
                combinedView.Children.Add(FooterView);

            return combinedView;
        }

        /// <summary>
        /// Same stacking as AddHeaderFooterViews, but applied outside the scroll view, so these
        /// views do not scroll.
        /// </summary>
        private View AddFixedHeaderFooterViews(View contentView)
        {
            if (FixedHeaderView == null && FixedFooterView == null)
                return contentView;

            var combinedView = new StackLayout { Spacing = 0 };

            if (FixedHeaderView != null)
                combinedView.Children.Add(FixedHeaderView);

            combinedView.Children.Add(contentView);

            if (FixedFooterView != null)
                combinedView.Children.Add(FixedFooterView);

            return combinedView;
        }

        /// <summary>
        /// Scroll direction follows the layout orientation: Horizontal scrolls horizontally and any
        /// other value scrolls vertically.
        /// </summary>
        private View AddScrollableView(View contentView)
        {
            if (!IsScrollable)
                return contentView;

            var scrollView = new ScrollView
            {
                Content = contentView,
                Orientation = (ItemsLayout.Orientation == ItemsLayoutOrientation.Horizontal) ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical
            };
            
            // Paging only runs when a loader is supplied and the last load returned items.
            scrollView.Scrolled += ( s, e ) =>
            {
                // Ensure the callback is present and there is more items we can request.
                if ( LoadMoreItemsAsync == null || !_canLoadMoreItems )
                {
                    return;
                }

                var scrollView = (ScrollView)s;

                // Determine if we are scrolling horizontally or vertically, this will
                // correspond to which member of ScrolledEventArgs will be updated.
                if ( e.ScrollX > 0 )
                {
                    // A request starts once less than one viewport of travel is left. For example,
                    // with content 2000 wide, viewport 500 and ScrollX 1100: 2000 - 500 - 500 -
                    // 1100 = -100, which is below zero, so a request is made. Any positive ScrollX
                    // takes this branch before ScrollY is checked.
                    double remainingTravel = ( scrollView.Content.Width - scrollView.Width - scrollView.Width ) - e.ScrollX;

                    // If we don't have another scroll window worth of travel, request more items.
                    if ( remainingTravel < 0 )
                    {
                        RequestMoreItems( scrollView );
                    }
                }
                else if ( e.ScrollY > 0 )
                {
                    // Same rule vertically: content 1200 high, viewport 400 and ScrollY 300 gives
                    // 1200 - 400 - 400 - 300 = 100, which is not below zero, so no request is made
                    // yet.
                    double remainingTravel = ( scrollView.Content.Height - scrollView.Height - scrollView.Height ) - e.ScrollY;

                    // If we don't have another scroll window worth of travel, request more items.
                    if ( remainingTravel < 0 )
                    {
                        RequestMoreItems( scrollView );
                    }
                }
            };

            return scrollView;
        }

        /// <summary>
        /// Clears Content and _layoutView first, so a call with missing inputs leaves the view
        /// blank rather than showing a stale tree.
        /// </summary>
        private void ConfigureContentView()
        {
            Content = null;
            _layoutView = null;
            // All three are required. Without any one of them nothing is built and ReloadData does
            // nothing.
            if (ItemsSource == null || ItemTemplate == null || ItemsLayout == null)
                return;

            CreateLayoutView();

            if (_layoutView == null)
                return;

            // Wrapping order matters: headers go inside the scroll view and fixed headers go
            // outside it.
            var combinedView = AddHeaderFooterViews(_layoutView);
            combinedView = AddScrollableView(combinedView);
            combinedView = AddFixedHeaderFooterViews(combinedView);

            // Recorded in _mainContentView so UpdateContentOrEmpty can switch back to this tree
            // after showing EmptyView.
            Content = _mainContentView = combinedView;
        }

        /// <summary>
        /// The lambda captures the item object itself, so a tap selects that object regardless of
        /// the index it is currently at.
        /// </summary>
        private View WrapItemViewInGesture(View view, object item)
        {
            var contentView = new ContentView { Content = view };

            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                SelectedItem = item;
            };
            
            contentView.GestureRecognizers.Add( tapGestureRecognizer );

            return contentView;
        }

        

        /// <summary>
        /// Clears all item views and then inserts one per source element at consecutive indices 0,
        /// 1, 2 and so on. It finishes by choosing between the items and EmptyView.
        /// </summary>
        private void ReloadData()
        {
            if (_layoutView == null)
                return;

            // Clearing first prevents duplicates when this runs again on an already filled
            // container, for example on a Reset, Replace or Move.
            ItemsLayout.ClearItemViews(_layoutView);

            int itemIndex = 0;

            foreach (var item in ItemsSource)
            {
                AddItem(itemIndex, item);

                itemIndex++;
            }

            UpdateContentOrEmpty();
        }

        /// <summary>
        /// Insertion is positional: the layout places the view at itemIndex and shifts later views
        /// along.
        /// </summary>
        private void AddItem(int itemIndex, object item)
        {
            if (_layoutView == null)
                return;

            ItemsLayout.AddItemView(_layoutView, itemIndex, CreateItemView(item));
        }

        /// <summary>
        /// Removes the view at that index. Later views shift down by one.
        /// </summary>
        private void RemoveItemAt(int itemIndex)
        {
            if (_layoutView == null)
                return;

            ItemsLayout.RemoveItemView(_layoutView, itemIndex);
        }

        /// <summary>
        /// Only the first element is checked. If EmptyView is null and the source is empty, Content
        /// becomes null.
        /// </summary>
        private void UpdateContentOrEmpty()
        {
            bool isEmpty = true;
            foreach (var item in ItemsSource)
            {
                isEmpty = false;
                break;
            }

            // The inequality checks avoid reassigning Content, and so avoid a relayout, when the
            // right tree is already shown.
            if (isEmpty && Content != EmptyView)
                Content = EmptyView;
            else if (!isEmpty && Content != _mainContentView)
                Content = _mainContentView;
        }

        /// <summary>
        /// Small changes are applied in place, while Reset, Replace and Move fall back to a full
        /// reload. The empty state is re-evaluated after every change.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    ReloadData();
                    break;

                case NotifyCollectionChangedAction.Add:
                    // NewStartingIndex is -1 when the sender did not report a position.
                    int itemIndex = args.NewStartingIndex;
                    if (itemIndex == -1)
                    {
                        // If NewStartingIndex is not set, we can try to figure out where this item
                        // should go using the IList.IndexOf method, since this use is very common.
                        // This is not very efficient for large collections.
                        if (ItemsSource is IList list)
                        {
                            // Only the first new item is looked up. Any further new items are
                            // assumed to follow it directly.
                            itemIndex = list.IndexOf(args.NewItems[0]);
                        }
                        else
                        {
                            //not an IList - no IndexOf method
                            itemIndex = 0;
                            // Matches by reference. If nothing matches, the index ends at the
                            // element count, which means the new views are appended. For example,
                            // with three elements and no match, itemIndex is 3.
                            foreach (var item in ItemsSource)
                            {
                                if (item == args.NewItems[0])
                                    break;
                                itemIndex++;
                            }
                        }
                    }

                    // Consecutive indices insert the batch in order: starting at 2 with two items,
                    // they go to positions 2 and 3.
                    foreach (var item in args.NewItems)
                    {
                        AddItem(itemIndex++, item);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // A batch removal is reported at its first index. For example,
                    // OldStartingIndex 2 with two old items removes at 2 twice, because the second
                    // item moves down to 2 after the first is removed.
                    itemIndex = args.OldStartingIndex;
                    int itemCount = args.OldItems.Count;
                    if (itemIndex < 0)
                    {
                        // Items cannot be removed if the index is not set, so redraw everything.
                        ReloadData();
                        break;
                    }

                    // The same index is reused on purpose, since each removal shifts the remaining
                    // views down.
                    while (itemCount > 0)
                    {
                        RemoveItemAt(itemIndex);
                        itemCount--;
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    ReloadData();
                    break;
            }

            // Runs after every action, so removing the last item shows EmptyView and adding to an
            // empty source restores the item tree.
            UpdateContentOrEmpty();
        }

        /// <summary>
        /// BindableProperty calls this only when the stored value actually changes, so tapping the
        /// already selected item does not re-run the command or raise the event.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ItemsView)bindable;

            ICommand command = control.SelectionChangedCommand;
            object parameter = control.SelectionChangedCommandParameter;
            if (command != null)
            {
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }

            // The event is raised even when there is no command or it cannot execute.
            control.SelectionChanged?.Invoke(control, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A class that displays items in a vertical list containing items.
    /// </summary>
    public class ListItemsLayout : ItemsLayout
    {
        /// <summary>
        /// Spacing values below zero fail validation and are rejected.
        /// </summary>
        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(ListItemsLayout), 0d, validateValue: (bindable, value) => (double)value >= 0);

        public double ItemSpacing
        {
            get { return (double)GetValue(ItemSpacingProperty); }
            set { SetValue(ItemSpacingProperty, value); }
        }

        /// <summary>
        /// A single public static instance, used as the default ItemsLayout for every ItemsView
        /// that does not set its own.
        /// </summary>
        public static ListItemsLayout Vertical = new ListItemsLayout
        {
            Orientation = ItemsLayoutOrientation.Vertical
        };

        /// <summary>
        /// Casts to StackLayout, so the container passed in must be one built by this class's
        /// CreateLayoutView.
        /// </summary>
        public override void AddItemView(View layoutView, int itemIndex, View view)
        {
            ((StackLayout)layoutView).Children.Insert(itemIndex, view);
        }

        public override void RemoveItemView(View layoutView, int itemIndex)
        {
            ((StackLayout)layoutView).Children.RemoveAt(itemIndex);
        }

        public override void ClearItemViews(View layoutView)
        {
            ((StackLayout)layoutView).Children.Clear();
        }

        /// <summary>
        /// The stack is bound to this layout object, so later changes to Orientation or ItemSpacing
        /// update the existing stack without a rebuild.
        /// </summary>
        public override View CreateLayoutView()
        {
            var res = new StackLayout();
            // StackLayout has its own orientation enum, so the converter maps between the two
            // types.
            res.SetBinding(StackLayout.OrientationProperty, new Binding("Orientation", converter: new OrientationConverter(), source: this));
            res.SetBinding(StackLayout.SpacingProperty, new Binding("ItemSpacing", source: this));

            return res;
        }

        /// <summary>
        /// Maps Horizontal to StackOrientation.Horizontal and every other value to Vertical. It is
        /// used one-way only, so ConvertBack is unsupported.
        /// </summary>
        private class OrientationConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (ItemsLayoutOrientation)value == ItemsLayoutOrientation.Horizontal
                            ? StackOrientation.Horizontal
                            : StackOrientation.Vertical;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
