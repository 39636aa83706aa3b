using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;

using IxroVo.Enums;
using IxroVo.Utilities;

namespace IxroVo.UI
{
    public class ListViewHelper: BindableObject
    {
        internal static readonly BindableProperty RowAnimationProperty = BindableProperty.CreateAttached( "ListViewHelperRowAnimation", typeof( ListViewRowAnimation ), typeof( ListViewHelper ), ListViewRowAnimation.Default );
        private static readonly BindableProperty ListViewHelperProperty = BindableProperty.CreateAttached( "ListViewHelper", typeof( ListViewHelper ), typeof( ListViewHelper ), null );

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create( "ItemsSource", typeof( IEnumerable ), typeof( ListViewHelper ), null, BindingMode.OneWay, null, OnItemsSourceChanged );
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create( "ItemTemplate", typeof( DataTemplate ), typeof( ListViewHelper ), null, BindingMode.OneWay, null, OnItemTemplateChanged );

        private static void OnItemTemplateChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is not ListViewHelper helper )
            {
                return;
            }

            helper.UpdateItemTemplate();
        }

        private static void OnItemsSourceChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is not ListViewHelper helper )
            {
                return;
            }

            // Unhooking the old source matters: a later change on it would otherwise edit Items,
            // which now mirrors the new source.
            if ( oldValue is INotifyCollectionChanged oldItemsSource )
            {
                oldItemsSource.CollectionChanged -= helper.ItemsSource_CollectionChanged;
            }

            if ( newValue is INotifyCollectionChanged newItemsSource )
            {
                newItemsSource.CollectionChanged += helper.ItemsSource_CollectionChanged;
            }

            // Each value is wrapped in a new AnimatedItem with its own Guid, so rows with equal
            // data are still told apart. A null ItemsSource gives an empty list.
            helper._viewModel.Items = new ObservableCollection<AnimatedItem>( ( ( IEnumerable ) newValue ?? Array.Empty<object>() ).OfType<object>().Select( a => new AnimatedItem( a ) ) );
            // Leaving rows are cleared here too, so none listed in LeavingItems shift indexes for
            // the new collection.
            helper.ClearAnimations();
        }

        public event EventHandler AnimationStarted;

        public event EventHandler AnimationCompleted;

        private readonly InternalViewModel _viewModel = new InternalViewModel();

        private readonly Dictionary<AnimatedItem, AnimatedViewCell> _activeObjectCells = new Dictionary<AnimatedItem, AnimatedViewCell>();

        private readonly WeakReference<ListView> _weakListView;

        public IEnumerable ItemsSource
        {
            get => ( IEnumerable ) GetValue( ItemsSourceProperty );
            set => SetValue( ItemsSourceProperty, value );
        }

        public DataTemplate ItemTemplate
        {
            get => ( DataTemplate ) GetValue( ItemTemplateProperty );
            set => SetValue( ItemTemplateProperty, value );
        }

        public ListViewRowAnimation RowAnimation
        {
            get
            {
                if ( _weakListView.TryGetTarget( out var list ) )
                {
                    return ( ListViewRowAnimation ) list.GetValue( RowAnimationProperty );
                }

                return ListViewRowAnimation.Default;
            }
            set
            {
                if ( _weakListView.TryGetTarget( out var list ) )
                {
                    list.SetValue( RowAnimationProperty, value );
                }
            }
        }

        public ListViewHelper( ListView listView )
        {
            // iOS row animations are switched on because the iOS branches depend on the platform
            // animating inserts and deletes.
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.ListView.SetRowAnimationsEnabled( listView.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true );

            // The helper is stored on the ListView so that cells can find it through their Parent
            // in OnParentSet.
            listView.SetValue( ListViewHelperProperty, this );

            listView.ItemTemplate = GetItemTemplate();

            // The ListView binds to the wrapped Items, never to the caller's collection, so
            // leaving rows can stay visible after the source drops them.
            listView.SetBinding( ListView.ItemsSourceProperty, new Binding( nameof( InternalViewModel.Items ), source: _viewModel ) );
            // A weak reference keeps the helper from holding the ListView alive.
            _weakListView = new WeakReference<ListView>( listView );
        }

        public void UpdateItemTemplate()
        {
            if ( _weakListView.TryGetTarget( out var listView ) )
            {
                listView.ItemTemplate = GetItemTemplate();
            }
        }

        /// <summary>
        /// Gets the visible non-animating index this item is at to match to the specified ItemsSource index.
        /// </summary>
        /// <param name="itemsSourceIndex">Index to match in ItemsSource.</param>
        private int GetAdjustedIndex( int itemsSourceIndex )
        {
            // Each row that is still sliding out stays in Items, so every leaving row at or before
            // the index pushes the match one place further. Example: rows leaving at 1 and 3,
            // source index 2 gives 3 after the first, and the second (3 <= 3) then gives 4. The
            // list is walked in ascending index order, whatever order the entries were added in.
            var leavingItems = _viewModel.LeavingItems.OrderBy( a => a.Index ).ToList();
            for ( int i = 0; i < leavingItems.Count; i++ )
            {
                if ( leavingItems[i].Index <= itemsSourceIndex )
                {
                    itemsSourceIndex++;
                }
            }

            return itemsSourceIndex;
        }

        /// <summary>
        /// Clears anything that could be affected by outdated animation completion events.
        /// This can be caused by poor architecture, so change the animationGroupId to an unrecognizable Guid instead.
        /// </summary>
        private void ClearAnimations()
        {
            // Swapping in a fresh Guid orphans every animation callback still in flight, so a
            // stale completion can never push the count below zero or raise AnimationCompleted
            // again.
            _viewModel.CurrentAnimationGroup = Guid.NewGuid();
            _viewModel.CurrentAnimationCount = 0;
            _viewModel.LeavingItems.Clear();
        }

        /// <summary>
        /// Adds a pending animation event to the current animation loop.
        /// </summary>
        private void BeginRowAnimation( Guid animationGroup )
        {
            if ( animationGroup != _viewModel.CurrentAnimationGroup )
            {
                // Outdated animation group, ignore/don't track.
                return;
            }

            _viewModel.CurrentAnimationCount++;
            // The event fires only on the 0 to 1 transition, so one batch with many rows raises a
            // single AnimationStarted.
            if ( _viewModel.CurrentAnimationCount == 1 )
            {
                AnimationStarted?.Invoke( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Removes an existing pending animation event from the current animation loop.
        /// </summary>
        private void EndRowAnimation( Guid animationGroup )
        {
            if ( animationGroup != _viewModel.CurrentAnimationGroup )
            {
                // Outdated animation group, ignore/don't track.
                return;
            }

            _viewModel.CurrentAnimationCount--;
            // The event fires only when the last pending row of the current group finishes.
            if ( _viewModel.CurrentAnimationCount == 0 )
            {
                AnimationCompleted?.Invoke( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Gets the template to fill the ListView with.
        /// </summary>
        private DataTemplate GetItemTemplate()
        {
            if ( ItemTemplate == null )
            {
                return null;
            }

            // If it's a selector, we need to do something really special in order to wrap each possibility in an AnimatedView.
            if ( ItemTemplate is DataTemplateSelector selector )
            {
                return new ListViewHelperTemplateSelector( selector );
            }
            else
            {
                return new DataTemplate( () =>
                {
                    var animatedView = new AnimatedView
                    {
                        Content = ItemTemplate?.CreateContent() as View
                    };

                    return new AnimatedViewCell
                    {
                        View = animatedView
                    };
                } );
            }

        }

        private void RegisterCellForItem( AnimatedViewCell cell, AnimatedItem item )
        {
            // A recycled cell may take over an item that another cell still shows. The old cell is
            // disconnected so its property handler stops driving the shared item.
            if ( _activeObjectCells.TryGetValue( item, out var currentCell ) )
            {
                currentCell.Disconnect();
                _activeObjectCells[item] = cell;
            }
            else
            {
                _activeObjectCells.Add( item, cell );
            }
        }

        private void UnregisterCellForItem( AnimatedViewCell cell, AnimatedItem item )
        {
            if ( _activeObjectCells.TryGetValue( item, out var currentCell ) )
            {
                // Another cell has taken this spot as a part of its recycling, so we don't go destroying it just yet, that's its job now.
                if ( currentCell != cell )
                {
                    return;
                }

                _activeObjectCells.Remove( item );
            }
        }

        private void RemoveAnimationCompleted( AnimatedItem item )
        {
            // Removal is matched by Id, because list indexes move as other rows come and go.
            var state = _viewModel.LeavingItems.FindIndex( a => a.Id == item.Id );
            if ( state != -1 )
            {
                _viewModel.LeavingItems.RemoveAt( state );
            }

            var itemIndex = _viewModel.Items.IndexOf( item );
            if ( itemIndex != -1 )
            {
                _viewModel.Items.RemoveAt( itemIndex );
            }
        }

        /// <summary>
        /// Listens to changes on the ItemsSource collection to nicely animate ListViewHelper.
        /// </summary>
        /// <exception cref="Exception"></exception>
        private void ItemsSource_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            if ( e.Action == NotifyCollectionChangedAction.Reset )
            {
                _viewModel.Items.Clear();

                ClearAnimations();
            }
            else if ( e.Action == NotifyCollectionChangedAction.Add )
            {
                // The group is captured once per batch so that callbacks landing after a Reset or
                // a new ItemsSource carry a stale Guid and are ignored by EndRowAnimation.
                var animationGroup = _viewModel.CurrentAnimationGroup;

                for ( int i = 0; i < e.NewItems.Count; i++ )
                {
                    var item = new AnimatedItem( e.NewItems[i] );

                    // Each row adds one to the pending count. The first one raises
                    // AnimationStarted, and the matching EndRowAnimation later brings the count
                    // back down.
                    BeginRowAnimation( animationGroup );

                    // iOS needs special handling for this, since it's a delete-and-insert under-the-hood,
                    // we risk a race conditon where it sees the non-animating version before the delete.
                    if ( DeviceInfo.Platform == DevicePlatform.iOS )
                    {
                        // On iOS the row is inserted without the Entering state, and the platform
                        // row animation does the visual work. The delay of the same 350 ms only
                        // keeps the start and completion events balanced.
                        _viewModel.Items.Insert( e.NewStartingIndex + i, item );

                        _ = Task.Run( async () =>
                        {
                            await Task.Delay( 350 );

                            await MainThread.InvokeOnMainThreadAsync( () =>
                            {
                                EndRowAnimation( animationGroup );
                            } );
                        } );
                    }
                    else
                    {
                        // IsEntering is set before the insert so that a cell binding to the new
                        // row starts hidden, which avoids a one-frame flash at full size.
                        item.IsEntering = true;

                        // The rate of 16 ms and the length of 350 ms match the iOS delay, so both
                        // platforms report completion after about the same time. The finish
                        // callback runs even when the animation is cancelled, so the count still
                        // drops.
                        item.Animate( "Enter", d =>
                        {
                            item.EnteringProgress = d;
                        }, 16, 350, Easing.CubicInOut, ( finalValue, cancelled ) =>
                        {
                            item.IsEntering = false;
                            EndRowAnimation( animationGroup );
                        } );
                        _viewModel.Items.Insert( e.NewStartingIndex + i, item );
                    }
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Remove )
            {
                var animationGroup = _viewModel.CurrentAnimationGroup;

                // Walking the removed range from its end lets each lower index stay valid while
                // the higher rows are removed or marked as leaving.
                for ( int i = e.OldItems.Count - 1; i >= 0; i-- )
                {
                    // Find the non-animating index adjusted for already animating items.
                    var itemIndex = GetAdjustedIndex( e.OldStartingIndex + i );
                    // This index is the visible position, which counts rows still leaving, so it
                    // can differ from e.OldStartingIndex + i.
                    var item = _viewModel.Items[itemIndex];

                    BeginRowAnimation( animationGroup );

                    // Whether or not we actually animate this item is dependent upon whether or not we have an active cell.
                    if ( _activeObjectCells.ContainsKey( item ) )
                    {
                        // iOS needs special handling for this, since it's a delete-and-insert under-the-hood,
                        // we risk a race conditon where it sees the non-animating version before the delete.
                        if ( DeviceInfo.Platform == DevicePlatform.iOS )
                        {
                            // This removes by the unadjusted source index, not itemIndex, so it
                            // lands on the same row only when no rows are still leaving.
                            _viewModel.Items.RemoveAt( e.OldStartingIndex + i );

                            _ = Task.Run( async () =>
                            {
                                await Task.Delay( 350 );

                                await MainThread.InvokeOnMainThreadAsync( () =>
                                {
                                    EndRowAnimation( animationGroup );
                                } );
                            } );
                        }
                        else
                        {
                            // The leaving row is recorded before the animation starts so that a
                            // removal arriving while it plays maps its source index past this row.
                            _viewModel.LeavingItems.Add( new LeavingItem( itemIndex, item.Id ) );
                            item.IsLeaving = true;

                            item.Animate( "Leave", d =>
                            {
                                item.LeavingProgress = d;
                            }, 16, 350, Easing.CubicInOut, ( finalValue, cancelled ) =>
                            {
                                // The row leaves Items only once the slide finishes; until then it
                                // keeps its place so the cell can shrink and fade in position.
                                RemoveAnimationCompleted( item );
                                EndRowAnimation( animationGroup );
                            } );
                        }
                    }
                    // This one isn't loaded, remove it right away.
                    else
                    {
                        // Unlike the iOS branch, this uses the adjusted itemIndex.
                        _viewModel.Items.RemoveAt( itemIndex );
                        EndRowAnimation( animationGroup );
                    }
                }
            }
            else
            {
                // Replace and Move raise here. Callers have to express those changes as Remove
                // plus Add, or as Reset.
                throw new Exception( $"{GetType().FullName} does not support the {e.Action} collection changed event." );
            }
        }

        /// <summary>
        /// Selector is wrapped in its own DataTemplateSelector so we can wrap each returned DataTemplate in an
        /// AnimatedView before returning it in turn, rather than the actual DataTemplate itself. This is so we
        /// can animate it before our own internal ViewCell even sees the DataTemplate.
        /// </summary>
        private class ListViewHelperTemplateSelector : DataTemplateSelector
        {
            private DataTemplateSelector _originalSelector;

            /// <summary>
            /// Each original template maps to one wrapper that is reused, so the ListView sees a
            /// stable set of templates for recycling.
            /// </summary>
            private Dictionary<DataTemplate, DataTemplate> _templateMapping = new Dictionary<DataTemplate, DataTemplate>();

            public ListViewHelperTemplateSelector( DataTemplateSelector parent )
            {
                _originalSelector = parent;
            }

            protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
            {
                var originalTemplate = _originalSelector.SelectTemplate( item is AnimatedItem animatedItem ? animatedItem.Item : item, container );
                if ( originalTemplate == null )
                {
                    return null;
                }

                if ( !_templateMapping.TryGetValue( originalTemplate, out var mappedTemplate ) )
                {
                    mappedTemplate = new DataTemplate( () =>
                    {
                        var content = originalTemplate.CreateContent() as View;
                        var animatedView = new AnimatedView
                        {
                            Content = content
                        };

                        return new AnimatedViewCell
                        {
                            View = animatedView
                        };
                    } );

                    _templateMapping[originalTemplate] = mappedTemplate;
                }

                return mappedTemplate;
            }
        }

        /// <summary>
        /// Bindable wrapper around an item in the ItemsSource that tracks its animation state.
        /// </summary>
        private class AnimatedItem: ViewModelBindableObject, IAnimatable
        {
            /// <summary>
            /// Packed class to access items in collection bound via ItemsSource.
            /// </summary>
            public object Item { get; set; }

            public bool IsEntering { get => GetValue<bool>(); set => SetValue( value ); }

            public bool IsLeaving { get => GetValue<bool>(); set => SetValue( value ); }

            /// <summary>Progress entering from 0 to 1, not animating is 0.</summary>
            public double EnteringProgress { get => GetValue<double>(); set => SetValue( value ); }

            /// <summary>Progress leaving from 0 to 1, not animating is 0.</summary>
            public double LeavingProgress { get => GetValue<double>(); set => SetValue( value ); }

            public double? ActualItemHeight { get => GetValue<double?>(); set => SetValue( value ); }

            /// <summary>Unique id to differentiate between separate items with identical data.</summary>
            public Guid Id { get; } = Guid.NewGuid();

            public AnimatedItem( object item )
            {
                Item = item;
            }

            /// <summary>
            /// These empty members satisfy IAnimatable so the item itself can own the named Enter
            /// and Leave animations.
            /// </summary>
            public void BatchBegin()
            {
            }

            public void BatchCommit()
            {
            }

            /// <summary>
            /// Equality by Id keeps dictionary lookups and IndexOf on one wrapper, even when two
            /// wrappers hold equal data.
            /// </summary>
            public override bool Equals( object obj )
            {
                return obj is AnimatedItem other && Id == other.Id;
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }
        }

        private class LeavingItem
        {
            public Guid Id { get; }

            public int Index { get; }

            public LeavingItem( int index, Guid id )
            {
                Index = index;
                Id = id;
            }
        }

        /// <summary>
        /// Internal cell to handle animations.
        /// </summary>
        private class AnimatedViewCell: ViewCell
        {
            private ListViewHelper _helper;

            /// <summary>
            /// The current collection item from ItemsSource being bound to.
            /// </summary>
            private AnimatedItem _currentAnimatedItem;

            /// <summary>
            /// True if we've appeared.
            /// </summary>
            private bool _appeared = false;

            protected override void OnChildAdded( Element child )
            {
                // Automatically pass on the binding context to the child, because ViewCell doesn't do this by itself.
                child.BindingContext = _currentAnimatedItem?.Item;

                base.OnChildAdded( child );
            }

            protected override void OnParentSet()
            {
                base.OnParentSet();

                // Forget our ListViewHelper when we are removed from the ListView.
                if ( _helper == null )
                {
                    // Look for our ListViewHelper.
                    if ( Parent is ListView listView )
                    {
                        _helper = ( ListViewHelper ) listView.GetValue( ListViewHelperProperty );
                    }
                }
                else if ( Parent == null )
                {
                    _helper = null;
                }
            }

            protected override void OnAppearing()
            {
                base.OnAppearing();

                _appeared = true;

                // The transition state is applied before Register, so a reused cell shows the
                // item's current progress straight away.
                UpdateTransitionValues();

                Register();
            }

            protected override void OnDisappearing()
            {
                base.OnDisappearing();

                Unregister();

                _appeared = false;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // Clean up anything attached to the old value.
                if ( _currentAnimatedItem != null )
                {
                    _currentAnimatedItem.PropertyChanged -= AnimatedItem_PropertyChanged;
                }

                // The cell unregisters under the old item before switching, and registers again
                // under the new item at the end.
                Unregister();

                // Set the new values.
                _currentAnimatedItem = BindingContext as AnimatedItem;

                // Transition values are only applied after appearing. Before that the measure and
                // parent width are not known.
                if ( _appeared )
                {
                    UpdateTransitionValues();
                }

                if ( _currentAnimatedItem != null )
                {
                    _currentAnimatedItem.PropertyChanged += AnimatedItem_PropertyChanged;
                }

                if ( View != null )
                {
                    View.BindingContext = _currentAnimatedItem?.Item;
                }

                Register();
            }

            /// <summary>
            /// Note, only call this if you HAVE appeared. If you haven't, it's roundabout
            /// and it will dilute the values when it's really supposed to be overwriting them with
            /// the first values applied.
            /// </summary>
            private void UpdateTransitionValues()
            {
                // Bind the actual item height before we deal with transitions, or we bind the wrong item height!
                {
                    // The content is measured once at the list width with unbounded height. A zero
                    // result leaves the height unknown, so the row later collapses to 0 instead.
                    if ( !_currentAnimatedItem.ActualItemHeight.HasValue )
                    {
                        if ( Parent is ListView listView )
                        {
                            var contentSizeRequest = ( ( ContentView ) View ).Content.Measure( listView.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins );
                            if ( contentSizeRequest.Request.Height > 0 )
                            {
                                _currentAnimatedItem.ActualItemHeight = contentSizeRequest.Request.Height;
                            }
                        }
                    }
                }

                View.BatchBegin();

                // If we're *leaving* we animate to the leaving position.
                if ( _currentAnimatedItem.IsLeaving )
                {
                    SetTransitionProperties( _currentAnimatedItem.LeavingProgress );
                }
                // If we're entering, we animate to the entered position.
                else if ( _currentAnimatedItem.IsEntering )
                {
                    // Entering runs backwards: progress 0 is fully hidden, so 1 - 0 gives the full
                    // effect. Example: at EnteringProgress 0.25 the effect is 0.75.
                    SetTransitionProperties( 1 - _currentAnimatedItem.EnteringProgress );
                }
                // Not currently animating me! Reset everything to defaults.
                else
                {
                    View.TranslationX = 0;
                    View.Opacity = 1;

                    // -1 clears the HeightRequest so the row sizes itself again.
                    View.HeightRequest = -1;
                }

                View.BatchCommit();
            }

            /// <summary>
            /// Applies the current animation mode's effects to the internal content of our AnimatedViewCell.
            /// </summary>
            /// <param name="progress">0, unaffected by animation-based settings. 1, fully affected by animation-based settings.</param>
            private void SetTransitionProperties( double progress )
            {
                // When there is no parent width, 300 is used so the slide still moves.
                var width = ( Parent as VisualElement )?.Width ?? 300;

                if ( _helper?.RowAnimation == ListViewRowAnimation.Fade )
                {
                    View.Opacity = 1 - progress;
                }
                else if ( _helper?.RowAnimation == ListViewRowAnimation.Left )
                {
                    View.TranslationX = progress * -width;
                }
                else if ( _helper?.RowAnimation == ListViewRowAnimation.Right )
                {
                    View.TranslationX = progress * width;
                }

                if ( progress > 0 )
                {
                    //
                    // Only change the height if we have valid data.
                    //
                    if ( _currentAnimatedItem.ActualItemHeight.HasValue )
                    {
                        // Example: at progress 0.4 with an ActualItemHeight of 50, the
                        // HeightRequest becomes 30.
                        View.HeightRequest = ( 1 - progress ) * _currentAnimatedItem.ActualItemHeight.Value;
                    }
                    else
                    {
                        View.HeightRequest = 0;
                    }
                }
                else
                {
                    View.HeightRequest = -1;
                }
            }

            private void Register()
            {
                if ( _appeared && _helper != null && _currentAnimatedItem != null )
                {
                    _helper.RegisterCellForItem( this, _currentAnimatedItem );
                }
            }

            private void Unregister()
            {
                if ( _appeared && _helper != null && _currentAnimatedItem != null )
                {
                    _helper.UnregisterCellForItem( this, _currentAnimatedItem );
                }
            }

            /// <summary>
            /// Disable stuff as we're being replaced by another cell. I know, having this public is bad, deal with it.
            /// </summary>
            public void Disconnect()
            {
                _appeared = false;
            }

            private void AnimatedItem_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
            {
                // A cell that has disappeared or been disconnected ignores the changes, which
                // leaves the item to the cell that now shows it.
                if ( !_appeared )
                {
                    return;
                }

                if ( e.PropertyName == nameof( AnimatedItem.IsLeaving )
                     || e.PropertyName == nameof( AnimatedItem.LeavingProgress )
                     || e.PropertyName == nameof( AnimatedItem.IsEntering )
                     || e.PropertyName == nameof( AnimatedItem.EnteringProgress ) )
                {
                    if ( e.PropertyName == nameof( AnimatedItem.IsLeaving ) && _currentAnimatedItem.IsLeaving )
                    {
                        // Store our height at this moment
                        _currentAnimatedItem.ActualItemHeight = View.Height;
                    }

                    UpdateTransitionValues();
                }
            }
        }

        /// <summary>
        /// The cell's actual view content sadly needs an intermediary step because we can't set ViewCell.Height and the ListView will honor the EstimatedRowHeight, instead.
        /// So rather than try to animate Cell.Height -- which exists but doesn't actually do anything in the implementation -- we try to animate Content.HeightRequest instead.
        /// But this breaks when the ListView *itself* is animated (say, there are more cells below) because if our ActualItemHeight is previously -1
        /// (its default value), it will attempt to use ListView's height for the HeightRequest, which screws everything up.
        ///
        /// So to solve this, we have to ignore HeightRequest changes that don't target the exact height of its content AND keep track of the last time we were
        /// measured, so we know how tall we tend to like to be rather than remain fixed as we would otherwise.
        /// </summary>
        private class AnimatedView: ContentView
        {
            /// <summary>
            /// The last width set.
            /// </summary>
            private double _lastKnownWidth;

            /// <summary>
            /// The actual HeightRequest of our actual content.
            /// </summary>
            private double _lastKnownRealHeight;

            protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
            {
                // Important: We only ever actually configure the config for our desired width.
                // This is because the HeightRequest is wiped (meaning it calculates itself), so we end up with numbers smaller
                // than the actual height that we need. This should have no adverse effects.
                if ( _lastKnownWidth != widthConstraint )
                {
                    var measurementResult = base.OnMeasure( widthConstraint, double.PositiveInfinity );
                    _lastKnownWidth = widthConstraint;
                    _lastKnownRealHeight = measurementResult.Request.Height;
                }

                return base.OnMeasure( widthConstraint, heightConstraint );
            }

            protected override void LayoutChildren( double x, double y, double width, double height )
            {
                // The children are laid out at their natural height, not the animated one, so the
                // content keeps its size while the row shrinks.
                base.LayoutChildren( x, y, width, _lastKnownRealHeight );
            }
        }

        private class InternalViewModel: ViewModelBindableObject
        {
            public Guid CurrentAnimationGroup { get => GetValue<Guid>(); set => SetValue( value ); }

            public int CurrentAnimationCount { get => GetValue<int>(); set => SetValue( value ); }

            public ObservableCollection<AnimatedItem> Items { get => GetValue<ObservableCollection<AnimatedItem>>(); set => SetValue( value ); }

            public List<LeavingItem> LeavingItems { get; } = new List<LeavingItem>();

            public InternalViewModel()
            {
                Items = new ObservableCollection<AnimatedItem>();
            }
        }
    }
}
