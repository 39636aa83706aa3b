/*
 * Shows one person's reminders as a list, either loaded page by page or loaded all at once and
 * grouped by reminder type. OnLoadAsync reads filter and paging options from query-string
 * parameters, loads reminders through the GetReminders block action and then builds the view. Each
 * row is a ReminderListItemView bound to a ReminderInfoBagBindable. Tapping a row's icon or
 * swiping it calls back into the block, which saves the completion state or deletes the reminder
 * on the server. Removals after a completion change are delayed, can be cancelled per reminder
 * through a shared dictionary of token sources, and run one at a time under a semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.Blocks.Reminders;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Effects;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels.Reminders;

using Swipe = IxroVo.UI.Views.IconSwipeItem;
using ReminderListConfiguration = Rock.Common.Mobile.Blocks.Reminders.ReminderList.Configuration;
using RequestBag = Rock.Common.Mobile.Blocks.Reminders.ReminderList.RequestBag;
using FilterBag = Rock.Common.Mobile.Blocks.Reminders.ReminderList.FilterBag;
using ViewCell = IxroVo.Cms.ViewCell;

namespace IxroVo.Blocks.Reminders
{
    /// <summary>
    /// Registers this block under the given block type identifier. It plugs
    /// ReminderListConfiguration and ReminderListViewModel into BlockBase, and implements
    /// IAttachedListener for the window attach and detach callbacks near the end of the class.
    /// </summary>
    [BlockTypeGuid( "E3FD3E7B-BF9D-4008-B71D-DF857DC20D7B" )]
    public class ReminderList : BlockBase
            <ReminderListConfiguration,
            ReminderListViewModel>,
        IAttachedListener
    {
        #region Page Parameter Keys

        /// <summary>
        /// Query-string keys read by the properties and InitializeFilter below. Every lookup goes
        /// through GetValueOrNull, so a missing key gives null and the reader falls back to its
        /// default.
        /// </summary>
        private static class PageParameterKeys
        {
            public const string EntityTypeGuid = "EntityTypeGuid";

            public const string EntityGuid = "EntityGuid";

            public const string ReminderTypeGuid = "ReminderTypeGuid";

            public const string PersonGuid = "PersonGuid";

            public const string GroupByType = "GroupByType";

            public const string CollectionHeader = "CollectionHeader";

            /// <summary>
            /// Parsed into FilterBag.CompletionFilterValue. It also decides which rows
            /// ShouldRemoveReminder drops after a completion toggle.
            /// </summary>
            public const string CompletionFilter = "CompletionFilter";

            public const string DueFilter = "DueFilter";

            public const string StartDateFilter = "StartDateFilter";

            public const string EndDateFilter = "EndDateFilter";

            public const string ReminderTypeFilter = "ReminderTypeFilter";

            /// <summary>
            /// Page size for ungrouped loading. The same value sets the quarter-page look-ahead in
            /// RemindersCollection_ItemAppearing.
            /// </summary>
            public const string PageLoadSize = "PageLoadSize";

            /// <summary>
            /// Milliseconds a toggled reminder stays visible before it is removed. It takes
            /// precedence over the configuration value.
            /// </summary>
            public const string CompletionDisplayDelay = "CompletionDisplayDelay";
        }

        #endregion

        #region ViewModel Classes

        /// <summary>
        /// Block-local bindable state for the list. It is kept apart from the server-backed
        /// ViewModel, which holds Filter, HasMore and ConfigurationValues.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            public int CompletionDisplayDelay { get; set; }

            /// <summary>
            /// Bound as the ListView items source, so each entry is one section. Ungrouped mode
            /// adds exactly one entry, and RemoveReminder never removes it in that mode.
            /// </summary>
            public ObservableRangeCollection<ReminderTypeGroup> ReminderGroups { get; set; }

            /// <summary>
            /// Maps a reminder Guid to the token source of its pending delayed removal.
            /// DelayAndRemoveReminder registers entries and CancelReminderRemoval signals them.
            /// Removals run as unawaited tasks alongside user taps, which this concurrent
            /// dictionary accommodates.
            /// </summary>
            public ConcurrentDictionary<Guid, CancellationTokenSource> RemindersToBeRemoved { get; set; }
        }

        /// <summary>
        /// One ListView section: a named collection of rows. In grouped mode Name is the reminder
        /// type name; otherwise it is the header text of the single default group.
        /// </summary>
        private class ReminderTypeGroup : ObservableRangeCollection<ReminderInfoBagBindable>
        {
            public string Name { get; set; }

            public ReminderTypeGroup( string name, List<ReminderInfoBagBindable> reminders ) : base( reminders )
            {
                Name = name;
            }
        }

        /// <summary>
        /// Bindable copy of a server ReminderInfoBag. Every setter goes through SetValue so row
        /// bindings update. Some setters also raise change notices for derived read-only
        /// properties.
        /// </summary>
        internal class ReminderInfoBagBindable : ViewModelBindableObject
        {
            #region Properties
            public Guid Guid
            {
                get => GetValue<Guid>( nameof( Guid ) );
                set => SetValue( value, nameof( Guid ) );
            }

            public string Name
            {
                get => GetValue<string>( nameof( Name ) );
                set => SetValue( value, nameof( Name ) );
            }

            public string ReminderTypeName
            {
                get => GetValue<string>( nameof( ReminderTypeName ) );
                set => SetValue( value, nameof( ReminderTypeName ) );
            }

            public Guid ReminderTypeGuid
            {
                get => GetValue<Guid>( nameof( ReminderTypeGuid ) );
                set => SetValue( value, nameof( ReminderTypeGuid ) );
            }

            public DateTimeOffset? ReminderDate
            {
                get => GetValue<DateTimeOffset?>( nameof( ReminderDate ) );
                set
                {
                    SetValue( value, nameof( ReminderDate ) );
                    // IsReminderPastDue is computed from this date, so bindings to it, such as the
                    // past-due date styling, are told it changed as well.
                    OnPropertyChanged( nameof( IsReminderPastDue ) );
                }
            }

            public string Note
            {
                get => GetValue<string>( nameof( Note ) );
                set => SetValue( value, nameof( Note ) );
            }

            public string PhotoUrl
            {
                get => GetValue<string>( nameof( PhotoUrl ) );
                set => SetValue( value, nameof( PhotoUrl ) );
            }

            /// <summary>
            /// Set only by ResetFirstAndLastItem. Row views listen for changes to this flag and
            /// IsLastInGroup to redraw their rounded corners, and the divider binds to
            /// IsLastInGroup.
            /// </summary>
            public bool IsFirstInGroup
            {
                get => GetValue<bool>( nameof( IsFirstInGroup ) );
                set => SetValue( value, nameof( IsFirstInGroup ) );
            }

            public bool IsLastInGroup
            {
                get => GetValue<bool>( nameof( IsLastInGroup ) );
                set => SetValue( value, nameof( IsLastInGroup ) );
            }

            public bool IsComplete
            {
                get => GetValue<bool>( nameof( IsComplete ) );
                set => SetValue( value, nameof( IsComplete ) );
            }

            public Guid? EntityGuid
            {
                get => GetValue<Guid?>( nameof( EntityGuid ) );
                set
                {
                    SetValue( value, nameof( EntityGuid ) );
                    // IsEntitySelected derives from EntityGuid and has no setter of its own, so
                    // its change notice is raised here.
                    OnPropertyChanged( nameof( IsEntitySelected ) );
                }
            }

            public Guid EntityTypeGuid
            {
                get => GetValue<Guid>( nameof( EntityTypeGuid ) );
                set
                {
                    SetValue( value, nameof( EntityTypeGuid ) );
                    // Raises the notice that the IsPersonAliasEntityType behaviors in
                    // ConfigureDetailPageGesture depend on.
                    OnPropertyChanged( nameof( IsPersonAliasEntityType ) );
                }
            }

            public string EntityTypeName
            {
                get => GetValue<string>( nameof( EntityTypeName ) );
                set => SetValue( value, nameof( EntityTypeName ) );
            }

            public bool IsReminderPastDue
            {
                get
                {
                    // Compares calendar days only. A reminder due today is not past due, one due
                    // on any earlier day is, and a null date never is. DateTimeOffset.DateTime
                    // gives the stored clock time without converting time zones.
                    var today = RockDateTime.Today;
                    var reminderDate = ReminderDate?.DateTime.Date;
                    return reminderDate != null && today > reminderDate;
                }
            }

            public int? RenewPeriodDays
            {
                get => GetValue<int?>( nameof( RenewPeriodDays ) );
                set => SetValue( value, nameof( RenewPeriodDays ) );
            }

            public int? RenewMaxCount
            {
                get => GetValue<int?>( nameof( RenewMaxCount ) );
                set => SetValue( value, nameof( RenewMaxCount ) );
            }

            /// <summary>
            /// Compared with the static PersonAliasEntityTypeGuid. When true, the title gets link
            /// styling and a profile-page tap gesture.
            /// </summary>
            public bool IsPersonAliasEntityType => EntityTypeGuid == PersonAliasEntityTypeGuid;

            public bool IsEntitySelected => EntityGuid != null;

            public Dictionary<string, object> EntityDetailParameters
            {
                get => GetValue<Dictionary<string, object>>( nameof( EntityDetailParameters ) );
                set => SetValue( value, nameof( EntityDetailParameters ) );
            }
            #endregion

            /// <summary>
            /// Builds a bindable row model from a server bag, field by field.
            /// EntityDetailParameters is cast directly; a null value stays null, and a profile tap
            /// then adds no extra page parameters.
            /// </summary>
            public static ReminderInfoBagBindable CopyFromBag( ReminderInfoBag bag )
            {
                return new ReminderInfoBagBindable
                {
                    Guid = bag.Guid,
                    Name = bag.Name,
                    ReminderTypeName = bag.ReminderTypeName,
                    ReminderTypeGuid = bag.ReminderTypeGuid,
                    ReminderDate = bag.ReminderDate,
                    EntityGuid = bag.EntityGuid,
                    EntityTypeGuid = bag.EntityTypeGuid,
                    EntityTypeName = bag.EntityTypeName,
                    IsComplete = bag.IsComplete,
                    Note = bag.Note,
                    PhotoUrl = bag.PhotoUrl,
                    RenewPeriodDays = bag.RenewPeriodDays,
                    RenewMaxCount = bag.RenewMaxCount,
                    EntityDetailParameters = ( Dictionary<string, object> ) bag.EntityDetailParameters
                };
            }
        }

        #endregion

        #region Head Section

        /// <summary>
        /// Wraps UpdateReminderData so RemindersCollection_ItemAppearing can check CanExecute
        /// before starting another page load.
        /// </summary>
        private readonly AsyncCommand _loadMoreRemindersCommand;
        /// <summary>
        /// Sent as StartIndex for the next page and advanced by the number of items received. For
        /// example, it goes from 0 to 20, then to 33 after a short page of 13.
        /// </summary>
        private int _index; // Tracks the number of currently loaded items.
        /// <summary>
        /// Set once the block is attached to a window. OnLoadAsync uses it to reload the header CSS
        /// when attachment happened before the header existed.
        /// </summary>
        private bool _isAttached;
        /// <summary>
        /// Created in ConfigureContent and null until then, which is why OnAttachedToWindow checks
        /// it.
        /// </summary>
        private View _headerContent;
        private InternalViewModel _viewModel;

        /// <summary>
        /// Creates the empty view-model collections before anything binds to them. It adds
        /// OnAttachedListenerEffect for the IAttachedListener callbacks and sets up the paging
        /// command and converters. No data is loaded here.
        /// </summary>
        public ReminderList()
        {
            _viewModel = new InternalViewModel
            {
                ReminderGroups = new ObservableRangeCollection<ReminderTypeGroup>(),
                RemindersToBeRemoved = new ConcurrentDictionary<Guid, CancellationTokenSource>(),
            };

            Effects.Add( new OnAttachedListenerEffect() );

            _loadMoreRemindersCommand = new AsyncCommand( async () =>
            {
                if ( GroupByType )
                {
                    // When grouped by type, we do not support paging because we cannot
                    // know if we are grouping correctly until all data has been delivered.
                    return;
                }

                await UpdateReminderData();
            } );

            // Must run before ConfigureContent, because the header bindings built there read
            // _pluralizeConverter.
            InitializeConverters();
        }

        public IValueConverter _inverseBooleanConverter;

        /// <summary>
        /// Applied to the collection header and to group headers. See InitializeConverters for the
        /// words it passes through without pluralizing.
        /// </summary>
        public IValueConverter _pluralizeConverter;

        protected Guid? EntityTypeGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.EntityTypeGuid ).AsGuidOrNull();

        protected Guid? EntityGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.EntityGuid ).AsGuidOrNull();

        protected Guid? ReminderTypeGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.ReminderTypeGuid ).AsGuidOrNull();

        /// <summary>
        /// Falls back to the signed-in person when no PersonGuid parameter is given. If neither
        /// exists, both loaders return without requesting anything and the list stays empty.
        /// </summary>
        protected Guid? PersonGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.PersonGuid ).AsGuidOrNull() ?? AppState.Current.CurrentPerson?.Guid;

        /// <summary>
        /// A missing or unparsable value means false, which selects paged, ungrouped mode. Several
        /// methods branch on this on every call.
        /// </summary>
        protected bool GroupByType => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.GroupByType ).AsBooleanOrNull().GetValueOrDefault();

        /// <summary>
        /// Defaults to 20 when the parameter is absent or not an integer.
        /// </summary>
        protected int PageLoadSize => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.PageLoadSize ).AsIntegerOrNull().GetValueOrDefault( 20 );

        /// <summary>
        /// Optional header text. It also names the default group, and the header view is attached
        /// only when this has non-whitespace text.
        /// </summary>
        public string CollectionHeader
        {
            get => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.CollectionHeader );
        }

        /// <summary>
        /// The amount of time to display a completed reminder before allowing it to be removed from the list.
        /// </summary>
        public int CompletionDisplayDelay => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.CompletionDisplayDelay ).AsIntegerOrNull() ?? ViewModel.ConfigurationValues.CompletionDisplayDelay ?? 5000;

        /// <summary>
        /// The initialization sequence for this block.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Must come before loading, because both loaders send ViewModel.Filter in their
            // request.
            InitializeFilter();

            // Grouped mode creates its groups from the loaded data. Paged mode first needs the
            // default group, because UpdateReminderData appends to ReminderGroups.First(), which
            // throws on an empty collection.
            if ( GroupByType )
            {
                await UpdateGroupedReminderData();
            }
            else
            {
                AddDefaultReminderGroup();
                await UpdateReminderData();
            }

            _viewModel.CompletionDisplayDelay = CompletionDisplayDelay;

            // Builds the view after the first load, so controls bind to data that is already
            // present. This call also creates _headerContent.
            ConfigureContent();
            

            // OnAttachedToWindow may already have run while _headerContent was still null, so the
            // CSS reload it skipped is done here.
            if ( _isAttached )
            {
                // Force update of the Xaml Extensions CSS
                _headerContent.ReloadCssStyles();
            }
        }

        /// <summary>
        /// Called once per load, in ungrouped mode only. Ungrouped mode shows the near-zero header
        /// template, so this group's name is not displayed as a section header.
        /// </summary>
        private void AddDefaultReminderGroup()
        {
            // Use the collection header page parameter, falling back to "Reminders".
            var key = CollectionHeader.IsNotNullOrWhiteSpace() ? CollectionHeader : "Reminders";
            _viewModel.ReminderGroups.Add( new ReminderTypeGroup( key, new List<ReminderInfoBagBindable>() ) );
        }

        /// <summary>
        /// Loads the next page of reminders into the default group.
        /// </summary>
        private async Task UpdateReminderData()
        {
            if ( !ViewModel.HasMore )
            {
                // No need to check for more data if we already know there isn't any.
                return;
            }

            if ( !PersonGuid.HasValue )
            {
                // There is no person to load reminders for.
                return;
            }

            // Asks for PageLoadSize reminders starting at _index. It uses the same entity, type,
            // exclusion and filter restrictions as grouped loading.
            var requestBag = new RequestBag
            {
                PersonGuid = PersonGuid.Value,
                EntityTypeGuid = EntityTypeGuid,
                EntityGuid = EntityGuid,
                ReminderTypeGuid = ReminderTypeGuid,
                StartIndex = _index,
                ExcludedReminderTypes = _excludedReminderTypes,
                Count = PageLoadSize,
                Filter = ViewModel.Filter
            };

            var bodyParameters = new Dictionary<string, object>
            {
                ["requestBag"] = requestBag
            };

            // Calls the server-side GetReminders block action, passing the request bag under the
            // key requestBag.
            var result = await InvokeBlockActionAsync<List<ReminderInfoBag>>( "GetReminders", bodyParameters );

            // A failed call or a null body leaves _index and HasMore unchanged, so the next
            // trigger asks for the same page again.
            if ( !result.IsSuccess || result.Data == null )
            {
                return;
            }

            // Paged mode always appends to the single default group created by
            // AddDefaultReminderGroup.
            var defaultGroup = _viewModel.ReminderGroups.First();

            // Sort the loaded page of reminders by reminder date.
            var sortedRemindersData = result.Data
                .OrderBy( r => r.ReminderDate )
                .ToList();

            // Rows are date-sorted within each page only. A later page is appended after earlier
            // ones whatever its dates are.
            foreach ( var reminder in sortedRemindersData )
            {
                defaultGroup.Add( ReminderInfoBagBindable.CopyFromBag( reminder ) );
            }

            // A short page marks the end. For example, asking for 20 and getting 13 sets HasMore
            // to false, and both this method and the ItemAppearing handler stop requesting. A full
            // page of 20 keeps HasMore true, so one more request may return zero items.
            if ( sortedRemindersData.Count < PageLoadSize )
            {
                ViewModel.HasMore = false;
            }

            _index += sortedRemindersData.Count;
            // Recomputes the row flags, so the previous last row loses its bottom-only corners and
            // gains a divider.
            ResetFirstAndLastItem();
        }

        /// <summary>
        /// Fetches every matching reminder in one call and puts it into one ReminderTypeGroup per
        /// ReminderTypeName. Neither _index nor HasMore is read or changed in this mode.
        /// </summary>
        private async Task UpdateGroupedReminderData()
        {
            if ( !PersonGuid.HasValue )
            {
                return;
            }

            // Passes -1 for both StartIndex and Count instead of the paging window that
            // UpdateReminderData sends.
            var requestBag = new RequestBag
            {
                PersonGuid = PersonGuid.Value,
                EntityTypeGuid = EntityTypeGuid,
                EntityGuid = EntityGuid,
                ReminderTypeGuid = ReminderTypeGuid,
                StartIndex = -1,
                Count = -1,
                ExcludedReminderTypes = _excludedReminderTypes,
                Filter = ViewModel.Filter
            };

            var bodyParameters = new Dictionary<string, object>
            {
                ["requestBag"] = requestBag
            };

            var result = await InvokeBlockActionAsync<List<ReminderInfoBag>>( "GetReminders", bodyParameters );

            // Only a null body stops here; any returned list is grouped as received.
            if ( result.Data == null )
            {
                return;
            }

            // GroupBy keeps groups in the order each type name first appears in the server data.
            // Reminders keep server order inside each group, and no date sort is applied.
            var groupedReminders = result.Data
                .GroupBy( x => x.ReminderTypeName, x => x )
                .ToList();

            foreach ( var group in groupedReminders )
            {
                ReminderTypeGroup reminderTypeGroup;
                // Reuses a section that already has the same name, so a repeated load appends to
                // that section instead of adding a second header. Reminders themselves are not
                // checked for duplicates.
                if ( !_viewModel.ReminderGroups.Any( x => x.Name == group.Key ) )
                {
                    reminderTypeGroup = new ReminderTypeGroup( group.Key, new List<ReminderInfoBagBindable>() );
                    _viewModel.ReminderGroups.Add( reminderTypeGroup );
                }
                else
                {
                    reminderTypeGroup = _viewModel.ReminderGroups.First( x => x.Name == group.Key );
                }

                foreach ( var reminder in group )
                {
                    reminderTypeGroup.Add( ReminderInfoBagBindable.CopyFromBag( reminder ) );
                }
            }

            ResetFirstAndLastItem();
        }

        /// <summary>
        /// Marks the first and last row of every group. For example, three rows get (first, last)
        /// flags of (true, false), (false, false) and (false, true), and a single row gets both
        /// true. It runs after every add or removal, because rows restyle from these flags.
        /// </summary>
        private void ResetFirstAndLastItem()
        {
            foreach ( var group in _viewModel.ReminderGroups )
            {
                for ( int i = 0; i < group.Count; i++ )
                {
                    group[i].IsFirstInGroup = i == 0;
                    group[i].IsLastInGroup = i == group.Count - 1;
                }
            }
        }

        #endregion

        #region Methods

        // Fields
        private readonly List<Guid> _excludedReminderTypes = new List<Guid>(); // ReminderTypeGuids for types we don't want to show

        /// <summary>
        /// Entity type identifier compared with each reminder's EntityTypeGuid. The Add Reminder
        /// button also passes it to the edit page.
        /// </summary>
        private static readonly Guid PersonAliasEntityTypeGuid = "90F5E87B-F0D5-4617-8AE9-EB57E673F36F".AsGuid();

        /// <summary>
        /// One slot, so RemoveReminder calls run one after another even when several delayed
        /// removals finish together.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim( 1 );

        /// <summary>
        /// Configures the content of the page.
        /// </summary>
        private void ConfigureContent()
        {
            // Built before the collection, because GetRemindersCollection assigns it as the
            // ListView header.
            _headerContent = GetHeaderView();

            // Row 0 takes the remaining height for the list; row 1 sizes to the Add Reminder
            // button below it.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition( GridLength.Auto )
                }
            }
            .AddCssClass( "reminders-list-layout" );

            grid.Add( GetRemindersCollection(), row: 0 );
            grid.Add( GetAddReminderButtonView(), row: 1 );

            Content = grid;
        }

        private View GetHeaderView()
        {
            // One-time binding to this block's CollectionHeader, passed through the pluralize
            // converter.
            return new Label()
            .AddCssClass( "h2 title1 bold text-interface-strongest reminders-collection-header" )
            .Bind( Label.TextProperty, nameof( CollectionHeader ), BindingMode.OneTime, converter: _pluralizeConverter, source: this );
        }

        /// <summary>
        /// Gets the reminders collection.
        /// </summary>
        /// <returns></returns>
        private View GetRemindersCollection()
        {
            // RetainElement keeps each cell's view, and every cell the template creates gets its
            // own ReminderListItemView wired to this block's callbacks. Grouping is enabled in
            // both modes, because ItemsSource is always a collection of groups.
            var remindersCollection = new ListView( ListViewCachingStrategy.RetainElement )
            {
                ItemTemplate = new DataTemplate( () => GetReminderItemView( GroupByType ) ),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            }
            .AddCssClass( "reminders-list-view block-panel bg-interface-softer" );

            // Without header text no header view is attached, although _headerContent is still
            // created.
            if ( CollectionHeader.IsNotNullOrWhiteSpace() )
            {
                remindersCollection.Header = _headerContent;
            }

            remindersCollection.SetBinding( ListView.ItemsSourceProperty,
                new Binding
                {
                    Path = "ReminderGroups",
                    Source = _viewModel
                } );

            // Grouped mode shows each section's type name through GetGroupHeaderView.
            if ( GroupByType )
            {
                remindersCollection.GroupHeaderTemplate = new DataTemplate( GetGroupHeaderView );
            }
            else
            {
                // Uses an empty, nearly zero height header cell when the
                // reminders are not grouped by type.
                remindersCollection.GroupHeaderTemplate = new DataTemplate( () =>
                new ViewCell
                {
                    Height = 0.1f,
                    View = new ContentView()
                } );
            }

            // Drives paged loading; the handler returns at once in grouped mode.
            remindersCollection.ItemAppearing += RemindersCollection_ItemAppearing;

            return remindersCollection;
        }

        /// <summary>
        /// The Name binding resolves against the group header's binding context, which the grouped
        /// ListView sets to the ReminderTypeGroup.
        /// </summary>
        private ViewCell GetGroupHeaderView()
        {
            var label = new Label
            {
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            }
            .AddCssClass( "h3 title2 bold text-interface-stronger reminders-collection-group-header py-8" )
            .Bind( Label.TextProperty, nameof( ReminderTypeGroup.Name ), converter: _pluralizeConverter );

            var cell = new GroupHeaderCell( label );

            return cell;
        }

        /// <summary>
        /// Deletes on the server first, and removes the row locally only on success. The local
        /// removal uses ReminderTypeName as the group key, which matches how grouped mode names its
        /// sections. On failure a short toast is shown and the row stays.
        /// </summary>
        private async Task DeleteReminderAsync( ReminderInfoBagBindable bag )
        {
            var bodyParameters = new Dictionary<string, object>
            {
                ["ReminderGuid"] = bag.Guid
            };

            var response = await InvokeBlockActionAsync( "DeleteReminder", bodyParameters );

            if ( !response.IsSuccess )
            {
                ToastHelper.ShowToastAsync( "There was an error deleting the reminder.", ToastHelper.ToastDuration.Short );
                return;
            }

            await RemoveReminder( bag.ReminderTypeName, bag.Guid );
        }

        private ViewCell GetReminderItemView( bool groupedByType )
        {
            var allowSwipe = AppState.Current.RockServerVersion >= new Version( 1, 16, 1, 11 );

            var reminderItemView = new ReminderListItemView( this.GetXamPage() )
            {
                GroupByType = groupedByType,
                EditPageGuid = ViewModel.ConfigurationValues.EditPageGuid,
                ReminderCompletionChanged = ReminderCompletionChanged,
                ReminderSelectedCommand = new AsyncCommand( ReminderSelected ),
                AllowSwipe = allowSwipe,
                DeleteCommand = new AsyncCommand( async ( parameter ) =>
                {
                    // The swipe item passes the row's ReminderInfoBagBindable as its parameter;
                    // any other parameter is ignored.
                    if ( parameter is ReminderInfoBagBindable reminderInfo )
                    {
                        await DeleteReminderAsync( reminderInfo );
                    }
                } )
            };
            // Binds the view's EntityGuid to the row model's property of the same name.
            reminderItemView.SetBinding( ReminderListItemView.EntityGuidProperty, "EntityGuid" );

            var reminderItem = new ViewCell
            {
                View = reminderItemView
            };

            return reminderItem;
        }

        /// <summary>
        /// Handles reminder selection events that query for navigation pages.
        /// </summary>
        /// <param name="parameter"></param>
        private async Task ReminderSelected( object parameter )
        {
            // Does nothing unless an edit page is configured. Otherwise it pushes that page with
            // the reminder's Guid as the ReminderGuid parameter.
            if ( ViewModel.ConfigurationValues.EditPageGuid.HasValue && parameter is ReminderInfoBagBindable reminderInfo )
            {
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.EditPageGuid.Value, NavigateMode.Push, new Dictionary<string, string>
                {
                    { "ReminderGuid", reminderInfo.Guid.ToString() }
                }, false );
            }
        }

        /// <summary>
        /// Runs after the row has already flipped IsComplete locally. It cancels any pending
        /// removal for this reminder, saves the new state on the server, and then schedules removal
        /// if the current filter no longer matches. A failed save shows a toast and schedules
        /// nothing.
        /// </summary>
        private async Task ReminderCompletionChanged( object parameter )
        {
            var bag = parameter as ReminderInfoBagBindable;

            if ( bag == null )
            {
                return;
            }

            // Toggling twice within the display delay therefore keeps the row: the first toggle's
            // pending removal is signalled before the second toggle is evaluated.
            CancelReminderRemoval( bag.Guid );

            var Parameters = new Dictionary<string, object>
            {
                ["ReminderGuid"] = bag.Guid,
                ["Complete"] = bag.IsComplete
            };

            // Sends the row's current IsComplete value, which the icon tap has already toggled.
            var response = await InvokeBlockActionAsync( "SetReminderCompletion", Parameters );

            if ( !response.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "An error occurred while completing your reminder.", ToastHelper.ToastDuration.Short );
                return;
            }

            // For example, with the Incomplete filter, marking a reminder complete schedules its
            // removal. Marking it incomplete again before the delay ends signals that removal
            // through CancelReminderRemoval.
            if ( ShouldRemoveReminder( bag ) )
            {
                // Run this task without awaiting so that the completion toggle appears immediately.
                _ = MainThread.InvokeOnMainThreadAsync( () => DelayAndRemoveReminder( bag.ReminderTypeName, bag.Guid ) );
            }
        }

        /// <summary>
        /// Ignores Guids with no entry and sources that are already cancelled. It only signals the
        /// token, and DelayAndRemoveReminder reacts to that signal.
        /// </summary>
        private void CancelReminderRemoval( Guid bagGuid )
        {
            if ( _viewModel.RemindersToBeRemoved.ContainsKey( bagGuid ) )
            {
                var tokenSource = _viewModel.RemindersToBeRemoved[bagGuid];
                if ( !tokenSource.IsCancellationRequested )
                {
                    tokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// True when the row's new state falls outside the completion filter. Complete rows leave
        /// Incomplete and Past lists, and incomplete rows leave the Complete list. With All, or any
        /// other filter value, rows are kept.
        /// </summary>
        private bool ShouldRemoveReminder( ReminderInfoBagBindable bag )
        {
            if ( ( ViewModel.Filter.CompletionFilter == FilterBag.CompletionFilterValue.Incomplete ||
                ViewModel.Filter.CompletionFilter == FilterBag.CompletionFilterValue.Past ) && bag.IsComplete )
            {
                return true;
            }

            if ( ViewModel.Filter.CompletionFilter == FilterBag.CompletionFilterValue.Complete && !bag.IsComplete )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers a fresh token source under the reminder Guid, waits CompletionDisplayDelay
        /// milliseconds, and removes the row unless the toggle was undone in the meantime. A cancel
        /// during the wait makes Task.Delay throw, which ends this unawaited task at that point. A
        /// delay of zero or less skips the wait.
        /// </summary>
        private async Task DelayAndRemoveReminder( string groupKey, Guid guid )
        {
            var tokenSource = new CancellationTokenSource();
            _viewModel.RemindersToBeRemoved.AddOrReplace( guid, tokenSource );

            // Keep the reminder visible for the display delay before removing it.
            if ( CompletionDisplayDelay > 0 )
            {
                await Task.Delay( CompletionDisplayDelay, tokenSource.Token );
            }

            // Checked after the wait. A missing entry or a cancelled token means the removal was
            // called off, and a cancelled entry is then dropped from the dictionary.
            if ( _viewModel.RemindersToBeRemoved.ContainsKey( guid ) )
            {
                var token = _viewModel.RemindersToBeRemoved[guid].Token;
                if ( token.IsCancellationRequested )
                {
                    _viewModel.RemindersToBeRemoved.TryRemove( guid, out _ );
                    return;
                }
            }
            else
            {
                return;
            }

            await RemoveReminder( groupKey, guid );
        }

        /// <summary>
        /// Removes one row under the semaphore. It looks the row up by group name in grouped mode,
        /// or in the single default group otherwise. A missing group or row returns early, and the
        /// finally block still releases the semaphore and recomputes the row flags.
        /// </summary>
        private async Task RemoveReminder( string groupKey, Guid guid )
        {
            // Waits for any earlier removal, including its 200 ms pause, to finish first.
            await _semaphoreSlim.WaitAsync();

            try
            {
                ReminderTypeGroup reminderGroup;

                if ( GroupByType )
                {
                    reminderGroup = _viewModel.ReminderGroups.FirstOrDefault( rg => rg.Name == groupKey );
                }
                else
                {
                    reminderGroup = _viewModel.ReminderGroups.FirstOrDefault();
                }

                var reminder = reminderGroup?.FirstOrDefault( r => r.Guid == guid );

                // Null propagation required here because we cannot rule out that the reminder instance has already been removed from the collection.
                if ( reminder == null )
                {
                    return;
                }

                // In grouped mode, removing a section's last row removes the whole section, so no
                // empty header remains. The ungrouped default group is kept even when it is empty.
                if ( GroupByType && reminderGroup.Count == 1 )
                {
                    _viewModel.ReminderGroups.Remove( reminderGroup );
                }
                else
                {
                    reminderGroup.Remove( reminder );
                }

                // Wait briefly before allowing the next removal.
                await Task.Delay( 200 );
            }
            finally
            {
                _semaphoreSlim.Release();
                ResetFirstAndLastItem();
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Builds the FilterBag sent with every GetReminders request. The completion and due
        /// filters default to All when missing or not convertible to their enums. Start date, end
        /// date and reminder type stay null when absent.
        /// </summary>
        private void InitializeFilter()
        {
            var completionFilter = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.CompletionFilter ).ConvertToEnumOrNull<FilterBag.CompletionFilterValue>() ?? FilterBag.CompletionFilterValue.All;
            var dueFilter = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.DueFilter ).ConvertToEnumOrNull<FilterBag.DueFilterValue>() ?? FilterBag.DueFilterValue.All;
            var startDateFilter = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.StartDateFilter ).AsDateTimeOffsetOrNull();
            var endDateFilter = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.EndDateFilter ).AsDateTimeOffsetOrNull();
            var reminderTypeFilter = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.ReminderTypeFilter ).AsGuidOrNull();

            // Assigned before any load. ShouldRemoveReminder also reads CompletionFilter from this
            // object.
            ViewModel.Filter = new FilterBag
            {
                CompletionFilter = completionFilter,
                DueFilter = dueFilter,
                StartDate = startDateFilter,
                EndDate = endDateFilter,
                ReminderType = reminderTypeFilter
            };
        }

        /// <summary>
        /// Builds a horizontal row with a plus icon and a label. A tap opens the edit page with
        /// EntityTypeGuid set to PersonAliasEntityTypeGuid. Without an edit page the button is
        /// still drawn but has no tap handler.
        /// </summary>
        private View GetAddReminderButtonView()
        {
            var container = new StackLayout { Orientation = StackOrientation.Horizontal }
            .AddCssClass( "spacing-8 add-reminder-layout" );

            if ( ViewModel.ConfigurationValues.EditPageGuid.HasValue )
            {
                container.GestureRecognizers.Add( new TapGestureRecognizer()
                {
                    Command = new AsyncCommand( async () =>
                    {
                        await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.EditPageGuid.Value, NavigateMode.Push, new Dictionary<string, string>
                        {
                            {  "EntityTypeGuid", PersonAliasEntityTypeGuid.ToStringSafe() }
                        }, false );
                    } )
                } );
            }

            // A CornerRadius of 50 on the small h-24 w-24 frame rounds it into a circle.
            var circle = new StyledBorderView()
            {
                Content = new Icon()
                {
                    IconClass = "fa fa-plus",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                }.AddCssClass( "text-primary-soft subheadline" ),
                CornerRadius = 50,
            }.AddCssClass( "add-reminder-icon-frame h-24 w-24 bg-primary-strong add-reminder-icon-frame" );

            var label = new Label()
            {
                Text = "Add Reminder",
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "add-reminder-label text-primary subheadline bold text-primary-strong" );

            container.Add( circle );
            container.Add( label );

            return container;
        }

        /// <summary>
        /// Creates the block-level converters. _pluralizeConverter calls PluralizeIf with a false
        /// condition for the exact strings Future, Due, Completed and All, and with true for every
        /// other string.
        /// </summary>
        private void InitializeConverters()
        {
            _inverseBooleanConverter = new InverseBooleanConverter();

            _pluralizeConverter = new CustomValueConverter<string, string>( s =>
            {
                return s.PluralizeIf( s != "Future" && s != "Due" && s != "Completed" && s != "All" );
            } );
        }

        /// <summary>
        /// When items appear event for the reminders collection ensures that we are loading
        /// more data when we are almost at the bottom of the already loaded data.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The <see cref="ItemVisibilityEventArgs"/> instance containing the event data.</param>
        private void RemindersCollection_ItemAppearing( object sender, ItemVisibilityEventArgs e )
        {
            if ( GroupByType )
            {
                // When grouped by type, we do not support paging because we cannot
                // know if we are grouping correctly until all data has been delivered.
                return;
            }

            // Load more once the item a quarter page before the end of the loaded data appears.
            var lastAppearingItemIndex = _index - Math.Floor( PageLoadSize / 4f );

            // Look-ahead trigger. For example, with PageLoadSize 20 and 40 rows loaded, only the
            // row at index 35 (40 minus floor of 20/4 = 5) starts a load. Any other index is
            // ignored, including rows after it.
            if ( e.ItemIndex != lastAppearingItemIndex )
            {
                return;
            }

            if ( !ViewModel.HasMore )
            {
                return;
            }

            // The returned task is not awaited, so UpdateReminderData runs in the background while
            // the list keeps scrolling.
            if ( _loadMoreRemindersCommand.CanExecute( null ) )
            {
                _loadMoreRemindersCommand.ExecuteAsync( null );
            }
        }

        /// <summary>
        /// IAttachedListener callback. It reloads the header CSS if the header already exists;
        /// otherwise OnLoadAsync does so after ConfigureContent.
        /// </summary>
        public void OnAttachedToWindow()
        {
            _isAttached = true;

            if ( _headerContent != null )
            {
                _headerContent.ReloadCssStyles();
            }
        }

        public void OnDetachedFromWindow()
        {
        }

        #endregion

        #region Classes

        /// <summary>
        /// Row view for one reminder. Its content is built in OnParentSet rather than in the
        /// constructor. That way the values the block sets in its object initializer, such as
        /// GroupByType, EditPageGuid, AllowSwipe and the callbacks, are in place before the layout
        /// reads them.
        /// </summary>
        public class ReminderListItemView : ContentView
        {
            public static BindableProperty DeleteCommandProperty = BindableProperty.Create( nameof( DeleteCommand ), typeof( ICommand ), typeof( ReminderListItemView ), null, BindingMode.OneWay );

            public static BindableProperty ReminderSelectedCommandProperty = BindableProperty.Create( nameof( ReminderSelectedCommand ), typeof( ICommand ), typeof( ReminderListItemView ), null, BindingMode.OneWay );

            /// <summary>
            /// Target of the EntityGuid binding set up in GetReminderItemView.
            /// </summary>
            public static BindableProperty EntityGuidProperty = BindableProperty.Create( nameof( EntityGuid ), typeof( Guid ), typeof( ReminderListItemView ), null, BindingMode.OneWay );

            /// <summary>
            /// Named grid rows used with the markup Row and RowSpan helpers in ConfigureContent;
            /// enum order sets the row index.
            /// </summary>
            private enum RowDefinitions
            {
                Title,
                Subtitle,
                Content,
            }

            /// <summary>
            /// Named grid columns; enum order sets the column index, from the completion icon on
            /// the left to the chevron on the right.
            /// </summary>
            private enum ColumnDefinitions
            {
                Icon,
                Content,
                Date,
                Avatar,
                Chevron,
            }

            /// <summary>
            /// Page passed to NavigateToPageCommand when a person-alias title is tapped.
            /// </summary>
            private readonly Page _originatingPage;

            /// <summary>
            /// Set by the block. GetCompleteIcon invokes it after flipping IsComplete, so it must
            /// be assigned before any row is tapped.
            /// </summary>
            internal Func<ReminderInfoBagBindable, Task> ReminderCompletionChanged { get; set; }

            public bool GroupByType { get; set; } = false;

            public Guid? EditPageGuid { get; set; }

            public ICommand DeleteCommand
            {
                get => ( ICommand ) GetValue( DeleteCommandProperty );
                set => SetValue( DeleteCommandProperty, value );
            }

            public ICommand ReminderSelectedCommand
            {
                get => ( ICommand ) GetValue( ReminderSelectedCommandProperty );
                set => SetValue( ReminderSelectedCommandProperty, value );
            }

            public Guid EntityGuid
            {
                get => ( Guid ) GetValue( EntityGuidProperty );
                set => SetValue( EntityGuidProperty, value );
            }

            public bool AllowSwipe { get; set; } = true;

            public ReminderListItemView( Page originatingPage )
            {
                _originatingPage = originatingPage;
            }

            protected override void OnParentSet()
            {
                base.OnParentSet();

                // Content is rebuilt each time the view gets a non-null parent.
                if ( Parent is not null )
                {
                    ConfigureContent();
                }
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // Parent != null means ConfigureContent has run, so Content is the
                // StyledBorderView that UpdateStylingBasedOnIndex casts to. Subscribing lets later
                // ResetFirstAndLastItem calls restyle this row.
                if ( BindingContext is ReminderInfoBagBindable reminder && Parent != null )
                {
                    reminder.PropertyChanged += BindingContextPropertyChanged;

                    UpdateStylingBasedOnIndex( reminder.IsFirstInGroup, reminder.IsLastInGroup );
                }
            }

            /// <summary>
            /// Completed reminders show a check-circle and open ones a circle; the family converter
            /// below makes the first solid and the second regular.
            /// </summary>
            private static readonly IValueConverter _iconClassConverter = new CustomValueConverter<bool, string>(value => value ? "check-circle" : "circle");

            private static readonly IValueConverter _iconFontFamilyConverter = new CustomValueConverter<bool, IconFamily>( value => value ? IconFamily.FontAwesomeSolid : IconFamily.FontAwesomeRegular );

            private static readonly IValueConverter _inverseBooleanConverter = new InverseBooleanConverter();

            /// <summary>
            /// Used in grouped mode. The date part is compared with DateTime.Today to give
            /// tomorrow, today or yesterday; any other day is formatted as MM/dd/yyyy, and a null
            /// date shows an empty string.
            /// </summary>
            private static readonly IValueConverter _humanizeDateTimeOffsetConverter = new CustomValueConverter<DateTimeOffset?, string>( rd =>
            {
                if ( !rd.HasValue )
                {
                    return string.Empty;
                }

                var reminderDate = rd.Value.DateTime.Date;
                var today = DateTime.Today;
                var tomorrow = today.AddDays( 1 );
                var yesterday = today.AddDays( -1 );

                if ( reminderDate == tomorrow )
                {
                    return "tomorrow";
                }
                else if ( reminderDate == today )
                {
                    return "today";
                }
                else if ( reminderDate == yesterday )
                {
                    return "yesterday";
                }
                else
                {
                    return reminderDate.ToString( "MM/dd/yyyy" );
                }
            } );

            /// <summary>
            /// Reacts only to the two position flags; other property changes reach the UI through
            /// bindings.
            /// </summary>
            private void BindingContextPropertyChanged( object sender, PropertyChangedEventArgs e )
            {
                if ( e.PropertyName == nameof( ReminderInfoBagBindable.IsFirstInGroup ) || e.PropertyName == nameof( ReminderInfoBagBindable.IsLastInGroup ) )
                {
                    var isFirst = ( BindingContext as ReminderInfoBagBindable ).IsFirstInGroup;
                    var isLast = ( BindingContext as ReminderInfoBagBindable ).IsLastInGroup;

                    UpdateStylingBasedOnIndex( isFirst, isLast );
                }
            }

            /// <summary>
            /// Rounds all four corners of a lone row, only the top of the first row and only the
            /// bottom of the last. The Margin call sets a vertical margin of -1, so neighbouring
            /// rows overlap by one unit.
            /// </summary>
            private void UpdateStylingBasedOnIndex( bool isFirst, bool isLast )
            {
                var content = Content as StyledBorderView;

                if ( isFirst && isLast )
                {
                    content.CornerRadius = new CornerRadius( 8 );
                }
                else if ( isFirst )
                {
                    content.CornerRadius = new CornerRadius( topLeft: 8, topRight: 8, bottomLeft: 0, bottomRight: 0 );
                }
                else if ( isLast )
                {
                    content.CornerRadius = new CornerRadius( topLeft: 0, topRight: 0, bottomLeft: 8, bottomRight: 8 );
                }

                content.Margin( 0, -1 );
            }

            private void ConfigureContent()
            {
                // Five columns (completion icon, content, date, avatar, chevron) and three
                // auto-height rows (title, type name, note).
                var mainLayout = new Grid
                {
                    RowDefinitions = GridRowsColumns.Rows.Define<RowDefinitions>(
                        ( RowDefinitions.Title, GridLength.Auto ),
                        ( RowDefinitions.Subtitle, GridLength.Auto ),
                        ( RowDefinitions.Content, GridLength.Auto ) ),
                    ColumnDefinitions = GridRowsColumns.Columns.Define<ColumnDefinitions>(
                        ( ColumnDefinitions.Icon, GridLength.Auto ),
                        ( ColumnDefinitions.Content, GridLength.Star ),
                        ( ColumnDefinitions.Date, GridLength.Auto ),
                        ( ColumnDefinitions.Avatar, GridLength.Auto ),
                        ( ColumnDefinitions.Chevron, GridLength.Auto ) )
                }
                 .AddCssClass( "reminder-item-content gap-column-8 p-16" );

                // Legacy style mode sets ColumnSpacing directly, in addition to the gap-column-8
                // class.
                if ( ApplicationDetails.UseLegacyStyleMode() )
                {
                    mainLayout.ColumnSpacing = 8;
                }

                // Left side icon
                View icons = GetCompleteIcon().RowSpan( 3 ).Column( ColumnDefinitions.Icon );

                // Reminder name (Row 0, Column 1)
                View reminderTitle = GetTitle().Row( RowDefinitions.Title ).Column( ColumnDefinitions.Content );

                // Reminder type name (Row 1, Column 1, Column span 2)
                View reminderType = GetReminderType().Row( RowDefinitions.Subtitle ).Column( ColumnDefinitions.Content ).ColumnSpan( 2 );

                // Notes (Row 2, Column 1, Column span 3)
                View reminderNote = GetNote().Row( RowDefinitions.Content ).Column( ColumnDefinitions.Content ).ColumnSpan( 3 );

                // Reminder date (Row 0, Column 2, Row span 2)
                View reminderDate = GetReminderDate().Row( RowDefinitions.Title ).Column( ColumnDefinitions.Date ).RowSpan( 2 );

                // Avatar (Row 0, Column 3, Row span 2)
                View avatar = GetAvatar().Row( RowDefinitions.Title ).Column( ColumnDefinitions.Avatar ).RowSpan( 2 );

                // Chevron (Row 0, Column 4, Row span 3)
                View chevron = GetChevronRight().Row( RowDefinitions.Title ).Column( ColumnDefinitions.Chevron ).RowSpan( 3 );

                // Add all items
                mainLayout.Add( icons );
                mainLayout.Add( reminderTitle );
                mainLayout.Add( reminderType );
                mainLayout.Add( reminderNote );
                mainLayout.Add( avatar );
                mainLayout.Add( reminderDate );
                mainLayout.Add( chevron );

                // Container with line
                var container = new VerticalStackLayout
                {
                    mainLayout,
                    GetDivider()
                };

                // Wrap in swipe if allowed.
                View content;
                // Swipe is off when the server version check in GetReminderItemView fails, and
                // then the row has no delete action.
                if ( AllowSwipe )
                {
                    content = WrapInSwipeView( container );
                }
                else
                {
                    content = container;
                }

                // Wrap with frame
                var frame = new StyledBorderView()
                {
                    Content = content,
                    Padding = 0,
                    BorderWidth = 0
                }.AddCssClass( "reminder-item-frame bg-interface-softest" );

                // Edit Page Support
                if ( EditPageGuid.HasValue )
                {
                    // A row tap sends the row model to ReminderSelectedCommand. This recognizer is
                    // added only when an edit page is set.
                    var recognizer = new TapGestureRecognizer();
                    recognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( nameof( ReminderSelectedCommand ), source: this ) );
                    recognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "." ) );

                    mainLayout.GestureRecognizers.Add( recognizer );
                }

                Content = frame;
            }

            /// <summary>
            /// Adds one right-side delete item. Its command binds to this view's DeleteCommand and
            /// its parameter to the row model.
            /// </summary>
            private SwipeView WrapInSwipeView( View view )
            {
                var deleteItem = Swipe.NewDeleteItem();
                deleteItem.SetBinding( SwipeItemView.CommandProperty, new Binding( nameof( DeleteCommand ), source: this ) );
                deleteItem.SetBinding( SwipeItemView.CommandParameterProperty, new Binding( "." ) );

                return new SwipeView
                {
                    Content = view,
                    RightItems = new SwipeItems
                    {
                        deleteItem
                    },
                }.AddCssClass( "bg-interface-softest" );
            }

            /// <summary>
            /// Tapping anywhere in the filling ContentView, not only on the glyph, flips IsComplete
            /// on the row model and hands the model to ReminderCompletionChanged. The glyph, font
            /// family and colour class follow IsComplete through bindings.
            /// </summary>
            private View GetCompleteIcon()
            {
                var completeIcon = new Icon()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 30
                }.AddCssClass( "select-icon" );

                completeIcon.Behaviors.Add(
                    new AddCssClassWhenTrue
                    {
                        ClassName = "text-primary-strong",
                        FalseClassName = "text-interface-strong"
                    }.Bind( AddCssClassWhenTrue.ValueProperty, static ( ReminderInfoBagBindable vm ) => vm.IsComplete ) );

                completeIcon.SetBinding( Icon.IconClassProperty, new Binding
                {
                    Path = nameof( ReminderInfoBagBindable.IsComplete ),
                    Converter = _iconClassConverter
                } );

                completeIcon.SetBinding( Icon.IconFamilyProperty, new Binding
                {
                    Path = nameof( ReminderInfoBagBindable.IsComplete ),
                    Converter = _iconFontFamilyConverter
                } );

                completeIcon.SetBinding( Icon.CommandParameterProperty, new Binding
                {
                    Path = "."
                } );

                var contentView = new ContentView().FillBoth();
                contentView.Content = completeIcon;

                var recognizer = new TapGestureRecognizer
                {
                    Command = new AsyncCommand<ReminderInfoBagBindable>( async bag =>
                    {
                        // Flipped before the server call, so the icon changes immediately.
                        bag.IsComplete = !bag.IsComplete;
                        await ReminderCompletionChanged.Invoke( bag );
                    } )
                };
                recognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "." ) );
                contentView.GestureRecognizers.Add( recognizer );

                return contentView;
            }

            /// <summary>
            /// Shows Name through a one-time binding. ConfigureDetailPageGesture can also turn the
            /// title into a profile link for person-alias reminders.
            /// </summary>
            private View GetTitle()
            {
                var title = new Label
                {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.Start
                }.AddCssClass( "title entity-name callout bold text-interface-stronger" )
                .Bind( Label.TextProperty, nameof( ReminderInfoBagBindable.Name ), BindingMode.OneTime );

                ConfigureDetailPageGesture( title );

                return title;
            }

            /// <summary>
            /// The date text is bound once, but the past-due colour still updates when IsComplete
            /// changes.
            /// </summary>
            private View GetReminderDate()
            {
                var reminderDate = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                }.AddCssClass( "reminder-date text-sm text-interface-medium" );

                if ( GroupByType )
                {
                    // Show a humanized date when grouping by type.
                    reminderDate.Bind( Label.TextProperty, nameof( ReminderInfoBagBindable.ReminderDate ), BindingMode.OneTime, converter: _humanizeDateTimeOffsetConverter );
                }
                else
                {
                    // Show the short date otherwise.
                    reminderDate.Bind( Label.TextProperty, nameof( ReminderInfoBagBindable.ReminderDate ), BindingMode.OneTime, stringFormat: "{0:M/d/yyyy}" );
                }

                // Only apply the CSS class if the reminder is past due and the reminder is not complete
                var reminderPastDueAndNotCompleteConverter = new AddCssClassWhenTrue
                {
                    ClassName = "text-danger text-danger-strong reminder-past-due"
                };
                // Both inputs must be true. For example, a reminder due yesterday and still
                // incomplete gets danger styling; marking it complete removes that styling through
                // the inverted IsComplete binding.
                var reminderPastDueAndNotComplete = new MultiBinding
                {
                    Bindings = new List<BindingBase>
                    {
                        new Binding(nameof(ReminderInfoBagBindable.IsReminderPastDue), BindingMode.OneWay),
                        new Binding(nameof(ReminderInfoBagBindable.IsComplete), BindingMode.OneWay, converter: new InverseBooleanConverter())
                    },
                    Converter = new AllTrueMultiConverter()
                };
                reminderPastDueAndNotCompleteConverter.SetBinding( AddCssClassWhenTrue.ValueProperty, reminderPastDueAndNotComplete );
                reminderDate.Behaviors.Add( reminderPastDueAndNotCompleteConverter );

                return reminderDate;
            }

            private View GetReminderType()
            {
                var reminderType = new Label
                {

                }.AddCssClass( "text-sm reminder-type-detail footnote text-interface-medium" )
                .Bind( Label.TextProperty, nameof( ReminderInfoBagBindable.ReminderTypeName ), BindingMode.OneTime );

                return reminderType;
            }

            private View GetAvatar()
            {
                var avatar = new IxroVo.Cms.Avatar
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Rounded = true,
                    ShowStroke = false
                }.AddCssClass( "reminder-avatar h-24 w-24" );

                // Legacy style mode sets the height directly as well as through the h-24 class.
                if ( ApplicationDetails.UseLegacyStyleMode() )
                {
                    avatar.HeightRequest = 24;
                }

                // The photo URL is bound once, so a later PhotoUrl change does not update the
                // avatar.
                avatar.SetBinding( IxroVo.Cms.Avatar.SourceProperty, new Binding( nameof( ReminderInfoBagBindable.PhotoUrl ), BindingMode.OneTime ) );

                return avatar;
            }

            private View GetChevronRight()
            {
                var chevron = new Icon
                {
                    IconClass = "fa fa-chevron-right",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End
                }.AddCssClass( "reminder-icon" );

                return chevron;
            }

            private View GetNote()
            {
                var note = new Label
                {
                    MaxLines = 8,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.Fill,
                }
                .AddCssClass( "reminder-note mt-4 text-interface-strong" )
                .Bind( Label.TextProperty, nameof( ReminderInfoBagBindable.Note ), BindingMode.OneTime );

                // On Android only, the note hides itself when its own text is null or whitespace,
                // by binding IsVisible to the label's Text.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    note.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Label.Text), source: note, converter: new StringIsNotNullOrWhiteSpaceConverter()));
                }

                return note;
            }

            private View GetDivider()
            {
                var divider = new Divider { HeightRequest = 1 }
                    .AddCssClass( "reminder-item-divider mx-16" );

                // Shown for every row except the last in its group, through the inverted
                // IsLastInGroup binding.
                var layout = new ContentView
                {
                    Content = divider,
                    Margin = new Thickness( left: 0, top: 0, right: 0, bottom: 1 ),
                }
                .Bind( VisualElement.IsVisibleProperty, nameof( ReminderInfoBagBindable.IsLastInGroup ), BindingMode.OneWay, converter: _inverseBooleanConverter );

                return layout;
            }

            /// <summary>
            /// Does anything only when the local settings name a profile details page. Link styling
            /// and the tap gesture are both attached through behaviors bound to
            /// IsPersonAliasEntityType, so they apply only to person-alias reminders.
            /// </summary>
            private void ConfigureDetailPageGesture( View view )
            {
                var profilePageGuid = LocalSettingService.GetCurrentSettings().ProfileDetailsPageGuid;
                if ( profilePageGuid.HasValue )
                {
                    var behavior = new AddCssClassWhenTrue
                    {
                        ClassName = "btn btn-link entity-link p-0"
                    }.Bind( AddCssClassWhenTrue.ValueProperty, nameof( ReminderInfoBagBindable.IsPersonAliasEntityType ) );
                    view.Behaviors.Add( behavior );

                    var recognizer = new TapGestureRecognizer
                    {
                        Command = new AsyncCommand(
                            async ( param ) =>
                            {
                                if ( param is ReminderInfoBagBindable bag )
                                {
                                    // Checked again at tap time, so a reminder of any other entity
                                    // type never navigates.
                                    if ( bag.EntityTypeGuid != PersonAliasEntityTypeGuid )
                                    {
                                        return;
                                    }

                                    var pageParameters = new PushPageParameters
                                    {
                                        PageGuid = profilePageGuid.Value
                                    };

                                    // Each entity detail parameter becomes a page parameter with
                                    // the same name and value.
                                    if ( bag.EntityDetailParameters != null )
                                    {
                                        foreach ( var parameter in bag.EntityDetailParameters )
                                        {
                                            pageParameters.Parameters.Add( new Parameter { Name = parameter.Key, Value = parameter.Value } );
                                        }
                                    }

                                    await new NavigateToPageCommand( _originatingPage, NavigateMode.Push ).ExecuteAsync( pageParameters );
                                }
                            } )
                    };
                    recognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "." ) );
                    view.Behaviors.Add( new AddGestureWhenTrueBehavior
                    {
                        GestureRecognizer = recognizer,
                    }.Bind( AddGestureWhenTrueBehavior.ValueProperty, nameof( ReminderInfoBagBindable.IsPersonAliasEntityType ) ) );
                }
            }
        }

        /// <summary>
        /// Group header cell that sizes itself to the measured height of its content.
        /// </summary>
        public class GroupHeaderCell : ViewCell
        {
            public GroupHeaderCell( View view )
            {
                StackLayout cellLayout = new StackLayout().AddCssClass( "group-header-cell-layout" );
                cellLayout.Children.Add( view );

                // ForceUpdateSize asks the ListView to re-measure this cell after each height
                // change, since HasUnevenRows lets cells differ in height.
                cellLayout.SizeChanged += ( sender, e ) =>
                {
                    // get the measured height of the view and set height of the cell
                    Height = cellLayout.Height;
                    ForceUpdateSize();
                };

                // On iOS the default cell background is made transparent.
                Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Cell.SetDefaultBackgroundColor( On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), Colors.Transparent );

                StackLayout containerLayout = new StackLayout();
                containerLayout.Children.Add( cellLayout );

                View = containerLayout;
            }
        }
    }

    #endregion
}
