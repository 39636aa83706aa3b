/*
 * Shows the signed-in user's notification messages in a filterable list and lets them mark
 * messages read or open them. OnLoadAsync fetches the initial messages and component types through
 * a block action, hands them to the private InternalViewModel, and then builds the header and list
 * views, which bind to that view model. The view model owns the filter state and keeps
 * VisibleMessages in step with AllMessages. It does this by refiltering when a filter changes and
 * by patching the visible list when messages are added, removed or change their IsRead value.
 * Commands for tapping, swiping, marking all read and filtering call block actions and then update
 * only the view model, so the bound views refresh through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.Blocks.Core.NotificationMessageList;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Views;
using IxroVo.UI.Views.NotificationMessageList;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using IconButton = IxroVo.UI.Views.IconButton;

using Color = Microsoft.Maui.Graphics.Color;
using View = Microsoft.Maui.Controls.View;
using Picker = IxroVo.Cms.Picker;
using ViewCell = IxroVo.Cms.ViewCell;
using StyleExtensions = IxroVo.ExtensionMethods.StyleExtensions;

namespace IxroVo.Blocks.Core
{
    /// <summary>
    /// Displays a list of notification messages.
    /// </summary>
    [BlockTypeGuid( "2e4292b9-cd68-41e9-86bd-356accd54f36" )]
    public class NotificationMessageList : BlockBase<Dictionary<string, string>, BlockViewModel<Dictionary<string, string>>>
    {
        #region Private Classes

        /// <summary>
        /// Converts the value and description to formatted text.
        /// </summary>
        /// <seealso cref="IMultiValueConverter" />
        private class TitleAndDescriptionConverter : IMultiValueConverter
        {
            /// <summary>
            /// Produces a formatted string with the first value in bold, followed by the second
            /// value in plain text. For example, the values "Update" and "Ready" give a bold
            /// "Update" span and a " Ready" span. If the first value is null, the second span has
            /// no leading space.
            /// </summary>
            public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
            {
                // Any target other than a FormattedString gets null, so the converter is only
                // usable for formatted text bindings.
                if ( values == null || !typeof( FormattedString ).IsAssignableFrom( targetType ) )
                {
                    return null;
                }

                var result = new FormattedString();

                if ( values[0] != null )
                {
                    result.Spans.Add( new Span
                    {
                        FontAttributes = FontAttributes.Bold,
                        Text = values[0].ToString()
                    } );
                }

                if ( values[1] != null )
                {
                    // The space separates the two spans only when there is a bold title in front
                    // of the description.
                    var text = values[0] != null ? $" {values[1]}" : values[1].ToString();

                    result.Spans.Add( new Span
                    {
                        Text = text
                    } );
                }

                return result;
            }

            /// <summary>
            /// Only one-way conversion is supported; nothing is written back to the sources.
            /// </summary>
            public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
            {
                return null;
            }
        }

        /// <summary>
        /// Picker items carry these members by their ToString names, and the names are parsed back
        /// with ConvertToEnum, so renaming a member changes the picker values.
        /// </summary>
        private enum DateRangeFilter
        {
            All = 0,
            Today = 1,
            /// <summary>
            /// Week means the last seven calendar days including today; see the cutoff in
            /// DoesMessageMatchFilter.
            /// </summary>
            Week = 2
        }

        /// <summary>
        /// All passes both read and unread messages; Read and Unread each pass only messages whose
        /// IsRead value matches.
        /// </summary>
        private enum NotificationMessageStatusFilter
        {
            All = 0,
            Read = 1,
            Unread = 2
        }

        /// <summary>
        /// ViewModel used by the bindings of the generated views.
        /// </summary>
        /// <seealso cref="IxroVo.Utilities.ViewModelBindableObject" />
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Backing collection for AllMessages. The setter replaces it, so the event
            /// subscriptions must be moved along with it.
            /// </summary>
            private ObservableCollection<NotificationMessageBagViewModel> _messages = new ObservableCollection<NotificationMessageBagViewModel>();

            /// <summary>
            /// This is computed over the visible messages only, so unread messages hidden by a
            /// filter do not enable Mark All Read. It is re-announced by hand after every change to
            /// the visible list.
            /// </summary>
            public bool AnyUnreadMessages => VisibleMessages.Where( msg => !msg.IsRead ).Any();

            /// <summary>
            /// A null or empty component filter counts as no filter, so clearing the type picker
            /// makes this false, provided the status and date filters are also All.
            /// </summary>
            public bool IsFilterActive => StatusFilter != NotificationMessageStatusFilter.All
                || ( MessageComponentFilter?.Any() == true )
                || DateRangeFilter != DateRangeFilter.All;

            public IList<NotificationMessageBagViewModel> AllMessages
            {
                get => _messages;
                set
                {
                    // Handlers are detached from the old messages first. Otherwise, a discarded
                    // message changing IsRead would still add itself to or remove itself from the
                    // new visible list.
                    foreach ( var message in _messages )
                    {
                        message.PropertyChanged -= Message_PropertyChanged;
                    }

                    _messages.CollectionChanged -= AllMessages_CollectionChanged;

                    // The incoming list is copied into a new observable collection. The block
                    // therefore watches its own collection, and later edits go through AllMessages
                    // so that CollectionChanged fires.
                    _messages = new ObservableCollection<NotificationMessageBagViewModel>( value );

                    _messages.CollectionChanged += AllMessages_CollectionChanged;

                    foreach ( var message in _messages )
                    {
                        message.PropertyChanged += Message_PropertyChanged;
                    }

                    // Rebuilds the visible list from scratch in date order, because the old
                    // visible items belong to the replaced collection.
                    VisibleMessages = new ObservableCollection<NotificationMessageBagViewModel>( GetFilteredMessages() );
                }
            }

            public ObservableCollection<NotificationMessageBagViewModel> VisibleMessages
            {
                get => GetValue<ObservableCollection<NotificationMessageBagViewModel>>();
                // Private so that only the filtering code replaces or patches the visible list.
                // Views bind to this property and pick up a new collection when it is replaced.
                private set => SetValue( value );
            }

            public List<ListItemViewModel> ComponentTypes
            {
                get => GetValue<List<ListItemViewModel>>();
                set => SetValue( value );
            }

            public IEnumerable<string> MessageComponentFilter
            {
                get => GetValue<IEnumerable<string>>();
                set => SetValue( value );
            }

            public NotificationMessageStatusFilter StatusFilter
            {
                get => GetValue<NotificationMessageStatusFilter>();
                set => SetValue( value );
            }

            public DateRangeFilter DateRangeFilter
            {
                get => GetValue<DateRangeFilter>();
                set => SetValue( value );
            }

            /// <summary>
            /// Turns a change to any filter property into a full rebuild of VisibleMessages. It
            /// then re-announces the computed flags that depend on the visible messages or the
            /// filters, since those flags have no stored value that could raise change
            /// notifications on their own.
            /// </summary>
            protected override void OnPropertyChanged( string propertyName = null )
            {
                base.OnPropertyChanged( propertyName );

                var isFilterProperty = propertyName == nameof( MessageComponentFilter )
                    || propertyName == nameof( StatusFilter )
                    || propertyName == nameof( DateRangeFilter );

                if ( propertyName == nameof( AllMessages ) || isFilterProperty )
                {
                    VisibleMessages = new ObservableCollection<NotificationMessageBagViewModel>( GetFilteredMessages() );
                    // Raising AnyUnreadMessages re-enters this method, but that name is neither a
                    // filter nor AllMessages, so the recursion stops after one level.
                    OnPropertyChanged( nameof( AnyUnreadMessages ) );
                }

                if ( isFilterProperty )
                {
                    OnPropertyChanged( nameof( IsFilterActive ) );
                }
            }

            /// <summary>
            /// Returns matching messages with the newest first. AddMessageToVisible relies on this
            /// order when it inserts single items later.
            /// </summary>
            private List<NotificationMessageBagViewModel> GetFilteredMessages()
            {
                if ( AllMessages == null )
                {
                    return new List<NotificationMessageBagViewModel>();
                }

                return AllMessages
                    .Where( m => DoesMessageMatchFilter( m ) )
                    .OrderByDescending( m => m.DateTime )
                    .ToList();
            }

            /// <summary>
            /// A message must pass all three filters, status, component and date, to be visible.
            /// Each check returns false as soon as one of them rejects the message.
            /// </summary>
            private bool DoesMessageMatchFilter( NotificationMessageBagViewModel message )
            {
                // Read messages are rejected when the status filter is Unread, and unread messages
                // are rejected when it is Read.
                if ( message.IsRead && StatusFilter != NotificationMessageStatusFilter.All && StatusFilter != NotificationMessageStatusFilter.Read )
                {
                    return false;
                }

                if ( !message.IsRead && StatusFilter != NotificationMessageStatusFilter.All && StatusFilter != NotificationMessageStatusFilter.Unread )
                {
                    return false;
                }

                // The component filter holds the selected component id keys. A message passes when
                // its ComponentIdKey is one of them or when no keys are selected.
                if ( MessageComponentFilter?.Any() == true && !MessageComponentFilter.Contains( message.ComponentIdKey ) )
                {
                    return false;
                }

                if ( DateRangeFilter == DateRangeFilter.Today )
                {
                    // Only the calendar day is compared, so any time earlier on the same day still
                    // counts as Today.
                    if ( message.DateTime.Date != RockDateTime.Now.Date )
                    {
                        return false;
                    }
                }
                else if ( DateRangeFilter == DateRangeFilter.Week )
                {
                    // The cutoff is today minus six days, so seven calendar days pass, including
                    // today. For example, if today is day 10 of a month, messages from day 4
                    // onward pass and those from day 3 or earlier are rejected.
                    if ( message.DateTime.Date < RockDateTime.Now.Date.AddDays( -6 ) )
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Inserts the message before the first visible message that is strictly older, which
            /// keeps the list in newest-first order without a full re-sort. If messages share a
            /// timestamp, the new one goes after the existing ones. If it is older than all of
            /// them, it goes at the end.
            /// </summary>
            private void AddMessageToVisible( NotificationMessageBagViewModel message )
            {
                for ( var i = 0; i < VisibleMessages.Count; i++ )
                {
                    if ( message.DateTime > VisibleMessages[i].DateTime )
                    {
                        VisibleMessages.Insert( i, message );
                        return;
                    }
                }

                VisibleMessages.Add( message );
            }

            /// <summary>
            /// Keeps VisibleMessages in step with edits to AllMessages. Removed messages lose their
            /// IsRead handler and leave the visible list. Added messages gain the handler and are
            /// inserted only if they pass the current filters.
            /// </summary>
            private void AllMessages_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
            {
                if ( e.OldItems != null )
                {
                    foreach ( NotificationMessageBagViewModel message in e.OldItems )
                    {
                        message.PropertyChanged -= Message_PropertyChanged;

                        if ( VisibleMessages.Contains( message ) )
                        {
                            VisibleMessages.Remove( message );
                        }
                    }
                }

                if ( e.NewItems != null )
                {
                    foreach ( NotificationMessageBagViewModel message in e.NewItems )
                    {
                        message.PropertyChanged += Message_PropertyChanged;

                        if ( DoesMessageMatchFilter( message ) )
                        {
                            AddMessageToVisible( message );
                        }
                    }
                }

                // Raised after every change because removing or adding a message can change
                // whether any unread message is still visible.
                OnPropertyChanged( nameof( AnyUnreadMessages ) );
            }

            /// <summary>
            /// Only IsRead changes matter here, because IsRead is the one message property the
            /// filters read that this block changes after loading. Marking a message read while the
            /// Unread filter is active removes it from view, and with the Read filter it is
            /// inserted in date order.
            /// </summary>
            private void Message_PropertyChanged( object sender, PropertyChangedEventArgs e )
            {
                if ( e.PropertyName == nameof( NotificationMessageBagViewModel.IsRead ) )
                {
                    var message = ( NotificationMessageBagViewModel ) sender;

                    if ( DoesMessageMatchFilter( message ) )
                    {
                        if ( !VisibleMessages.Contains( message ) )
                        {
                            AddMessageToVisible( message );
                        }
                    }
                    else
                    {
                        VisibleMessages.Remove( message );
                    }

                    // Re-announced so that the Mark All Read menu action and the legacy button
                    // update as soon as a single message is read.
                    OnPropertyChanged( nameof( AnyUnreadMessages ) );
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The view model that contains properties to allow binding.
        /// </summary>
        private readonly InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Created once in the constructor and shared by every swipe item, which passes its own
        /// bound message as the parameter.
        /// </summary>
        private readonly ICommand _markMessageAsReadCommand;

        /// <summary>
        /// Shared by the tap gesture of every cell, which passes its own bound message as the
        /// parameter.
        /// </summary>
        private readonly ICommand _openMessageCommand;

        /// <summary>
        /// Swipe views left open at the end of a swipe. They are closed when any swipe starts, so
        /// at most the swipe in progress stays open.
        /// </summary>
        private readonly List<SwipeView> _openSwipeViews = new List<SwipeView>();

        private readonly IMultiValueConverter _cellTextConverter = new TitleAndDescriptionConverter();

        #endregion

        #region Constructors

        public NotificationMessageList()
        {
            // Both commands are async and take the message bound to the cell that triggered them.
            _markMessageAsReadCommand = new AsyncCommand<NotificationMessageBagViewModel>( MarkMessageAsReadAsync );
            _openMessageCommand = new AsyncCommand<NotificationMessageBagViewModel>( OpenMessageAsync );

            // This is needed as we want to expand to the full page size and
            // by default blocks are restricted to their content size. This
            // will basically tell our parent to ignore our size and give us
            // our requested size.
            Expands = true;
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // Loads the messages and the list of component types in one block action call before
            // any view exists.
            var data = await this.InvokeBlockActionAsync<NotificationMessageListInitializationBox>( "GetInitialData" );

            // The server's messages are wrapped in view models and assigned through the
            // AllMessages setter, which subscribes to them and builds the first visible list.
            _viewModel.AllMessages = data.Data.Messages
                .Select( m => new NotificationMessageBagViewModel( m ) )
                .ToList();

            // ShowFilterAsync reads this list later to fill the message type picker, so it must be
            // set before the filter sheet can open.
            _viewModel.ComponentTypes = data.Data.ComponentTypes;

            // Views are built only after the data is in place, so the first bindings already see
            // the loaded messages.
            ConfigureContent();
        }

        /// <summary>
        /// Configure the content.
        /// </summary>
        private void ConfigureContent()
        {
            // Row 0 is an auto-sized header and row 1 is a star-sized row. The star row makes the
            // list take all remaining height, which works together with Expands.
            var grid = new Grid
            {
                ColumnSpacing = 0
            }
                .AddCssClass( "notification-message-list-layout gap-row-8" );

            grid.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Star
            } );

            grid.RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Auto
            } );
            grid.RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Star
            } );

            // The legacy style mode uses a button bar header. Otherwise, a title with a context
            // menu button is used.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                grid.Add( GetLegacyHeaderView(), 0, 0 );
            }
            else
            {
                grid.Add( GetHeaderView(), 0, 0 );
            }

            grid.Add( GetResultsView(), 0, 1 );

            Content = grid;
        }

        /// <summary>
        /// A title in the stretching first column and a context menu button in the auto-width
        /// second column.
        /// </summary>
        private View GetHeaderView()
        {
            var toolBar = new Grid();
            toolBar.ColumnDefinitions.Add( new ColumnDefinition() );
            toolBar.ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );

            //
            // Add heading.
            //
            var title = new Label()
            {
                Text = "Notifications"
            }
                .AddCssClass( "title1 bold text-interface-strongest" );

            toolBar.Add( title, 0 );

            var buttonIcon = IconButton.GetDefaultContextMenuButton();

            // The menu opens on a normal tap instead of a long press, and its content comes from
            // GetContextMenu through a data template.
            ContextMenu.SetShowMenuOnClick( buttonIcon, true );
            ContextMenu.SetMenu( buttonIcon, new DataTemplate( GetContextMenu ) );

            toolBar.Add( buttonIcon, 1 );

            return toolBar;
        }

        /// <summary>
        /// Builds the Filter and Mark All Read actions. On iOS they get system icon names; on other
        /// platforms no icon is set.
        /// </summary>
        private IxroVo.Cms.Menu GetContextMenu()
        {
            var isIos = DeviceInfo.Platform == DevicePlatform.iOS;

            var markAllReadAction = new MenuAction
            {
                Title = "Mark All Read",
                SystemIcon = isIos ? "checkmark" : null,
                Command = new AsyncCommand( MarkAllReadAsync )
            };

            // The action is hidden while no visible message is unread, which keeps
            // MarkAllReadAsync from being started from this menu when there is nothing visible to
            // mark.
            markAllReadAction.SetBinding( MenuAction.IsVisibleProperty, new Binding( nameof( _viewModel.AnyUnreadMessages ) ) { Source = _viewModel } );

            var menu = new IxroVo.Cms.Menu
            {
                Children = {
                    new MenuAction
                    {
                        Title = "Filter",
                        SystemIcon = isIos ? "line.horizontal.3.decrease.circle": null,
                        Command = new AsyncCommand( ShowFilterAsync )
                    },
                    markAllReadAction
                }
            };

            return menu;
        }

        /// <summary>
        /// The first star-width column is empty and pushes the filter button and the Mark All Read
        /// button to the right edge, in columns 1 and 2.
        /// </summary>
        private View GetLegacyHeaderView()
        {
            var group = new Grid
            {
                HeightRequest = -1,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "header-view" );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Star
            } );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Auto
            } );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Auto
            } );

            group.RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Auto
            } );

            // A HeightRequest of -1 leaves the height unset, so the button sizes to its content.
            var filterButton = new IconButton
            {
                IconClass = "filter",
                Text = "Filter",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = -1,
                Command = new AsyncCommand( ShowFilterAsync )
            }.AddCssClass( "btn btn-sm btn-filter" );

            // Adds the active CSS class to the filter button while any filter is applied, so users
            // can see the list is narrowed.
            var activeBehavior = new AddCssClassWhenTrue();
            activeBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( nameof( _viewModel.IsFilterActive ) ) { Source = _viewModel } );
            activeBehavior.ClassName = "active";

            filterButton.Behaviors.Add( activeBehavior );

            group.Add( filterButton, 1 );

            var markAllReadButton = new IconButton
            {
                IconClass = "check",
                Text = "Mark All Read",
                VerticalOptions = LayoutOptions.Center,
                Command = new AsyncCommand( MarkAllReadAsync ),
                HeightRequest = -1
            }.AddCssClass( "btn btn-sm btn-mark-all-read" );

            // Unlike the menu action in GetHeaderView, this button stays visible and is only
            // disabled when no visible message is unread.
            markAllReadButton.SetBinding( IconButton.IsEnabledProperty, new Binding( nameof( _viewModel.AnyUnreadMessages ) ) { Source = _viewModel } );

            group.Add( markAllReadButton, 2 );

            var container = new ContentView
            {
                BackgroundColor = Color.FromArgb( "#faf7f5" )
            };

            container.Content = group;

            return container;
        }

        /// <summary>
        /// Gets the results view.
        /// </summary>
        /// <returns>An instance of <see cref="View"/>.</returns>
        private View GetResultsView()
        {
            // Element recycling reuses cells for new messages, so every cell value must come from
            // bindings rather than be set once.
            var listView = new ListView( ListViewCachingStrategy.RecycleElement )
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new IndexTemplateSelector
                {
                    ItemTemplate = new DataTemplate( () => GetItemContent( false ) ),
                    SingleItemTemplate = new DataTemplate( () => GetItemContent( true ) ),
                    FirstItemTemplate = new DataTemplate( () => GetItemContent( false ) ),
                    LastItemTemplate = new DataTemplate( () => GetItemContent( true ) )
                }
            };

            // Bound to the property rather than to one collection, so the list follows both full
            // rebuilds of VisibleMessages and in-place inserts and removals.
            listView.SetBinding( ListView.ItemsSourceProperty, new Binding( nameof( _viewModel.VisibleMessages ) ) { Source = _viewModel } );

            return new StyledBorderView
            {
                Content = listView
            }
                .AddCssClass( "p-0 messages-list-frame" )
                .BackgroundColor( Colors.Transparent )
                .StyleDefaultCard();
        }

        /// <summary>
        /// Builds a recycled row. Row 0 holds the unread dot, the avatar and the text block in
        /// three columns, and row 1 holds an optional divider across all three columns.
        /// </summary>
        private ViewCell GetItemContent( bool isLast )
        {
            var group = new Grid();

            group.RowDefinitions.Add( new RowDefinition() );
            group.RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Auto
            } );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Auto
            } );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Auto
            } );

            group.ColumnDefinitions.Add( new ColumnDefinition
            {
                Width = GridLength.Star
            } );

            var contentLayout = group
                .AddCssClass( "result-layout" );

            var unreadIndicator = new StyledBorderView
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }
                .AddCssClass( "unread-indicator bg-info-strong h-8 w-8 rounded" );

            // Opacity is used rather than visibility, so a read message keeps the dot's column
            // width and rows stay aligned. The dot is fully opaque only while IsRead is false.
            unreadIndicator.SetBinding( Label.OpacityProperty, "IsRead",
                converter: new CustomValueConverter<bool, double>( isRead => isRead ? 0.0 : 1.0 ) );

            contentLayout.Add( unreadIndicator, 0 );

            var image = new Avatar
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            }.AddCssClass( "result-image w-48 h-48" );

            image.SetBinding( Avatar.SourceProperty, "PhotoUrl" );

            contentLayout.Add( image, 1 );

            var icon = new IconCountView
            {
                WidthRequest = 24,
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "ml-32 mt-32 icon-count-view" );

            // The icon count view shares the avatar's column and row. Its margin classes shift it
            // so it overlaps the avatar instead of taking its own cell.
            contentLayout.Add( icon, 1, 0 );

            // Space-between justification pushes the title to the left edge and the date with its
            // chevron to the right edge.
            var titleAndDateLayout = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceBetween
            }
                .AddCssClass( "title-date-layout" );

            var title = new Label()
                .AddCssClass( "p-0 m-0 title notification-title body bold text-interface-stronger" );

            title.SetBinding( Label.TextProperty, nameof( NotificationMessageBagViewModel.Title ) );

            titleAndDateLayout.Add( title );

            var date = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            }.AddCssClass( "date-chevron-layout spacing-4" );

            var dateLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "date message-date caption2 text-interface-strong" );

            // The date text comes from GetShortDate: a time for today and a relative phrase for
            // any other day.
            dateLabel.SetBinding( Label.TextProperty, "DateTime",
                converter: new CustomValueConverter<DateTimeOffset?, string>( GetShortDate ) );

            date.Add( dateLabel );

            var itemChevron = new Icon
            {
                IconClass = "chevron-right",
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "item-chevron caption2 text-interface-strong" );

            date.Add( itemChevron );

            titleAndDateLayout.Add( date );

            // Long descriptions are cut to two lines with a trailing ellipsis, so rows stay short.
            var description = new Label
            {
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            }.AddCssClass( "text-label footnote text-interface-strong" );

            description.SetBinding( Label.TextProperty, nameof( NotificationMessageBagViewModel.Description ) );

            var titleAndDescriptionLayout = new Grid { VerticalOptions = LayoutOptions.Center };
            titleAndDescriptionLayout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            titleAndDescriptionLayout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            titleAndDescriptionLayout.Add( titleAndDateLayout, 0, 0 );
            titleAndDescriptionLayout.Add( description, 0, 1 );

            titleAndDescriptionLayout.AddCssClass( "ml-8 title-and-description" );

            contentLayout.Add( titleAndDescriptionLayout, 2, 0 );

            if ( !isLast )
            {
                var divider = new Divider()
                    .AddCssClass( "my-8" );

                contentLayout.Add( divider, 0, 1 );
                // The divider spans all three columns so it runs under the dot and the avatar as
                // well as the text.
                Grid.SetColumnSpan( divider, 3 );
            }

            var tapGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer
            {
                Command = _openMessageCommand
            };

            // The dot path passes the cell's binding context, the message itself, to
            // OpenMessageAsync.
            tapGestureRecognizer.SetBinding( Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, "." );

            contentLayout.GestureRecognizers.Add( tapGestureRecognizer );

            return new ViewCell
            {
                View = GetSwipeView( contentLayout )
            };
        }

        /// <summary>
        /// Wraps a row in a swipe view with one right-side item. That item is visible only while
        /// the message is unread, and its command marks the bound message read.
        /// </summary>
        private View GetSwipeView( View content )
        {
            var markAsUnReadSwipeItem = new IconSwipeItem
            {
                IconFamily = IconFamily.FontAwesomeSolid,
                IconClass = "fa fa-bell-slash",
                BackgroundColor = IconSwipeItem.BackgroundColorDelete,
                Command = _markMessageAsReadCommand
            };

            markAsUnReadSwipeItem.SetBinding( IconSwipeItem.CommandParameterProperty, "." );
            markAsUnReadSwipeItem.SetBinding( IsVisibleProperty, nameof( NotificationMessageBagViewModel.IsRead ),
                converter: new InverseBooleanConverter() );

            var swipeView = new SwipeView
            {
                Content = content,
                RightItems = new SwipeItems
                {
                    markAsUnReadSwipeItem
                }
            };

            // Each swipe that ends is recorded so that the next swipe can close it.
            swipeView.SwipeEnded += ( s, e ) =>
            {
                _openSwipeViews.Add( ( SwipeView ) s );
            };

            // Starting a swipe on any row closes every row recorded as open. This closes the
            // previously swiped row before the new one opens.
            swipeView.SwipeStarted += ( s, e ) =>
            {
                CloseSwipes();
            };

            return swipeView;
        }

        /// <summary>
        /// Closes the recorded swipe views from the front and removes each one, leaving the list
        /// empty.
        /// </summary>
        private void CloseSwipes()
        {
            while ( _openSwipeViews.Count > 0 )
            {
                _openSwipeViews[0].Close();
                _openSwipeViews.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// A null value gives an empty string. A value on today's local date gives only the short
        /// time. Any other value gives a relative phrase from Humanizer measured against the
        /// current time, such as a number of days ago.
        /// </summary>
        private string GetShortDate( DateTimeOffset? dateTimeOffset )
        {
            if ( !dateTimeOffset.HasValue )
            {
                return string.Empty;
            }

            // The offset is converted to the device's local time before the day comparison, so a
            // message near midnight is grouped by local day.
            var local = dateTimeOffset.Value.LocalDateTime;
            var now = RockDateTime.Now;

            // If the date is today only return the time.
            if ( local.Date == now.Date )
            {
                return local.ToShortTimeString();
            }

            return local.Humanize( true, now );
        }

        /// <summary>
        /// Opens a cover sheet with three pickers bound directly to the view model's filter
        /// properties. The filtered list is driven by these bindings rather than by reading values
        /// when the sheet closes, so the sheet only needs a Close button.
        /// </summary>
        private async Task ShowFilterAsync()
        {
            var typePicker = new MultiPicker
            {
                Label = "Message Type"
            }.AddCssClass( "message-type-picker" );

            // Each component type supplies the display text and the value that the component
            // filter compares against ComponentIdKey.
            foreach ( var componentType in _viewModel.ComponentTypes )
            {
                typePicker.Items.Add( new PickerItem( componentType.Text, componentType.Value ) );
            }

            typePicker.SetBinding( MultiPicker.SelectedValuesProperty, new Binding( nameof( _viewModel.MessageComponentFilter ) ) { Source = _viewModel } );

            // The blank first item stands for All, so an empty-looking selection means no status
            // filtering.
            var statusPicker = new Picker
            {
                Label = "Status",
                Items =
                {
                    new PickerItem("", NotificationMessageStatusFilter.All.ToString()),
                    new PickerItem( "Read", NotificationMessageStatusFilter.Read.ToString() ),
                    new PickerItem( "Unread", NotificationMessageStatusFilter.Unread.ToString() )
                }
            }.AddCssClass( "status-picker" );

            // The converter maps the enum to its name for the picker and parses the picker string
            // back to the enum in the other direction.
            statusPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.StatusFilter ),
                converter: new CustomValueConverter<NotificationMessageStatusFilter, string>(
                    status => status.ToString(),
                    str => str.ConvertToEnum<NotificationMessageStatusFilter>() ),
                source: _viewModel ) );

            var datePicker = new Picker
            {
                Label = "Date Range",
                Items =
                {
                    new PickerItem("", DateRangeFilter.All.ToString()),
                    new PickerItem( "Today", DateRangeFilter.Today.ToString() ),
                    new PickerItem( "Last 7 days", DateRangeFilter.Week.ToString() ),
                }
            }.AddCssClass( "date-filter" );

            // Same two-way name mapping as the status picker, applied to the date range.
            datePicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.DateRangeFilter ),
                converter: new CustomValueConverter<DateRangeFilter, string>(
                    range => range.ToString(),
                    str => str.ConvertToEnum<DateRangeFilter>() ),
                source: _viewModel ) );

            var container = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual,
                Fields =
                {
                    typePicker,
                    statusPicker,
                    datePicker
                }
            }
                .AddCssClass( "notifiation-message-list-filter-fields" );

            var content = new ContentPage
            {
                Content = new ContentView
                {
                    Content = container
                },
                Title = "Filter"
            }
                .AddCssClass( "notification-message-list-filter-sheet p-16" );

            // Shown over the current page; this method returns when the sheet is dismissed.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), content, new ShowCoverSheetParameters
            {
                DismissButtonText = "Close"
            } );
        }

        /// <summary>
        /// Asks the server to mark one message read. The response can report that the message was
        /// deleted, in which case it is removed rather than updated.
        /// </summary>
        private async Task MarkMessageAsReadAsync( NotificationMessageBagViewModel message )
        {
            var requestBag = new MarkMessageAsReadRequestBag
            {
                IdKey = message.IdKey,
                IsRead = true
            };

            var parameters = new Dictionary<string, object>
            {
                ["Request"] = requestBag
            };

            var result = await this.InvokeBlockActionAsync<MarkMessageAsReadResponseBag>( "MarkMessageAsRead", parameters );

            // On failure, or when no data comes back, the local message is left unchanged, so its
            // unread state still matches what is shown.
            if ( !result.IsSuccess || result.Data == null )
            {
                await ShowToastAsync( result.ErrorMessage ?? "Unable to mark message as read.", ToastHelper.ToastDuration.Short );
                return;
            }

            if ( result.Data.IsDeleted )
            {
                // Removing from AllMessages raises CollectionChanged on the backing collection,
                // which also drops the message from the visible list and unhooks its handler.
                _viewModel.AllMessages.Remove( message );
            }
            else
            {
                // Setting IsRead triggers Message_PropertyChanged, which refilters this message
                // and updates AnyUnreadMessages.
                message.IsRead = true;
            }
        }

        /// <summary>
        /// Marks only the unread messages that are currently visible, so any active filter limits
        /// the scope. The confirmation shows the count, for example "Mark 1 notification as read?"
        /// or "Mark 3 notifications as read?".
        /// </summary>
        private async Task MarkAllReadAsync()
        {
            // The list is copied before any await. The loop below removes messages and changes
            // IsRead, which changes VisibleMessages, so it cannot iterate the live collection.
            var messages = _viewModel.VisibleMessages
                .Where( m => !m.IsRead )
                .ToList();

            var result = await this.GetXamPage().DisplayAlert( "Confirm", $"Mark {messages.Count} {"notification".PluralizeIf( messages.Count != 1 )} as read?", "Yes", "No" );

            if ( !result )
            {
                return;
            }

            // One request carries all the selected id keys instead of one call per message.
            var requestBag = new MarkMessagesAsReadRequestBag
            {
                IdKeys = messages.Select( a => a.IdKey ).ToList(),
                IsRead = true
            };

            var parameters = new Dictionary<string, object>
            {
                ["Request"] = requestBag
            };

            var actionResult = await this.InvokeBlockActionAsync<MarkMessagesAsReadResponseBag>( "MarkMessagesAsRead", parameters );

            if ( !actionResult.IsSuccess || actionResult.Data == null )
            {
                await ShowToastAsync( actionResult.ErrorMessage ?? "Unable to mark messages as read.", ToastHelper.ToastDuration.Short );
                return;
            }

            foreach ( var message in messages )
            {
                // The response maps id keys to a deleted flag. A key that is missing, or is
                // present with false, is treated as not deleted, and that message is marked read
                // locally.
                if ( actionResult.Data.IsDeleted.TryGetValue( message.IdKey, out var isDeleted ) && isDeleted )
                {
                    _viewModel.AllMessages.Remove( message );
                }
                else
                {
                    message.IsRead = true;
                }
            }
        }

        /// <summary>
        /// Reports the message as read while fetching its action, updates the local copy the same
        /// way as MarkMessageAsReadAsync, and then carries out the returned action.
        /// </summary>
        private async Task OpenMessageAsync( NotificationMessageBagViewModel message )
        {
            var requestBag = new GetMessageActionRequestBag
            {
                IdKey = message.IdKey,
                IsRead = true
            };

            var parameters = new Dictionary<string, object>
            {
                ["Request"] = requestBag
            };

            var result = await this.InvokeBlockActionAsync<GetMessageActionResponseBag>( "GetMessageAction", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                await ShowToastAsync( result.ErrorMessage ?? "Unable to open message.", ToastHelper.ToastDuration.Short );
                return;
            }

            // The local update happens before the action, so the row is already marked read or
            // removed when the user comes back from a dialog or page.
            if ( result.Data.IsDeleted )
            {
                _viewModel.AllMessages.Remove( message );
            }
            else
            {
                message.IsRead = true;
            }

            // A Message action shows its text in an alert. A Url action navigates. Any other
            // action type gets a Not Supported alert.
            if ( result.Data.Action.Type == NotificationMessageActionType.Message )
            {
                await this.GetXamPage().DisplayAlert( "Message", result.Data.Action.Message, "Close" );
            }
            else if ( result.Data.Action.Type == NotificationMessageActionType.Url )
            {
                // Any URL with a scheme separator is treated as external. Anything else is parsed
                // as an in-app page address.
                if ( result.Data.Action.Url.Contains( "://" ) )
                {
                    // Always open external browser when a full URL is used.
                    await AppState.Current.NavigateToExternalBrowserAsync( result.Data.Action.Url );
                }
                else
                {
                    // Try to navigate to a specific page within our application.
                    var (pageGuid, pageParameters) = result.Data.Action.Url.ExplodePageUrl();

                    // The page is pushed with the parameters parsed from the URL. If no page guid
                    // could be parsed, the user is told the page was not found.
                    if ( pageGuid.HasValue )
                    {
                        await AppState.Current.NavigateToPage( this.GetXamPage(), pageGuid.Value, IxroVo.Enums.NavigateMode.Push, pageParameters );
                    }
                    else
                    {
                        await this.GetXamPage().DisplayAlert( "Page not found", "The target page was not found.", "Close" );
                    }
                }
            }
            else
            {
                await this.GetXamPage().DisplayAlert( "Not Supported", "This action is not supported.", "Close" );
            }
        }

        #endregion
    }
}
