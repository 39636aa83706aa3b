using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Controls;

using IxroVo.Cms;
using IxroVo.ExtensionMethods;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A calendar that displays a month-at-a-time view with all days displayed at once.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.ContentView" />
    public class MonthCalendar : ContentView
    {
        #region DayView

        /// <summary>
        /// One cell of the month grid. Child views are built lazily in OnParentSet, so every
        /// property setter has to work before and after the visual tree exists. Before it exists,
        /// setters only store the value and OnParentSet applies the initial styling from the stored
        /// values.
        /// </summary>
        protected class DayView : Microsoft.Maui.Controls.Compatibility.Layout<View>
        {
            #region Properties

            private StyledView StyledView { get; set; }

            private Label Label { get; set; }

            public ICommand Command { get; set; }

            private View _accessoryView;
            public View AccessoryView
            {
                get
                {
                    return _accessoryView;
                }
                set
                {
                    if ( _accessoryView != null )
                    {
                        Children.Remove( _accessoryView );
                    }

                    // An accessory set before the view has a parent is only stored here.
                    // OnParentSet adds it to Children once, so adding it now too would insert it
                    // twice.
                    if ( value != null && Parent != null )
                    {
                        Children.Add( value );
                    }

                    _accessoryView = value;
                }
            }

            private DateTime _date;
            public DateTime Date
            {
                get
                {
                    return _date;
                }
                set
                {
                    // StyledView is null until the day view is parented. In that case only the
                    // backing field changes and OnParentSet styles the cell from Date.
                    if ( StyledView != null )
                    {
                        // Only the date part is compared, so any time of day on today's date
                        // counts as current.
                        if ( value.Date == DateTime.Now.Date )
                        {
                            StyledView.AddCssClass( "calendar-day-current bg-interface-soft" );
                            Label.AddCssClass( "text-interface-stronger" );
                        }
                        else
                        {
                            StyledView.RemoveCssClass( "calendar-day-current bg-interface-soft" );
                        }

                        Label.Text = value.Day.ToString();
                    }

                    _date = value;
                }
            }

            private bool _isAdjacent;
            public bool IsAdjacent
            {
                get
                {
                    return _isAdjacent;
                }
                set
                {
                    if ( StyledView != null )
                    {
                        if ( value == true )
                        {
                            // The adjacent class and the label's medium text class are switched
                            // on and off as a pair.
                            StyledView.AddCssClass( "calendar-day-adjacent" );
                            Label.AddCssClass( "text-interface-medium" );
                        }
                        else
                        {
                            StyledView.RemoveCssClass( "calendar-day-adjacent" );
                            Label.RemoveCssClass( "text-interface-medium" );
                        }
                    }

                    _isAdjacent = value;
                }
            }

            private bool _isSelected;
            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    if( StyledView != null )
                    {
                        if ( value == true )
                        {
                            // Selection swaps "border-0" for the border classes. Deselecting
                            // restores "border-0", so a cell always carries exactly one of the two
                            // border states.
                            StyledView.RemoveCssClass( "border-0" );

                            StyledView.AddCssClass( "calendar-day-selected border border-interface-stronger" );
                        }
                        else
                        {
                            StyledView.RemoveCssClass( "calendar-day-selected border border-interface-stronger" );
                            
                            StyledView.AddCssClass( "border-0" );
                        }
                    }

                    _isSelected = value;
                }
            }

            #endregion Properties

            protected override void OnParentSet()
            {
                base.OnParentSet();

                // The StyledView null check makes setup run only once. Re-parenting the same day
                // view will not build a second set of children.
                if ( Parent != null && StyledView == null )
                {
                    StyledView = new StyledView()
                        .AddCssClass( "calendar-day" );

                    Label = new Label()
                    {
                        Text = Date.Day.ToString(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.NoWrap
                    }
                    .AddCssClass( "calendar-day-title body" );

                    // If this is the current date, use the interface-soft colors.
                    if ( Date.Date == DateTime.Now.Date )
                    {
                        StyledView.AddCssClass( "calendar-day-current bg-interface-soft" );
                        Label.AddCssClass( "text-interface-stronger" );
                    }

                    // If this is a day from an adjacent month.
                    if ( IsAdjacent )
                    {
                        StyledView.AddCssClass( "calendar-day-adjacent" );
                        Label.AddCssClass( "text-interface-medium" );
                    }
                    else if ( IsSelected )
                    {
                        StyledView.AddCssClass( "calendar-day-selected" );
                    }
                    else
                    {
                        Label.AddCssClass( "text-interface-stronger" );
                    }

                    Children.Add( StyledView );
                    StyledView.Content = Label;

                    // The tap runs Command with the current Date at tap time, not the date at
                    // creation. This matters because UpdateContentGrid reuses day views for
                    // different dates.
                    StyledView.GestureRecognizers.Add( new TapGestureRecognizer() { Command = new Command( () => Command?.Execute( Date ) ) } );

                    // This adds an accessory that was assigned before a parent existed; see the
                    // AccessoryView setter.
                    if ( AccessoryView != null )
                    {
                        Children.Add( AccessoryView );
                    }
                }
            }

            protected override Microsoft.Maui.SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
            {
                // The cell never asks for less than 24 x 24 when the width is unconstrained.
                var minSize = new Microsoft.Maui.Graphics.Size( 24, 24 );
                var preferredSize = new Microsoft.Maui.Graphics.Size( 24, 24 );

                // With a finite width the cell is square, with its height equal to the column
                // width. For example, a 48 wide column gives a 48 x 48 cell.
                if ( !double.IsInfinity( widthConstraint ) )
                {
                    minSize.Width = widthConstraint;
                    minSize.Height = widthConstraint;
                }

                // Space for the accessory is the 4 unit gap plus its measured height. For example,
                // a 48 wide cell with an 8 high dot requests 48 x 60.
                if ( AccessoryView != null )
                {
                    minSize.Height += 4;
                    preferredSize.Height += 4;

                    var accessoryRequest = AccessoryView.Measure( minSize.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins );
                    minSize.Height += accessoryRequest.Request.Height;
                    preferredSize.Height += accessoryRequest.Request.Height;
                }

                return new Microsoft.Maui.SizeRequest( minSize, preferredSize );
            }

            protected override void LayoutChildren( double x, double y, double width, double height )
            {
                var padding = new Microsoft.Maui.Graphics.Rect( x, y, width, height );
                double accessoryHeight = 0;

                // Remove padding for accessory view space.
                if ( AccessoryView != null )
                {
                    var accessoryRequest = AccessoryView.Measure( width, double.PositiveInfinity, MeasureFlags.IncludeMargins );
                    accessoryHeight = accessoryRequest.Request.Height;
                    // The circle area shrinks by the accessory height plus the same 4 unit gap
                    // that OnMeasure added, so the accessory sits below the circle.
                    padding.Height -= accessoryRequest.Request.Height;
                    padding.Height -= 4;
                }

                if ( StyledView != null )
                {
                    // A radius of half the width makes the background a circle only when the
                    // padded area is square, which OnMeasure aims for.
                    StyledView.CornerRadius = padding.Width / 2;
                    StyledView.Layout( padding );
                }

                if ( Label != null )
                {
                    Label.Layout( padding );
                }

                // Align the accessory view to the bottom center.
                if ( accessoryHeight > 0 )
                {
                    // The accessory is placed in the bottom strip of the full cell rectangle, not
                    // the padded one.
                    AccessoryView.Layout( new Microsoft.Maui.Graphics.Rect( x, y + height - accessoryHeight, width, accessoryHeight ) );
                }
            }
        }

        #endregion DayView

        #region Bindable Properties

        /// <summary>
        /// The date property
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create( "Date",
                typeof( DateTime ),
                typeof( MonthCalendar ),
                DateTime.MinValue,
                defaultBindingMode: BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the date. This is also the BindableProperty.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return ( DateTime ) GetValue( DateProperty );
            }
            set
            {
                SetValue( DateProperty, value );
            }
        }

        /// <summary>
        /// The selected date bindable property
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create( "SelectedDate",
                typeof( DateTime ),
                typeof( MonthCalendar ),
                defaultValueCreator: CreateSelectedDateDefaultValue,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: SelectedDatePropertyChanged );

        /// <summary>
        /// Gets or sets the selected date. This is also a BindableProperty.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return ( DateTime ) GetValue( SelectedDateProperty );
            }
            set
            {
                SetValue( SelectedDateProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to hide the adjacent days.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide adjacent days]; otherwise, <c>false</c>.
        /// </value>
        public bool HideAdjacentDays { get; set; }

        /// <summary>
        /// Gets or sets the command to be executed when a date is selected.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public ICommand Command
        {
            get
            {
                return ( ICommand ) GetValue( CommandProperty );
            }
            set
            {
                SetValue( CommandProperty, value );
            }
        }

        /// <summary>
        /// Identifies the <see cref="Command"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create( "Command",
                typeof( ICommand ),
                typeof( MonthCalendar ) );

        /// <summary>
        /// Gets or sets the events.
        /// </summary>
        /// <value>
        /// The events.
        /// </value>
        public ICollection<ICalendarEvent> Events
        {
            get
            {
                return ( ICollection<ICalendarEvent> ) GetValue( EventsProperty );
            }
            set
            {
                SetValue( EventsProperty, value );
            }
        }

        /// <summary>
        /// Identifies the <see cref="Events"/> bindable property.
        /// </summary>
        public static readonly BindableProperty EventsProperty =
            BindableProperty.Create( "Events",
                typeof( ICollection<ICalendarEvent> ),
                typeof( MonthCalendar ) );

        /// <summary>
        /// Sets the start of week day.
        /// </summary>
        public DayOfWeek StartOfWeek { get; set; }

        #endregion Bindable Properties

        #region Properties

        private DateTime _firstVisibleDate;
        /// <summary>
        /// Gets the first visibe date in the calendar.
        /// </summary>
        public DateTime FirstVisibleDate
        {
            get
            {
                return _firstVisibleDate;
            }
            protected set
            {
                OnPropertyChanging( nameof( FirstVisibleDate ) );
                _firstVisibleDate = value;
                OnPropertyChanged( nameof( FirstVisibleDate ) );
            }
        }

        private DateTime _lastVisibleDate;
        /// <summary>
        /// Gets the last visible date in the calendar.
        /// </summary>
        public DateTime LastVisibleDate
        {
            get
            {
                return _lastVisibleDate;
            }
            protected set
            {
                OnPropertyChanging( nameof( LastVisibleDate ) );
                _lastVisibleDate = value;
                OnPropertyChanged( nameof( LastVisibleDate ) );
            }
        }

        /// <summary>
        /// Gets or sets the layout view that contains the day views.
        /// </summary>
        /// <value>
        /// The layout view.
        /// </value>
        protected Grid ContentGrid { get; set; }

        /// <summary>
        /// Gets or sets the accessory view provider. This is used
        /// to allow devices to display additional information on top
        /// of the calendar days, such as a dot to indicate a note
        /// exists for that day.
        /// </summary>
        /// <value>
        /// The layout provider.
        /// </value>
        public ICalendarAccessoryViewProvider AccessoryViewProvider { get; set; }

        /// <summary>
        /// Gets the contained day views.
        /// </summary>
        /// <value>
        /// The contained day views.
        /// </value>
        protected Dictionary<DateTime, DayView> DayViews { get; } = new Dictionary<DateTime, DayView>();

        /// <summary>
        /// Gets or sets the header grid.
        /// </summary>
        /// <value>
        /// The header grid.
        /// </value>
        private Grid _headerGrid;

        /// <summary>
        /// Gets or sets the animate date direction.
        /// </summary>
        /// <value>
        /// The animate date direction.
        /// </value>
        private int? _animateDateDirection;

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthCalendar"/> class.
        /// </summary>
        public MonthCalendar()
        {
            // Setting Date here goes through OnPropertyChanged. That computes the visible range
            // before any view exists, and UpdateContentGrid returns early at that point.
            Date = DateTime.Now;
        }

        /// <summary>
        /// Invoked when the parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The Content null check builds the view only on the first parenting, so re-parenting
            // keeps the existing day views.
            if ( Parent != null && Content == null )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            // Both Events and Date go through this override, and so do the FirstVisibleDate and
            // LastVisibleDate setters, which fall through to base.
            if ( propertyName == nameof( Events ) )
            {
                UpdateAccessoryViews();
            }
            else if ( propertyName == nameof( Date ) )
            {
                // Animate the header sliding left or right, then insert the new one.
                if ( _headerGrid != null )
                {
                    // This assumes the header's parent is the AbsoluteLayout made in SetupView.
                    var layout = ( AbsoluteLayout ) _headerGrid.Parent;
                    var newHeader = GetHeaderView( Date );

                    if ( _animateDateDirection.HasValue )
                    {
                        // The new header starts half a header width to the side of the move. For
                        // example, with a 300 wide header, MoveNext starts it at +150 and slides
                        // the old one to -150.
                        double offset = ( _headerGrid.Width / 2 ) * _animateDateDirection.Value;

                        newHeader.TranslationX = offset;
                        newHeader.Opacity = 0;
                        layout.Add( newHeader, new Microsoft.Maui.Graphics.Rect( 0, 0, 1, 1 ) );

                        Grid oldHeader = _headerGrid;
                        // _headerGrid is switched before the animation runs, so a second month
                        // change during the animation replaces the newest header. The old one is
                        // still removed when its own animation ends.
                        _headerGrid = newHeader;

                        Dispatcher.DispatchAsync( async () =>
                        {
                            // Animate the old header out and the new one in.
                            await Task.WhenAll( new[] {
                                oldHeader.TranslateTo( -offset, 0, 250 ),
                                oldHeader.FadeTo( 0, 250 ),
                                newHeader.TranslateTo( 0, 0, 250 ),
                                newHeader.FadeTo( 1, 250 )
                            });

                            layout.Children.Remove( oldHeader );
                        } );

                        // The direction is used only once. A Date set from a binding or code,
                        // rather than MovePrevious or MoveNext, swaps the header without
                        // animation.
                        _animateDateDirection = default( int? );
                    }
                    else
                    {
                        // The new header is added before the old one is removed, so the toolbar is
                        // never left empty.
                        layout.Add( newHeader, new Microsoft.Maui.Graphics.Rect( 0, 0, 1, 1 ) );
                        layout.Children.Remove( _headerGrid );

                        _headerGrid = newHeader;
                    }
                }

                // Grab the start of range.
                var firstDayOfMonth = new DateTime( Date.Year, Date.Month, 1 );
                // The last day of the month is the day before the first of the next month. For
                // February 2024 that is the 29th.
                var lastDayOfMonth = firstDayOfMonth.AddMonths( 1 ).AddDays( -1 );

                // The visible range is widened to whole weeks, so its length is always a multiple
                // of 7 days.
                FirstVisibleDate = firstDayOfMonth.StartOfWeek( StartOfWeek );
                LastVisibleDate = lastDayOfMonth.EndOfWeek( StartOfWeek );

                UpdateContentGrid();
            }

            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// Sets up the base view.
        /// </summary>
        protected virtual void SetupView()
        {
            var stackView = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };

            // Set the calendar header.
            Content = stackView;

            var toolbarLayout = new StyledBorderView()
                .AddCssClass( "calendar-toolbar rounded", true );
            stackView.Children.Add( toolbarLayout );
            
            var toolbarGrid = new AbsoluteLayout()
            {
                IsClippedToBounds = true,
                MinimumHeightRequest = 32
            }.AddCssClass( "h-48 bg-primary-strong", true );

            if ( !Utilities.ApplicationDetails.UseLegacyStyleMode() )
            {
                toolbarGrid.AddCssClass( "px-8" );
            }

            toolbarLayout.Content = toolbarGrid;

            var headerView = GetHeaderView( Date );
            toolbarGrid.Add( headerView, new Microsoft.Maui.Graphics.Rect( 0, 0, 1, 1 ) );
            _headerGrid = headerView;

            // Setup our content grid.
            ContentGrid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 2,
                Margin = new Thickness( 0, 0 )
            };
            stackView.Add( ContentGrid );

            // Configure the rows.
            ContentGrid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );

            // Setup the day of week titles.
            var days = new[] { "S", "M", "T", "W", "TH", "F", "S" };
            // Columns start at StartOfWeek and wrap past Saturday. For example, starting on Monday
            // gives M T W TH F S S.
            for ( int i = 0, day = StartOfWeek.ConvertToInt(); i < 7; i++, day++ )
            {
                if ( day >= days.Length )
                {
                    day = 0;
                }

                AddDayColumn( days[day], i );
            }

            UpdateContentGrid();
        }

        /// <summary>
        /// Gets the header view.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        protected virtual Grid GetHeaderView( DateTime date )
        {
            var headerGrid = new Grid
            {
                ColumnSpacing = 10,
                VerticalOptions = LayoutOptions.Center
            };

            headerGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            headerGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto ) } );
            headerGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            // Add previous month.
            var previousMonth = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = date.AddMonths( -1 ).ToString( "MMM" )
            }.AddCssClass( "calendar-toolbar-adjacentmonth text-interface-soft callout bold" );
            previousMonth.GestureRecognizers.Add( new TapGestureRecognizer() { Command = new Command( () => MovePrevious() ) } );
            headerGrid.Add( previousMonth, 0, 0 );

            // Add current month.
            var currentMonth = new Label
            {
                Text = date.ToString( "MMMM yyyy" )
            }.AddCssClass( "calendar-toolbar-currentmonth text-primary-soft body bold" );
            headerGrid.Add( currentMonth, 1, 0 );

            // Add next month.
            var nextMonth = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Text = date.AddMonths( 1 ).ToString( "MMM" )
            }.AddCssClass( "calendar-toolbar-adjacentmonth text-interface-soft callout bold" );
            nextMonth.GestureRecognizers.Add( new TapGestureRecognizer() { Command = new Command( () => MoveNext() ) } );
            headerGrid.Add( nextMonth, 2, 0 );

            return headerGrid;
        }

        /// <summary>
        /// Adds a day column for a given column index.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="index">The index.</param>
        protected virtual void AddDayColumn( string title, int index )
        {
            ContentGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            var label = new Label()
            {
                Text = title,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness( 0, 0, 0, 12 )
            }
            .AddCssClass( "calendar-header body bold text-interface-stronger" );

            ContentGrid.Add( label, index, 0 );
        }

        /// <summary>
        /// Updates the content grid after a date is changed.
        /// </summary>
        protected virtual void UpdateContentGrid()
        {
            if ( ContentGrid == null )
            {
                return;
            }

            // Existing cells are sorted by date so they are reused in the same grid order they
            // already occupy. Reused cells keep their grid position, which only matches because
            // dates are visited in order and each cell is re-assigned by position.
            var existingViews = DayViews.OrderBy( v => v.Key).Select( v => v.Value ).ToList();
            int row = 1;
            int column = 0;

            // The dictionary is rebuilt from scratch so its keys always equal the visible range.
            DayViews.Clear();

            // Row 0 holds the weekday titles, so days start at row 1. The column counter is bumped
            // after each day and wraps at 7.
            for ( var date = FirstVisibleDate; date <= LastVisibleDate; date = date.AddDays( 1 ), column++ )
            {
                if ( column >= 7 )
                {
                    column = 0;
                    row++;
                }

                while ( ContentGrid.RowDefinitions.Count <= row )
                {
                    ContentGrid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) } );
                }

                DayView dayView;
                if ( existingViews.Count > 0 )
                {
                    dayView = existingViews[0];
                    existingViews.RemoveAt( 0 );

                    // A reused cell keeps its AccessoryView and Command. Only the date-dependent
                    // state is refreshed here, and the accessory content is refreshed later by
                    // UpdateAccessoryViews.
                    dayView.Date = date;
                    dayView.IsAdjacent = ( date.Month != Date.Month );
                    // SelectedDate is compared to a midnight date, so a selected value with a time
                    // part never matches here.
                    dayView.IsSelected = ( SelectedDate == date );
                }
                else
                {
                    dayView = new DayView()
                    {
                        Date = date,
                        IsAdjacent = ( date.Month != Date.Month ),
                        AccessoryView = AccessoryViewProvider?.CreateAccessoryView( this ),
                        IsSelected = SelectedDate == date,
                        Command = new Command( ( o ) =>
                        {
                            // The stored selection drops the time, but the command still receives
                            // the raw value.
                            SelectedDate = ( ( DateTime ) o ).Date;
                            Command?.Execute( o );
                        } )
                    };

                    ContentGrid.Add( dayView, column, row );
                }

                // Adjacent days are hidden rather than removed, so the grid keeps its full-week
                // shape.
                dayView.IsVisible = !HideAdjacentDays || date.Month == Date.Month;

                DayViews.Add( date, dayView );
            }

            // Clear out any leftover views.
            for ( int i = 0; i < existingViews.Count; i++ )
            {
                ContentGrid.Children.Remove( existingViews[i] );
            }

            // Clear out any extra rows.
            while ( ContentGrid.RowDefinitions.Count > row + 1 )
            {
                ContentGrid.RowDefinitions.RemoveAt( ContentGrid.RowDefinitions.Count - 1 );
            }

            // Update all the accessory views.
            UpdateAccessoryViews();
        }

        /// <summary>
        /// Moves to the previous month.
        /// </summary>
        public void MovePrevious()
        {
            // The direction must be set before Date changes, because the Date change handler reads
            // it and then clears it.
            _animateDateDirection = -1;
            Date = Date.AddMonths( -1 );
        }

        /// <summary>
        /// Moves to the next month.
        /// </summary>
        public void MoveNext()
        {
            _animateDateDirection = 1;
            Date = Date.AddMonths( 1 );
        }

        /// <summary>
        /// Updates the accessory views on all day views.
        /// </summary>
        public void UpdateAccessoryViews()
        {
            foreach ( var dayView in DayViews )
            {
                // This runs even when the provider created no accessory, so the provider receives
                // a null view in that case.
                AccessoryViewProvider?.UpdateAccessoryViewForDate( dayView.Value.AccessoryView, this, dayView.Key );
            }
        }

        /// <summary>
        /// Creates a default value of today for the SelectedDate property.
        /// </summary>
        /// <param name="bindableObject">The bindable object.</param>
        /// <returns></returns>
        private static object CreateSelectedDateDefaultValue( BindableObject bindableObject )
        {
            // The default selection is today with the time stripped, matching the midnight dates
            // used as cell keys.
            return RockDateTime.Now.Date;
        }

        /// <summary>
        /// Handles the property value changes of the SelectedDate.
        /// This keeps our IsSelected in sync.
        /// </summary>
        private static void SelectedDatePropertyChanged( BindableObject bindableObject, object oldValue, object newValue )
        {
            var control = bindableObject as MonthCalendar;

            if ( control != null
                && newValue is DateTime value )
            {
                // The time is dropped so the comparison matches the midnight dates held by the
                // cells.
                var date = value.Date;

                foreach ( var dayViews in control.DayViews.Values )
                {
                    dayViews.IsSelected = ( date == dayViews.Date );
                }
            }
        }
    }
}
