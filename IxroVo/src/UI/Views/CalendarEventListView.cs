using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A view for displaying a list of events
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.View" />
    public class CalendarEventListView : ContentView
    {
        #region BindableProperties

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create( nameof( ItemTemplate ), typeof( DataTemplate ), typeof( CalendarEventListView ) );
        public DataTemplate ItemTemplate
        {
            get { return ( DataTemplate ) GetValue( ItemTemplateProperty ); }
            set { SetValue( ItemTemplateProperty, value ); }
        }

        public static readonly BindableProperty DateHeaderTemplateProperty = BindableProperty.Create( nameof( DateHeaderTemplate ), typeof( DataTemplate ), typeof( CalendarEventListView ) );
        public DataTemplate DateHeaderTemplate
        {
            get { return ( DataTemplate ) GetValue( DateHeaderTemplateProperty ); }
            set { SetValue( DateHeaderTemplateProperty, value ); }
        }

        #endregion

        /// <summary>
        /// The events to display in the list view
        /// </summary>
        protected IEnumerable<ICalendarEvent> Events { get; private set; }

        /// <summary>
        /// A dictionary of dates and their corresponding header views
        /// </summary>
        protected Dictionary<DateTime, View> EventDateViews { get; } = new Dictionary<DateTime, View>();

        /// <summary>
        /// Lock object for refreshing the event list view
        /// </summary>
        private readonly object _updateLock = new object();

        /// <summary>
        /// The cancellation token source for updating the event list view
        /// </summary>
        protected CancellationTokenSource UpdateEventListCancellationTokenSource { get; set; }


        /// <summary>
        /// The layout that holds the date headers and event views
        /// </summary>
        protected StackLayout EventListView { get; set; }
        public ICommand EventSelectedCommand { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The list is created only once, on the first attach, so re-parenting keeps the
            // existing children and headers.
            if ( Parent != null && EventListView == null )
            {
                // Initialize the list
                EventListView = new StackLayout
                {
                    Spacing = 0
                };

                // Basically get around not being able to use the non-bindable Content property in some XAML Scenarios
                Content = EventListView;

                // Ensure we update the list now that we have one ready
                if ( Events != null )
                {
                    // Events set before the view was attached are rendered here, because the
                    // earlier update returned early with no list.
                    UpdateEventList();
                }
            }
        }

        /// <summary>
        /// Sets the events to display
        /// </summary>
        /// <param name="events">The events.</param>
        public virtual Task SetEventsAsync( IEnumerable<ICalendarEvent> events )
        {
            Events = events;
            return UpdateEventList();
        }

        #region Work Methods

        /// <summary>
        /// Updates the event list view when the events are changed
        /// </summary>
        /// <returns></returns>
        protected virtual Task UpdateEventList()
        {
            // The lock keeps cancel-and-replace atomic, so two calls cannot both keep a live token
            // source.
            lock ( _updateLock )
            {
                if ( UpdateEventListCancellationTokenSource != null )
                {
                    // Cancelling the previous build stops its background loop and makes its UI
                    // loop stop at its next dequeue.
                    UpdateEventListCancellationTokenSource.Cancel();
                }

                UpdateEventListCancellationTokenSource = new CancellationTokenSource();

                // Sorting by start time is required: a header is only added when the date differs
                // from the previous item's, so unsorted input would repeat dates and make the
                // dictionary Add throw.
                var orderedDates = Events != null
                    ? Events.OrderBy( a => a.StartDateTime ).ToList()
                    : new List<ICalendarEvent>();

                return UpdateEventListAsync( orderedDates, UpdateEventListCancellationTokenSource.Token );
            }
        }

        /// <summary>
        /// Updates the event list view when the events are changed
        /// </summary>
        /// <param name="events">The events</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns></returns>
        protected virtual async Task UpdateEventListAsync( List<ICalendarEvent> events, CancellationToken cancellationToken )
        {
            if ( EventListView == null )
            {
                return;
            }

            // Clear all previously generated headers
            lock ( EventDateViews )
            {
                EventDateViews.Clear();
            }

            // If no events, just clear the list and return
            if ( events.Count == 0 )
            {
                EventListView.Children.Clear();
                return;
            }

            // Captured and changed by the background task only, so each build tracks its own last
            // date.
            DateTime? lastDate = null;

            bool isFinished = false;
            var viewReady = new AutoResetEvent( false );
            var viewQueue = new ConcurrentQueue<View>();

            // Views are created off the UI thread and handed over through the queue, so a long
            // list does not freeze the screen while it is built.
            _ = Task.Run( () =>
            {
                foreach ( var item in events )
                {

                    if ( cancellationToken.IsCancellationRequested )
                    {
                        return;
                    }

                    // Start a new group for this date
                    if ( lastDate == null || lastDate.Value.Date != item.StartDateTime.Date )
                    {
                        lastDate = item.StartDateTime.Date;
                        View dateView = DateHeaderTemplate?.CreateContent() as View;

                        // Use an empty content view in-place of nothing created by the template
                        if ( dateView == null )
                        {
                            dateView = new ContentView();
                        }

                        dateView.BindingContext = item.StartDateTime.Date;

                        viewQueue.Enqueue( dateView );
                        // Wakes the UI loop early; otherwise it polls every 10 ms.
                        viewReady.Set();

                        // Keep track of the date views for later access as well
                        lock ( EventDateViews )
                        {
                            if ( cancellationToken.IsCancellationRequested )
                            {
                                return;
                            }

                            EventDateViews.Add( lastDate.Value, dateView );
                        }
                    }

                    var itemView = ItemTemplate?.CreateContent() as View;
                    if ( itemView != null )
                    {
                        itemView.BindingContext = item;
                        itemView.GestureRecognizers.Add( new TapGestureRecognizer()
                        {
                            Command = EventSelectedCommand,
                            CommandParameter = item
                        } );

                        viewQueue.Enqueue( itemView );
                        viewReady.Set();
                    }
                }

            } ).ContinueWith( t =>
            {
                // A null entry is the end-of-list signal and is queued even after cancellation or
                // failure, so the UI loop always ends.
                viewQueue.Enqueue( null );
            } );

            // The old children stay visible until the first new view arrives, which avoids a blank
            // flash between builds.
            var isFirstView = true;
            while ( !isFinished )
            {
                await Dispatcher.DispatchAsync( async () =>
                {
                    await viewReady.WaitOneAsync( 10 );

                    var loops = 0;
                    while ( viewQueue.TryDequeue( out var view ) )
                    {
                        // Clear on first view
                        if ( isFirstView )
                        {
                            // Clearing happens here on the UI thread rather than at the start, for
                            // the same reason.
                            EventListView.Clear();
                            isFirstView = false;
                        }

                        // Check for completion signal
                        if ( view == null || cancellationToken.IsCancellationRequested )
                        {
                            isFinished = true;
                            break;
                        }

                        EventListView.Add( view );
                        // After every fifth added view the loop yields for 1 ms, so layout and
                        // input can run between batches. For example, 12 views give yields after
                        // the 6th and 11th.
                        if ( loops > 0 && loops % 5 == 0 )
                        {
                            await Task.Delay( 1 );
                        }

                        loops++;
                    }
                } );
            }
        }

        /// <summary>
        /// Gets the event date header.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public View GetEventDateView( DateTime date )
        {
            // Only the date part is compared, so any time on the same day finds that day's header.
            lock ( EventDateViews )
            {
                if ( EventDateViews.TryGetValue( date.Date, out var view ) )
                {
                    return view;
                }
            }

            return null;
        }

        #endregion
    }
}
