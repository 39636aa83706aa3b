using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;

using RestSharp;

using Rock.Common.Mobile.Blocks.Events;
using Rock.Common.Mobile.Blocks.Events.CalendarView;
using IxroVo.Blocks;
using IxroVo.Cms;
using Parameter = IxroVo.Cms.Parameter;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.Filters;
using IxroVo.Models;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using IxroVo.ViewModels;
using IconButton = IxroVo.UI.Views.IconButton;

using Color = Microsoft.Maui.Graphics.Color;
using Platform = Microsoft.Maui.Controls.Platform;

namespace IxroVo.Blocks.Events
{
    /// <summary>
    /// Displays events in a calendar view.
    /// </summary>
    /// <seealso cref="IxroVo.Blocks.BlockBase{Configuration, BlockViewModel}" />
    [BlockTypeGuid( "14B447B3-6117-4142-92E7-E3F289106140" )]
    public class CalendarView : BlockBase<Configuration, BlockViewModel<Configuration>>
    {
        #region XAML Views

        /// <summary>
        /// Gets or sets the calendar.
        /// </summary>
        /// <value>The calendar.</value>
        protected MonthCalendar Calendar { get; set; }

        /// <summary>
        /// Gets or sets the event list label.
        /// </summary>
        /// <value>The event list label.</value>
        protected Microsoft.Maui.Controls.Label EventListLabel { get; set; }

        /// <summary>
        /// Gets or sets the calendar title label.
        /// </summary>
        /// <value>The calendar title label.</value>
        protected Microsoft.Maui.Controls.Label CalendarTitleLabel { get; set; }

        /// <summary>
        /// Gets or sets the calendar event list.
        /// </summary>
        /// <value>The calendar event list.</value>
        protected CalendarEventListView CalendarEventList { get; set; }

        /// <summary>
        /// Gets or sets the activity view.
        /// </summary>
        /// <value>The activity view.</value>
        protected Microsoft.Maui.Controls.ActivityIndicator ActivityView { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the event decoder.
        /// </summary>
        /// <value>The event decoder.</value>
        protected JsonDecoder EventDecoder { get; set; }

        /// <summary>
        /// All events that have been user loaded.
        /// </summary>
        protected List<CalendarEvent> AllEvents { get; } = new List<CalendarEvent>();

        /// <summary>
        /// The dates that have been loaded
        /// </summary>
        protected ConcurrentDictionary<DateTime, bool> LoadedDates { get; } = new ConcurrentDictionary<DateTime, bool>();

        /// <summary>
        /// The filter that should be applied to all calendar events.
        /// </summary>
        protected IFilter Filter { get; set; } = new TrueFilter();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarView" /> class.
        /// </summary>
        public CalendarView()
        {
            // Configure the JSON decoder to convert objects based on the defined audiences.
            EventDecoder = new JsonDecoder
            {
                ObjectProvider = ( a, b ) =>
                {
                    // When b is empty the decoder turns the object into a CalendarEvent bound to
                    // the configured audiences; any other object stays a plain DictionaryModel.
                    if ( b.Count == 0 )
                    {
                        return new CalendarEvent( ViewModel.ConfigurationValues.Audiences, a );
                    }
                    else
                    {
                        return new DictionaryModel( a );
                    }
                },
                ArrayProvider = ( a, b ) =>
                {
                    // When b is empty the array becomes a List<CalendarEvent>, which the cast
                    // after Decode depends on. Every other array stays a List<object>, the shape
                    // the Audiences getter expects.
                    if ( b.Count == 0 )
                    {
                        return new List<CalendarEvent>( a.Cast<CalendarEvent>() );
                    }
                    else
                    {
                        return new List<object>( a );
                    }
                },
                ValueProvider = ( a, b ) =>
                {
                    // JSON integers arrive as long. The Id getter casts the boxed value straight
                    // to int, and unboxing a long as int throws, so they are narrowed here first.
                    if ( a is long l )
                    {
                        return ( int ) l;
                    }

                    return a;
                }
            };
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            await MainThread.InvokeOnMainThreadAsync( ConfigureControls );

            // The end date is exclusive, so it is pushed one day past the last visible date. For
            // example, a last visible day of 30 June sends 1 July 00:00, which keeps events later
            // on 30 June. GetFilteredEvents uses the same bound.
            await UpdateEventsAsync( Calendar.FirstVisibleDate, Calendar.LastVisibleDate.AddDays( 1 ) );
        }

        /// <summary>
        /// Configures the controls.
        /// </summary>
        protected virtual void ConfigureControls()
        {
            /*
             * Main view container (VerticalStackLayout)
             */
            var mainLayout = new VerticalStackLayout()
                .AddCssClass( "spacing-8" );
            Content = mainLayout;

            #region Calendar Header

            // Create the calendar header to hold the campus label/picker and the filter button.
            var headerLayout = new Grid
            {
                ColumnSpacing = 0
            }.AddCssClass( "calendar-filter-panel" );

            //    Label/Picker            Filter
            // |----------------------|-------------|

            headerLayout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );
            // The columns are title label (0), activity indicator (1), a star spacer (2) and the
            // filter button (3).
            headerLayout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );
            headerLayout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            headerLayout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );
            mainLayout.Add( headerLayout );

            CalendarTitleLabel = new Microsoft.Maui.Controls.Label
            {
                Text = "All Campuses",
                VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center
            }.AddCssClass( "calendar-header body bold text-interface-stronger" );
            headerLayout.Add( CalendarTitleLabel, 0, 0 );

            /*
             * Activity Indicator
             */
            ActivityView = new Microsoft.Maui.Controls.ActivityIndicator
            {
                IsVisible = false,
                IsRunning = false,
                HeightRequest = 16
            };

            if ( AppState.Current.AppearanceSettings.ActivityIndicatorColor.IsNotNullOrWhiteSpace() )
            {
                ActivityView.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault();
            }

            headerLayout.Add( ActivityView, 1, 0 );

            /*
             * Filter Button
             */
            if ( ViewModel.ConfigurationValues.ShowFilter )
            {
                var filterCell = new StyledBorderView
                {
                    BackgroundColor = Colors.Transparent
                }.AddCssClass( "calendar-filter" );
                // The filter cell goes in column 3, after the star spacer, so it sits at the
                // trailing edge.
                headerLayout.Add( filterCell, 3 );

                var filterButton = IconButton.GetDefaultFilterMenuButton();
                filterCell.Content = filterButton;
                filterButton.Command = new AsyncCommand( ShowFiltersAsync );

            }

            #endregion

            // Configure the filter to be used if filters are enabled and campus is included
            // or if the campus filter is enabled in the block configuration values.
            var filters = new List<IFilter>
            {
                new TrueFilter()
            };

            if ( ViewModel.ConfigurationValues.IncludeCampusFilter )
            {
                var campusGuid = ( Guid? ) null;

                // The campus is chosen in this order: query string, then the current Campus
                // context, then the person's own campus. A query value that does not parse as a
                // Guid gives null, so no campus filter is added and the later sources are not
                // tried.
                if ( RockPageView.QueryStringParams.ContainsKey( "CampusGuid" ) )
                {
                    campusGuid = RockPageView.QueryStringParams["CampusGuid"].AsGuidOrNull();
                }
                else if ( AppState.Current.CurrentContexts.FirstOrDefault( a => a.Name == "Campus" ) != null )
                {
                    campusGuid = AppState.Current.CurrentContexts.FirstOrDefault( a => a.Name == "Campus" ).Guid;
                }
                else if ( AppState.Current.CurrentPerson?.CampusGuid != null )
                {
                    campusGuid = AppState.Current.CurrentPerson.CampusGuid;
                }

                if ( campusGuid.HasValue )
                {
                    // The property name must match the one the filter sheet uses.
                    // UpdateCalendarTitle looks the filter up by this same name.
                    filters.Add( new TextFilter( "CampusGuid", campusGuid.ToString(), true ) );
                }
            }

            // The TrueFilter member means the compound filter always holds at least one filter,
            // even when no campus is found.
            Filter = new CompoundFilter( CompoundFilterType.All, filters );

            UpdateCalendarTitle();

            /*
             * Calendar Month View
             */
            Calendar = new MonthCalendar
            {
                AccessoryViewProvider = new AudienceCalendarAccessoryViewProvider( ViewModel.ConfigurationValues.ShowPerAudienceEventIndicators ),
                Command = new Microsoft.Maui.Controls.Command( o => ShowDetailsForDate( ( DateTime ) o ) ),
                HideAdjacentDays = true
            };
            Calendar.AddCssClass( "calendar-monthcalendar" );
            Calendar.PropertyChanged += Calendar_PropertyChanged;
            mainLayout.Add( Calendar );

            /*
             * Event list view
             */

            CalendarEventList = new CalendarEventListView
            {
                DateHeaderTemplate = new DataTemplate( () => GetDateHeaderView() ),
                ItemTemplate = new DataTemplate( () => GetItemView() ),
                EventSelectedCommand = new Microsoft.Maui.Controls.Command( ShowEventDetails )
            };

            EventListLabel = new Microsoft.Maui.Controls.Label()
                .AddCssClass( "calendar-events-heading" )
                .AddCssClass( "h2 title2 bold text-interface-strongest" );
            var scrollContents = new VerticalStackLayout()
            {
                EventListLabel,
                CalendarEventList
            };
            mainLayout.Add( scrollContents );
        }

        /// <summary>
        /// Update the calendar title based on the current filters.
        /// </summary>
        protected virtual void UpdateCalendarTitle()
        {
            var campusGuid = ( Guid? ) null;

            if ( Filter != null )
            {
                // Filter may be a CompoundFilter or a single filter. Both are searched the same
                // way, and the first CampusGuid property filter wins.
                var campusFilter = ( ( Filter as CompoundFilter )?.Filters ?? new List<IFilter> { Filter } )
                    .Where( a => a is IPropertyFilter )
                    .Cast<IPropertyFilter>()
                    .FirstOrDefault( a => a.Property == "CampusGuid" );

                if ( campusFilter != null )
                {
                    campusGuid = campusFilter.Value.AsGuidOrNull();
                }
            }

            if ( campusGuid.HasValue )
            {
                var campus = LocalCampusService.Get( campusGuid.Value );

                // A campus Guid that the local campus service does not know falls back to the
                // all-campuses title.
                CalendarTitleLabel.Text = campus?.Name ?? "All Campuses";
            }
            else
            {
                CalendarTitleLabel.Text = "All Campuses";
            }
        }

        /// <summary>
        /// Updates the events from the server and updated the UI to match the results.
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        protected async Task UpdateEventsAsync( DateTime beginDate, DateTime endDate )
        {
            // Determine if we have loaded events for this month.
            if ( !LoadedDates.TryGetValue( beginDate, out _ ) )
            {
                // Show the activity view, the first and last date range will be expanded by one week to preload week transition events event.
                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    // The list is refreshed while loading, so it shows whatever is already held
                    // for the new range instead of the previous month.
                    ActivityView.IsVisible = ActivityView.IsRunning = true;
                    await UpdateEventListViewAsync();
                } );

                try
                {
                    var response = await ExecuteBlockActionAsync( "GetEvents", new Dictionary<string, object>
                    {
                        { "BeginDate", beginDate },
                        { "EndDate", endDate }
                    } );

                    // A failed response is thrown. The range is then not recorded as loaded, so a
                    // later visit to the same month asks the server again.
                    if ( !IsRestResponseValid( response, out var exception ) )
                    {
                        throw exception;
                    }

                    // This cast holds only because ArrayProvider builds a List<CalendarEvent> for
                    // the top-level array.
                    var events = ( List<CalendarEvent> ) EventDecoder.Decode( response.Content );

                    await MainThread.InvokeOnMainThreadAsync( async () =>
                    {
                        // Take only the added events
                        var addedEvents = events.Where( a => !AllEvents.Any( b => b.Guid == a.Guid && a.StartDateTime == b.StartDateTime ) );

                        // AllEvents keeps every loaded event unfiltered, so a filter change can be
                        // applied locally without another request.
                        AllEvents.AddRange( addedEvents );

                        Calendar.Events = GetFilteredEvents().Cast<ICalendarEvent>().ToList();
                        await UpdateEventListViewAsync();
                    } );

                    // The loaded flag is keyed only by begin date. A later request with the same
                    // begin date is served from memory whatever its end date.
                    LoadedDates.AddOrUpdate( beginDate, true, ( key, oldValue ) => true );
                }
                finally
                {
                    // The indicator is hidden even when the request fails. The exception still
                    // propagates to the caller.
                    await MainThread.InvokeOnMainThreadAsync( () => ActivityView.IsVisible = ActivityView.IsRunning = false );
                }
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    // The range is already loaded, so only the filter and visible range are
                    // reapplied.
                    Calendar.Events = GetFilteredEvents().Cast<ICalendarEvent>().ToList();
                    await UpdateEventListViewAsync();
                } );
            }
        }

        /// <summary>
        /// Gets all the events filtered based on the current filter values.
        /// </summary>
        /// <returns>A list of <see cref="CalendarEvent"/> objects that match the current filters.</returns>
        protected virtual IEnumerable<CalendarEvent> GetFilteredEvents()
        {
            // The end is exclusive: events from the first visible date up to, but not including,
            // midnight after the last visible date.
            var endDateTime = Calendar.LastVisibleDate.AddDays( 1 );

            return AllEvents
                .Where( a => a.StartDateTime >= Calendar.FirstVisibleDate && a.StartDateTime < endDateTime )
                .Where( a => Filter.IsMatch( a ) );
        }

        /// <summary>
        /// Gets the view to represent a date in the event list.
        /// </summary>
        /// <returns>The view that represents a date.</returns>
        protected virtual object GetDateHeaderView()
        {
            Microsoft.Maui.Controls.Label label = new Microsoft.Maui.Controls.Label
            {
            }.AddCssClass( "calendar-events-day" )
            .AddCssClass( "h4 headline bold text-interface-stronger" );

            // Path "." formats the bound date itself. For example, a header for 7 June 2024 reads
            // "Friday June 7".
            label.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding
            {
                Path = ".",
                StringFormat = "{0:dddd MMMM d}"
            } );

            return label;
        }

        /// <summary>
        /// Gets the view to represent an event list item.
        /// </summary>
        /// <returns>The view to represent an event list item.</returns>
        protected virtual object GetItemView()
        {
            var cell = new StyledBorderView()
                .AddCssClass( "calendar-event mt-8" )
                .StyleDefaultCard( false );

            var container = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                }
            };

            cell.Content = container;

            var lava = new LavaView
            {
                LavaTemplate = ViewModel.ConfigurationValues.SummaryContent,
                LavaContextKey = "Item",
                MergeFields = GetCommonMergeFields()
            };
            container.Add( lava );

            var audienceIndicators = new DotsView
            {
                Orientation = Microsoft.Maui.Controls.ItemsLayoutOrientation.Vertical,
                DotAlignment = Microsoft.Maui.Controls.LayoutAlignment.Start,
                WidthRequest = 8
            };

            container.Add( audienceIndicators, 1 );
            // Audience dots are filled when the item's binding context changes. This handler
            // requires that context to be a CalendarEvent.
            audienceIndicators.BindingContextChanged += DotsView_BindingContextChanged;

            return cell;
        }

        /// <summary>
        /// Updates the state of the event list view.
        /// </summary>
        protected virtual Task UpdateEventListViewAsync()
        {
            var events = Calendar.Events != null
                ? Calendar.Events
                    .Where( a => ViewModel.ConfigurationValues.ShowAllEventsInDetail || Calendar.SelectedDate == a.StartDateTime.Date )
                    .OrderBy( a => a.StartDateTime )
                    .ToList()
                : new List<ICalendarEvent>();

            // The heading depends only on whether the resulting list is empty.
            EventListLabel.Text = events.Any() ? "Calendar Events" : "No Events Scheduled";
            return CalendarEventList.SetEventsAsync( events );
        }

        /// <summary>
        /// Shows the details for the date.
        /// </summary>
        /// <param name="date">The date to be shown.</param>
        /// <returns>A <see cref="Task" /> representing the operation.</returns>
        protected virtual async Task ShowDetailsForDate( DateTime date )
        {
            // When all events are listed, the list already contains this date, so it only needs
            // scrolling.
            if ( !ViewModel.ConfigurationValues.ShowAllEventsInDetail )
            {
                await UpdateEventListViewAsync();
            }

            ScrollToDate( date );
        }

        /// <summary>
        /// Scrolls the event list to the selected date.
        /// </summary>
        /// <param name="date">The date view to scroll to.</param>
        protected virtual void ScrollToDate( DateTime date )
        {
            // A date with no events has no header view, so no scroll happens.
            var eventDateView = CalendarEventList.GetEventDateView( date );

            if ( eventDateView != null )
            {
                var scrollView = eventDateView.ClosestAncestor<Microsoft.Maui.Controls.ScrollView>();

                // The list is scrolled only when it sits inside a ScrollView. Otherwise nothing
                // moves.
                scrollView?.ScrollToAsync( eventDateView, Microsoft.Maui.Controls.ScrollToPosition.Start, true );
            }
        }

        /// <summary>
        /// Executed when a detail has been selected by the user.
        /// </summary>
        /// <param name="commandParameter">The event parameter.</param>
        protected virtual void ShowEventDetails( object commandParameter )
        {
            // Navigation happens only when a detail page is configured and the tapped item is a
            // CalendarEvent. The occurrence Guid is passed as EventOccurrenceGuid.
            if ( ViewModel.ConfigurationValues.DetailPage.IsNotNullOrWhiteSpace() && commandParameter is CalendarEvent calendarEvent )
            {
                ViewModel.PushPage.Execute( $"{ViewModel.ConfigurationValues.DetailPage}?EventOccurrenceGuid={calendarEvent.Guid}" );
            }
        }

        /// <summary>
        /// Shows the cover sheet containing all the filters.
        /// </summary>
        /// <returns></returns>
        private async Task ShowFiltersAsync()
        {
            ActivityView.IsVisible = !ActivityView.IsVisible;

            var layout = new StackLayout();

            var filterPage = new Microsoft.Maui.Controls.ContentPage
            {
                Content = layout,
                Title = "Filters"
            }.AddCssClass( "p-16" );

            /*
             * Create filter options for both campus and audiences.
             */
            var filterOptions = new List<FilterOption>();

            if ( ViewModel.ConfigurationValues.IncludeCampusFilter )
            {
                // The campus option reuses the CampusGuid property, so a selection here replaces
                // the campus filter built in ConfigureControls.
                filterOptions.Add( new FilterOption
                {
                    Name = "Campus",
                    FilterType = FilterType.SingleSelect,
                    BlankOptionText = "All Campuses",
                    Property = "CampusGuid",
                    Values = LocalCampusService.All().Select( a => new Parameter
                    {
                        Name = a.Name,
                        Value = a.Guid
                    } ).ToList(),
                    MatchOnEmptyValue = true
                } );
            }

            filterOptions.Add( new FilterOption
            {
                Name = "Audiences",
                FilterType = FilterType.MultiSelect,
                Property = "Audiences.Guid",
                Values = ViewModel.ConfigurationValues.Audiences.Select( a => new Parameter
                {
                    Name = a.Name,
                    Value = a.Guid
                } ).ToList()
            } );

            var filterView = new FilterView
            {
                FilterOptions = filterOptions,
                Filter = Filter
            };

            layout.Children.Add( new Microsoft.Maui.Controls.ScrollView
            {
                Content = filterView
            } );

            var applyButton = new Microsoft.Maui.Controls.Button
            {
                Text = "Apply"
            }.AddCssClass( "btn btn-primary apply-button" );

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                applyButton.AddCssClass( "mt-24" );
            }

            applyButton.Clicked += async ( sender, args ) =>
            {
                // The new filter takes effect only on Apply. Dismissing the sheet any other way
                // keeps the old one.
                Filter = filterView.Filter;

                UpdateCalendarTitle();
                // Events are re-filtered from AllEvents only. No server request is made.
                Calendar.Events = GetFilteredEvents().Cast<ICalendarEvent>().ToList();
                UpdateEventListViewAsync();

                await CoverSheetHelper.DismissClosestCoverSheetAsync( applyButton );
            };

            layout.Children.Add( applyButton );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), filterPage, new ShowCoverSheetParameters(), false, false );
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Represents a calendar event.
        /// </summary>
        /// <seealso cref="DictionaryModel" />
        /// <seealso cref="IxroVo.UI.Views.ICalendarEvent" />
        protected class CalendarEvent : DictionaryModel, ICalendarEvent
        {
            /// <summary>
            /// This list is shared with the block configuration. Audience lookups resolve against
            /// it.
            /// </summary>
            private readonly List<EventAudience> _audiences;

            /// <inheritdoc/>
            public int Id => ( int ) GetBaseValue( "Id" );

            /// <inheritdoc/>
            public Guid Guid => ( ( string ) GetBaseValue( "Guid" ) ).AsGuid();

            /// <inheritdoc/>
            public string Name => ( string ) GetBaseValue( "Name" );

            /// <inheritdoc/>
            public DateTime StartDateTime => ( DateTime ) GetBaseValue( "StartDateTime" );

            /// <summary>
            /// Gets the audiences for this event.
            /// </summary>
            /// <value>The audiences for this event.</value>
            public List<EventAudience> Audiences
            {
                get
                {
                    // The raw value is a list of audience Guid strings. Guids not in the
                    // configured audiences are dropped, and the result keeps the configuration's
                    // order.
                    var audienceGuids = ( ( List<object> ) GetBaseValue( "Audiences" ) ).Select( a => a.ToString().AsGuid() ).ToList();

                    return _audiences.Where( a => audienceGuids.Contains( a.Guid ) ).ToList();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CalendarEvent" /> class.
            /// </summary>
            /// <param name="audiences">The audiences.</param>
            /// <param name="source">The source.</param>
            public CalendarEvent( List<EventAudience> audiences, IDictionary<string, object> source ) : base( source )
            {
                // Keeping the configured list lets Audiences return the same EventAudience
                // instances on each call. Distinct in the accessory provider relies on that.
                _audiences = audiences;
            }
        }

        /// <summary>
        /// Provides the accessory view provider to show event audience indicators.
        /// </summary>
        /// <seealso cref="IxroVo.UI.Views.ICalendarAccessoryViewProvider" />
        private class AudienceCalendarAccessoryViewProvider : ICalendarAccessoryViewProvider
        {
            /// <summary>
            /// The show per audience event indicators flag.
            /// </summary>
            private readonly bool _showPerAudienceEventIndicators;

            /// <summary>
            /// Initializes a new instance of the <see cref="AudienceCalendarAccessoryViewProvider"/> class.
            /// </summary>
            /// <param name="showPerAudienceEventIndicators">if set to <c>true</c> then show a single indicator for every audience type on an event.</param>
            public AudienceCalendarAccessoryViewProvider( bool showPerAudienceEventIndicators )
            {
                _showPerAudienceEventIndicators = showPerAudienceEventIndicators;
            }

            /// <inheritdoc/>
            public Microsoft.Maui.Controls.View CreateAccessoryView( MonthCalendar calendar )
            {
                return new DotsView
                {
                    HeightRequest = 8
                };
            }

            /// <inheritdoc/>
            public void UpdateAccessoryViewForDate( Microsoft.Maui.Controls.View view, MonthCalendar calendar, DateTime date )
            {
                var dotsView = ( DotsView ) view;
                var dots = new List<Color>();

                if ( calendar.Events != null )
                {
                    // Only CalendarEvent items carry audiences. Other ICalendarEvent types are
                    // ignored here, even for the grey dot.
                    var events = calendar.Events
                        .Where( a => a.StartDateTime.Date == date.Date )
                        .Where( a => a is CalendarEvent )
                        .Cast<CalendarEvent>();

                    if ( _showPerAudienceEventIndicators )
                    {
                        // One dot per distinct audience across all of the day's events, so two
                        // events for the same audience show one dot.
                        foreach ( var audience in events.SelectMany( a => a.Audiences ).Distinct() )
                        {
                            dots.Add( Color.FromArgb( audience.Color ) );
                        }
                    }

                    // If we didn't add any dots but we have events then show a single
                    // grey dot to represent an event.
                    if ( dots.Count == 0 && events.Any() )
                    {
                        dots.Add( Color.FromArgb( "#c4c4c4" ) );
                    }
                }

                // The redraw is skipped only when the new set is empty and the view already holds
                // an empty set. A null Dots is always assigned, so later calls can compare.
                if ( dots.Count > 0 || dotsView.Dots == null || dotsView.Dots.Count > 0 )
                {
                    dotsView.Dots = dots;
                    dotsView.InvalidateSurface();
                }
            }
        }

        #endregion

        #region Events

        private void Calendar_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( MonthCalendar.Date ) )
            {
                // Clearing the events first removes last month's dots and list while the new range
                // loads.
                Calendar.Events = new List<ICalendarEvent>();

                // Every change of the Date property reloads the visible range. Months already
                // loaded are served from memory.
                UpdateEventsAsync( Calendar.FirstVisibleDate, Calendar.LastVisibleDate.AddDays( 1 ) );
            }
        }

        private void DotsView_BindingContextChanged( object sender, EventArgs e )
        {
            var dotsView = ( DotsView ) sender;
            var calendarEvent = ( CalendarEvent ) dotsView.BindingContext;

            // One dot per audience on the event, in configuration order, using each audience's
            // colour string.
            dotsView.Dots = calendarEvent.Audiences.Select( a => Color.FromArgb( a.Color ) ).ToList();
            dotsView.InvalidateSurface();
        }

        #endregion
    }
}
