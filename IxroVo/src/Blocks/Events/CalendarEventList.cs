using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;

using Rock.Common.Mobile.Blocks;
using Rock.Common.Mobile.Blocks.Events;
using Rock.Common.Mobile.Blocks.Events.CalendarEventList;
using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;

using RestSharp;

namespace IxroVo.Blocks.Events
{
    /// <summary>
    /// <para>
    /// Contains the blocks that show a calendar of events in a list as their primary
    /// display method.
    /// </para>
    /// <para>
    /// <strong>Warning:</strong> Changes to this file might cause issues on client devices that
    /// are using a different version of the block file. Make sure you know what you are doing
    /// before committing any changes to this file.
    /// </para>
    /// </summary>
    [BlockTypeGuid( "A9149623-6A82-4F25-8F4D-0961557BE78C" )]
    public class CalendarEventList : BlockBase<Rock.Common.Mobile.Blocks.Events.CalendarEventList.Configuration, IxroVo.ViewModels.BlockViewModel<Rock.Common.Mobile.Blocks.Events.CalendarEventList.Configuration>>
    {
        #region Fields

        /// <summary>
        /// The previous button that controls the calendar month.
        /// </summary>
        protected IxroVo.Cms.Icon _previousButton;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// The Date bindable property.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create( nameof( Date ), typeof( DateTime ), typeof( CalendarEventList ), defaultValueCreator: DateProperty_DefaultValue, defaultBindingMode: BindingMode.OneWay, propertyChanged: DateProperty_Changed );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the calendar event list view control.
        /// </summary>
        /// <value>The calendar event list view control.</value>
        protected UI.Views.CalendarEventListView CalendarEventListView { get; set; }

        /// <summary>
        /// Gets or sets the activity view of this view. This shows that we are
        /// currently communicating with the server.
        /// </summary>
        /// <value>The <see cref="Microsoft.Maui.Controls.ActivityIndicator"/> that was added to the layout.</value>
        protected Microsoft.Maui.Controls.ActivityIndicator ActivityView { get; set; }

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        public DateTime Date
        {
            get => ( DateTime ) GetValue( DateProperty );
            set => SetValue( DateProperty, value );
        }

        /// <summary>
        /// The decoder that will be used to decode the event response into objects.
        /// </summary>
        protected Utilities.JsonDecoder EventDecoder { get; set; }

        /// <summary>
        /// A list of all the currently loaded events.
        /// </summary>
        protected List<CalendarEvent> AllEvents { get; } = new List<CalendarEvent>();

        /// <summary>
        /// Contains a collection of all the dates that we have loaded
        /// </summary>
        protected ConcurrentDictionary<DateTime, bool> LoadedDates { get; } = new ConcurrentDictionary<DateTime, bool>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarEventList"/> class.
        /// </summary>
        public CalendarEventList()
        {
            // Since we are going to be constructing many event objects and their connected audience
            // objects we need to return more specialized versions. This boosts performance by being
            // able to preallocate lists of objects for those local variables. Using DictionaryModel
            // alone requires a lot of dynamic resizing of lists which is slow.
            EventDecoder = new Utilities.JsonDecoder
            {
                ObjectProvider = ( a, b ) => b.Count == 0
                    ? new CalendarEvent( ViewModel.ConfigurationValues.Audiences, a )
                    : new DictionaryModel( a ),

                ArrayProvider = ( a, b ) => b.Count == 0 ? a.Cast<CalendarEvent>().ToList() : ( object ) new List<object>( a ),

                ValueProvider = ( a, b ) => a is long longValue ? ( int ) longValue : ( object ) a
            };
        }

        #endregion

        #region Block Methods

        /// <summary>
        /// Starts the execution of this block. This is basically an implementation
        /// of the "OnAppearing" method from a view.
        /// </summary>
        /// <returns></returns>
        protected override async Task OnLoadAsync()
        {
            // Controls are built on the UI thread before the first load, because UpdateEventsAsync
            // touches ActivityView and CalendarEventListView.
            await Dispatcher.DispatchAsync( ConfigureControls );
            await UpdateEventsAsync();
        }

        /// <summary>
        /// Configures the controls that make up this block's default view.
        /// </summary>
        protected virtual void ConfigureControls()
        {
            // Set up the content wrapper.
            var content = new Microsoft.Maui.Controls.StackLayout()
                .AddCssClass( "spacing-16" );
            Content = content;

            var stack = new Microsoft.Maui.Controls.StackLayout
            {
                Spacing = 0
            };
            content.Add( stack );

            // Add the heading section.
            var grid = new Microsoft.Maui.Controls.Grid()
                .AddCssClass( "calendar-list-navigation gap-column-8" );
            stack.Add( grid );
            grid.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            // The Auto middle column with two star columns on each side puts the label and spinner
            // on the left and the arrow buttons on the right.
            grid.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );
            grid.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            var monthLabel = new Microsoft.Maui.Controls.Label()
                .AddCssClass( "calendar-list-heading" )
                .AddCssClass( "h2 title1 text-interface-strongest bold" );
            monthLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding { Path = nameof( Date ), Source = this, StringFormat = "{0:MMMM yyyy}" } );
            grid.Add( monthLabel, 0, 0 );

            // Create the activity indicator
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

            grid.Add( ActivityView, 1, 0 );

            _previousButton = new Icon
            {
                IconClass = "chevron-left",
                Command = new Command( PreviousMonth )
            }.AddCssClass( "previous-month text-interface-strongest title2" );
            grid.Add( _previousButton, 3, 0 );
            // Must come after _previousButton is assigned. DateProperty_Changed also calls this
            // method, so the button has to exist before Date changes.
            UpdatePreviousButtonState();

            var nextButton = new Icon
            {
                IconClass = "chevron-right",
                Command = new Command( NextMonth )
            }.AddCssClass( "next-month text-interface-strongest title2" );
            grid.Add( nextButton, 4, 0 );

            // Add the event list view.
            CalendarEventListView = new UI.Views.CalendarEventListView
            {
                DateHeaderTemplate = new Microsoft.Maui.Controls.DataTemplate( GetDateHeaderView ),
                ItemTemplate = new Microsoft.Maui.Controls.DataTemplate( GetItemView ),
                EventSelectedCommand = new Command( ShowEventDetails )
            };

            var border = new StyledBorder
            {
                Content = CalendarEventListView
            };

            content.Add( border );
        }

        /// <summary>
        /// Updates the previous month button state based on whether the displayed month
        /// is the current month and if we are hiding past events.
        /// </summary>
        private void UpdatePreviousButtonState()
        {
            var today = RockDateTime.Now;
            var currentMonth = new DateTime( today.Year, today.Month, 1 );
            // The comparison is with the first of the current month, because Date always stays on
            // the first of a month. It defaults to the first, and AddMonths keeps day 1. The
            // button stays visible in the current month only when past events are allowed.
            _previousButton.IsVisible = !ViewModel.ConfigurationValues.HidePastEvents || Date > currentMonth;
        }

        /// <summary>
        /// Select the previous month.
        /// </summary>
        protected void PreviousMonth()
        {
            Date = Date.AddMonths( -1 );
        }

        /// <summary>
        /// Select the next month.
        /// </summary>
        protected void NextMonth()
        {
            Date = Date.AddMonths( 1 );
        }

        /// <summary>
        /// Loads the events for the currently selected month.
        /// </summary>
        protected async Task UpdateEventsAsync()
        {
            DateTime beginDate = Date;
            DateTime today = RockDateTime.Today;

            // Bring the begin date up to today if we have selected a month that is already passed.
            if ( ViewModel.ConfigurationValues.HidePastEvents && beginDate < today )
            {
                beginDate = today;
            }

            // The end is exclusive and follows the selected month, not beginDate. For example,
            // Date 1 March gives an end of 1 April, even when beginDate was moved up to today.
            await UpdateEventsAsync( beginDate, Date.AddMonths( 1 ) );
        }

        /// <summary>
        /// Loads the events for the specified range.
        /// </summary>
        /// <param name="beginDate">The date to start loading events from, inclusive.</param>
        /// <param name="endDate">The date to stop loading events from, exclusive.</param>
        protected async Task UpdateEventsAsync( DateTime beginDate, DateTime endDate )
        {
            // LoadedDates is keyed by the begin date alone, not by the range. When HidePastEvents
            // clamps the current month to today, the key is today's date, so the same month is
            // fetched again after the day changes.
            if ( !LoadedDates.TryGetValue( beginDate, out _ ) )
            {
                // Refreshes the list before the request so the newly selected month shows whatever
                // events are already cached for it, rather than the previous month's events, while
                // the fetch runs.
                await Dispatcher.DispatchAsync( () =>
                {
                    ActivityView.IsVisible = ActivityView.IsRunning = true;
                    UpdateEventListView();
                } );

                try
                {
                    var response = await ExecuteBlockActionAsync( "GetEvents", new Dictionary<string, object> { { "BeginDate", beginDate }, { "EndDate", endDate } } );

                    if ( !IsRestResponseValid( response, out var exception ) )
                    {
                        throw exception;
                    }

                    var events = ( List<CalendarEvent> ) EventDecoder.Decode( response.Content );

                    await Dispatcher.DispatchAsync( () =>
                    {
                        // Compares a loaded event against each already-stored one on both Guid and
                        // StartDateTime, so overlapping month fetches don't add the same
                        // occurrence twice while recurring events that share a Guid still keep
                        // every distinct start. The check is linear per event, so the cost grows
                        // with the square of the loaded count.
                        var eventsToAdd = events.Where( a => !AllEvents.Any( b => b.Guid == a.Guid && a.StartDateTime == b.StartDateTime ) );
                        AllEvents.AddRange( eventsToAdd );
                        UpdateEventListView();
                    } );

                    // Marked as loaded only after the events are added. A failed request throws
                    // before this line, so that month is retried the next time it is shown rather
                    // than staying empty.
                    LoadedDates.AddOrUpdate( beginDate, true, ( key, oldValue ) => true );
                }
                finally
                {
                    // Runs on success and on failure so the spinner never stays on. Any exception
                    // from the request still reaches the caller after this.
                    await Dispatcher.DispatchAsync( () => ActivityView.IsVisible = ActivityView.IsRunning = false );
                }
            }
            else
            {
                await Dispatcher.DispatchAsync( () =>
                {
                    UpdateEventListView();
                } );
            }
        }

        /// <summary>
        /// Gets the filtered events that are to be displayed in the event list.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}"/> of events to be displayed.</returns>
        protected virtual IEnumerable<CalendarEvent> GetFilteredEvents()
        {
            // Filters on the whole selected month even when past events are hidden. Past days are
            // left out only because they were never fetched, so events loaded earlier under
            // another begin date can still show.
            return AllEvents.Where( a => a.StartDateTime >= Date && a.StartDateTime < Date.AddMonths( 1 ) );
        }

        /// <summary>
        /// This creates the data template that is applied to the date
        /// components of the listbox.
        /// </summary>
        /// <returns>A data template that contains the visual elements.</returns>
        protected virtual object GetDateHeaderView()
        {
            var template = ViewModel.ConfigurationValues.DayHeaderTemplate;
            // The day header template is wrapped in a ContentView root so that it can be loaded
            // into the ContentView created here.
            template = template.WrapOuterXamlContent( "ContentView" );

            var view = new Microsoft.Maui.Controls.ContentView()
                .AddCssClass( "mt-8" );

            view.LoadFromXaml( template );

            return view;
        }

        /// <summary>
        /// This creates the data template that is applied to the event
        /// item components of the list.
        /// </summary>
        /// <returns>A data template that contains the visual elements.</returns>
        protected virtual object GetItemView()
        {
            var itemView = new UI.Views.StyledBorderView()
                .AddCssClass( "calendar-event mt-8" )
                .StyleDefaultCard( false );

            var content = new Microsoft.Maui.Controls.Grid();
            itemView.Content = content;
            content.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition( GridLength.Star ) );
            content.ColumnDefinitions.Add( new Microsoft.Maui.Controls.ColumnDefinition( GridLength.Auto ) );

            // Add the primary display HTML. Must read from Item context key.
            var lavaView = new LavaView
            {
                LavaTemplate = ViewModel.ConfigurationValues.EventTemplate,
                LavaContextKey = "Item",
                MergeFields = GetCommonMergeFields()
            };
            content.Add( lavaView );

            // Add a stack layout that contains a colored dot for each audience
            // that is associated with this event.
            var audiencesStack = new UI.Views.DotsView
            {
                Orientation = Microsoft.Maui.Controls.ItemsLayoutOrientation.Vertical,
                DotAlignment = Microsoft.Maui.Controls.LayoutAlignment.Start,
                WidthRequest = 8
            };
            // Dots are rebuilt whenever the recycled item view receives a new event.
            audiencesStack.BindingContextChanged += DotsView_BindingContextChanged;
            content.Add( audiencesStack, 1, 0 );

            return itemView;
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Updates the list of events displayed on the screen.
        /// </summary>
        protected virtual void UpdateEventListView()
        {
            CalendarEventListView.SetEventsAsync( GetFilteredEvents().ToList() );
        }

        /// <summary>
        /// Shows the event details.
        /// </summary>
        /// <param name="commandParameter">The selected event object.</param>
        protected virtual void ShowEventDetails( object commandParameter )
        {
            if ( ViewModel.ConfigurationValues.DetailPage.HasValue )
            {
                // Only allow a tap on an actual event item.
                if ( commandParameter is CalendarEvent calendarEvent )
                {
                    // The page value is combined with the event Guid into a query string, so the
                    // detail page receives the occurrence identity.
                    ViewModel.PushPage.Execute( $"{ViewModel.ConfigurationValues.DetailPage}?EventOccurrenceGuid={calendarEvent.Guid}" );
                }
            }
        }

        /// <summary>
        /// Handles the event when the binding context on the DotsView changes and we
        /// need to update the dots that it contains.
        /// </summary>
        /// <param name="sender">The DotsView that is being updated.</param>
        /// <param name="e">The event arguments to describe the event.</param>
        private void DotsView_BindingContextChanged( object sender, EventArgs e )
        {
            var control = ( UI.Views.DotsView ) sender;
            // Assumes the binding context is always a CalendarEvent. A null or different context
            // would throw here.
            var calendarEvent = ( CalendarEvent ) control.BindingContext;

            // Each audience Color string is parsed with Color.FromArgb.
            control.Dots = calendarEvent.Audiences
                .Select( a => Color.FromArgb( a.Color ) )
                .ToList();
            control.InvalidateSurface();
        }

        #endregion

        #region Binding

        private static object DateProperty_DefaultValue( BindableObject bindable )
        {
            // Truncated to the first of the month so that month stepping and the month-range
            // filter line up with calendar months.
            var today = RockDateTime.Now;
            return new DateTime( today.Year, today.Month, 1 );
        }

        public static void DateProperty_Changed( BindableObject bindable, object oldValue, object newValue )
        {
            var me = ( CalendarEventList ) bindable;

            me.UpdatePreviousButtonState();
            // Not awaited, so changing months quickly can leave several loads running at once.
            // Each load filters AllEvents by the Date current when it finishes, so the list ends
            // up showing the latest selected month.
            me.UpdateEventsAsync();
        }

        #endregion

        /// <summary>
        /// This is a virtual model of an event that contains custom properties to make date and
        /// time calculations for layout easier.
        /// </summary>
        /// <seealso cref="DictionaryModel" />
        /// <seealso cref="IxroVo.UI.Views.ICalendarEvent" />
        protected class CalendarEvent : DictionaryModel, UI.Views.ICalendarEvent
        {
            private readonly List<EventAudience> _audiences;

            /// <summary>
            /// The event identifier key.
            /// </summary>
            public int Id => ( int ) GetBaseValue( "Id" );

            /// <summary>
            /// The event unique identifier key.
            /// </summary>
            public Guid Guid => ( ( string ) GetBaseValue( "Guid" ) ).AsGuid();

            /// <summary>
            /// The name of the event.
            /// </summary>
            public string Name => ( string ) GetBaseValue( "Name" );

            /// <summary>
            /// Gets the start date time of the event.
            /// </summary>
            public DateTime StartDateTime => ( DateTime ) GetBaseValue( "StartDateTime" );

            /// <summary>
            /// The set of audiences that this event is a part of.
            /// </summary>
            public List<EventAudience> Audiences
            {
                get
                {
                    // Throws if the event has no "Audiences" list. Each entry is matched by Guid
                    // against the configured audiences, and unknown Guids are dropped without
                    // error.
                    var audienceGuids = ( ( List<object> ) GetBaseValue( "Audiences" ) ).Select( a => a.ToString().AsGuid() ).ToList();

                    // The result follows the order of the configured audiences, not the order
                    // listed on the event, so the dots keep a consistent order across events.
                    return _audiences.Where( a => audienceGuids.Contains( a.Guid ) ).ToList();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CalendarEvent"/> class.
            /// </summary>
            /// <param name="audiences">The available audiences that can be used by events.</param>
            /// <param name="source">The source dictionary to be wrapped by this model.</param>
            public CalendarEvent( List<EventAudience> audiences, IDictionary<string,object> source ) : base( source )
            {
                _audiences = audiences;
            }
        }
    }
}
