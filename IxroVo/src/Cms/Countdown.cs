/*
 * Shows the time left until a start date as day, hour, minute and second fields separated by a
 * configurable separator, refreshed by a one-second dispatcher timer. When the control first gets
 * a parent with a start date it can resolve, OnParentSet builds the fields, paints the current
 * values and starts the timer. Each tick, TimerElapsed recomputes the remaining span and
 * UpdateCounter writes zero-padded numbers, unit labels and style classes. Once the span reaches
 * zero, ProcessTimerEnd either zeroes the fields or replaces them with CompletedMessage.
 * ShowLabels and SeparatorValue are read only while the fields are built, so they must be set
 * before a parent is assigned.
 */
using System;

using Microsoft.Maui.Dispatching;

namespace IxroVo.Cms
{
    /// <summary>
    /// CountDown Timer that shows the amount of the time remaining until the StartDateTime has arrived.
    /// </summary>
    public partial class Countdown : Microsoft.Maui.Controls.StackLayout
    {
        #region Fields

        #region UI Control Fields

        /// <summary>
        /// Value labels are kept as fields because UpdateCounter and ProcessTimerEnd rewrite their
        /// text after they have been placed inside the field stacks.
        /// </summary>
        private Microsoft.Maui.Controls.Label _lblDayValue = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblHourValue = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblMinuteValue = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblSecondValue = new Microsoft.Maui.Controls.Label();

        /// <summary>
        /// Unit-name labels get new text on every update, but they appear on screen only if
        /// ShowLabels was true when the fields were built.
        /// </summary>
        private Microsoft.Maui.Controls.Label _lblDayLabel = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblHourLabel = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblMinuteLabel = new Microsoft.Maui.Controls.Label();
        private Microsoft.Maui.Controls.Label _lblSecondLabel = new Microsoft.Maui.Controls.Label();

        #endregion

        // Local instance of some of the Block Setting Guids for configuring the countdown
        private static readonly Guid FIELD_DAY_LABEL = new Guid( "594693EA-4A50-AFB6-434A-169AA759AC18" );
        private static readonly Guid FIELD_DAY_VALUE = new Guid( "A9B4887B-671E-2F8E-4715-E0107919A178" );

        /// <summary>
        /// Holds the span from the latest tick, so the posted UI update reads the value computed on
        /// that tick.
        /// </summary>
        private TimeSpan _dateDiff;
        /// <summary>
        /// Stays null until a start date resolves. Once it has a value, later parent changes return
        /// early, so the fields are not rebuilt and no second timer starts.
        /// </summary>
        private DateTime? _startDate = null;

        /// <summary>
        /// The numeric value of each member is the row index into unitLabels, so the two must stay
        /// in the same order.
        /// </summary>
        enum CountdownUnit
        {
            Day,
            Hour,
            Minute,
            Second
        }

        /// <summary>
        /// Column 0 holds the full unit name and column 1 the abbreviation; SetFieldLabel picks the
        /// column from AbbreviateLabels.
        /// </summary>
        string[,] unitLabels = {
            { "Day", "Day" },
            { "Hour", "Hr" },
            { "Minute", "Min" },
            { "Second", "Sec" }
        };

        #endregion

        /// <summary>
        /// The property is typed as object so that it accepts either a DateTime or a string;
        /// GetStartDate handles both.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty StartDateTimeProperty
            = Microsoft.Maui.Controls.BindableProperty.Create( "StartDateTime", typeof( object ), typeof( Countdown ), null, Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// This is read only until a start date resolves; after that, new values do not change the
        /// running countdown.
        /// </summary>
        public object StartDateTime
        {
            get => GetValue( StartDateTimeProperty );
            set => SetValue( StartDateTimeProperty, value );
        }

        /// <summary>
        /// When false, BuildTimeField leaves the unit labels out of each field stack.
        /// </summary>
        public bool ShowLabels
        {
            get;
            set;
        } = true;

        /// <summary>
        /// This is read on every label update, so a change shows up on the next tick.
        /// </summary>
        public bool AbbreviateLabels
        {
            get;
            set;
        } = true;

        /// <summary>
        /// The text is copied into each separator label when it is built.
        /// </summary>
        public string SeparatorValue
        {
            get;
            set;
        } = ":";

        /// <summary>
        /// An empty string, the default, keeps the zeroed counter after completion. A non-empty
        /// string is shown in a label, and a View is added as is; for any other type the fields are
        /// cleared and nothing takes their place.
        /// </summary>
        public object CompletedMessage { get; set; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Countdown"/> class.
        /// </summary>
        public Countdown()
        {
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( _startDate.HasValue )
                return;

            // Set the CSS Class
            this.AddCssClass( "countdown" );

            this.Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal;

            // If StartDateTime cannot be resolved, nothing is built and no timer starts; the next
            // parent change tries again.
            _startDate = GetStartDate();

            // The entity to evaluate doesn't exist
            if ( !_startDate.HasValue )
                return;

            //
            // Build the time remaining counter
            //
            Children.Add( BuildTimeField( _lblDayValue, _lblDayLabel, "day" ) );
            // Fields and separators alternate, giving seven children in the order day, separator,
            // hour, separator, minute, separator, second. The counter is painted once straight
            // away because the first tick only comes a second later.
            Children.Add( BuildSeparator() );
            Children.Add( BuildTimeField( _lblHourValue, _lblHourLabel, "hour" ) );
            Children.Add( BuildSeparator() );
            Children.Add( BuildTimeField( _lblMinuteValue, _lblMinuteLabel, "minute" ) );
            Children.Add( BuildSeparator() );
            Children.Add( BuildTimeField( _lblSecondValue, _lblSecondLabel, "second" ) );

            // Set the labels to show time now
            UpdateCounter( _startDate.Value.Subtract( DateTime.Now ) );

            // Create a timer that updates the counter every second.
            Dispatcher.StartTimer( TimeSpan.FromSeconds( 1 ), TimerElapsed );
        }

        #region Private

        /// <summary>
        /// Called when [timer elapsed].
        /// </summary>
        private bool TimerElapsed()
        {
            // The span is recomputed from DateTime.Now rather than decremented, so late ticks do
            // not add up to drift. For example, a start 90 seconds away shows 00 00 01 30.
            _dateDiff = _startDate.Value.Subtract( DateTime.Now );

            // exit the timer when the date has arrived
            if ( _dateDiff.TotalSeconds <= 0 )
            {
                // Returning false stops the dispatcher timer; returning true below keeps it
                // repeating.
                ProcessTimerEnd();
                return false;
            }

            // The label writes are posted to the main thread.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () =>
            {
                UpdateCounter( _dateDiff );
            } );

            return true;
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Days is the whole-day count, while the
        /// other components run only to their unit limit; 1 day 2 h 3 m 4 s becomes 01 Day, 02 Hrs,
        /// 03 Mins, 04 Secs when labels are abbreviated.
        /// </summary>
        private void UpdateCounter( TimeSpan _dateDiff )
        {
            _lblDayValue.Text = SetFieldValue( _dateDiff.Days );
            _lblDayLabel.Text = SetFieldLabel( CountdownUnit.Day, _dateDiff.Days );

            _lblHourValue.Text = SetFieldValue( _dateDiff.Hours );
            _lblHourLabel.Text = SetFieldLabel( CountdownUnit.Hour, _dateDiff.Hours );

            _lblMinuteValue.Text = SetFieldValue( _dateDiff.Minutes );
            _lblMinuteLabel.Text = SetFieldLabel( CountdownUnit.Minute, _dateDiff.Minutes );

            _lblSecondValue.Text = SetFieldValue( _dateDiff.Seconds );
            _lblSecondLabel.Text = SetFieldLabel( CountdownUnit.Second, _dateDiff.Seconds );

            // Classes are added cumulatively as thresholds pass. For example, 0 d 0 h 10 m adds
            // less-than-day, less-than-hour and less-than-15-min but not less-than-5-min. Only the
            // minutes component is compared, so 15 m 40 s already counts as 15 or less.
            if ( _dateDiff.Days == 0 )
            {
                this.AddCssClass( "less-than-day" );

                if ( _dateDiff.Hours == 0 )
                {
                    this.AddCssClass( "less-than-hour" );

                    if ( _dateDiff.Minutes <= 15 )
                    {
                        this.AddCssClass( "less-than-15-min" );

                        if ( _dateDiff.Minutes <= 5 )
                        {
                            this.AddCssClass( "less-than-5-min" );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <returns></returns>
        private DateTime? GetStartDate()
        {
            // A DateTime is used directly and a string goes through AsDateTime; any other value,
            // including null, gives null, so no counter is built.
            if ( StartDateTime is DateTime )
            {
                return ( DateTime ) StartDateTime;
            }
            else if ( StartDateTime is string )
            {
                return ( ( string ) StartDateTime ).AsDateTime();
            }

            return null;
        }

        /// <summary>
        /// Processes the timer end.
        /// </summary>
        private void ProcessTimerEnd()
        {
            // The completion class is added in both branches below.
            this.AddCssClass( "countdown-complete" );

            // Zero is not 1, so every label takes the plural, for example Days, Hrs, Mins and Secs
            // when abbreviated.
            if ( CompletedMessage is string
                 &&
                 CompletedMessage.ToString() == string.Empty )
            {
                _lblDayValue.Text = "00";
                _lblDayLabel.Text = SetFieldLabel( CountdownUnit.Day, 0 );

                _lblHourValue.Text = "00";
                _lblHourLabel.Text = SetFieldLabel( CountdownUnit.Hour, 0 );

                _lblMinuteValue.Text = "00";
                _lblMinuteLabel.Text = SetFieldLabel( CountdownUnit.Minute, 0 );

                _lblSecondValue.Text = "00";
                _lblSecondLabel.Text = SetFieldLabel( CountdownUnit.Second, 0 );
                return;
            }
            else
            {

                // Clear out countdown
                Children.Clear();

                // if the custom message  is a string, show a label with the text in it.
                if ( CompletedMessage is string )
                {
                    // Children were cleared just above, so the message label replaces the whole
                    // counter.
                    Microsoft.Maui.Controls.Label lblMessage = new Microsoft.Maui.Controls.Label();
                    lblMessage.AddCssClass( "countdown-complete-message" );
                    lblMessage.Text = ( string ) CompletedMessage;

                    Children.Add( lblMessage );
                }
                else if ( CompletedMessage is Microsoft.Maui.Controls.View )
                {
                    // Any other CompletedMessage type leaves the control with no children.
                    Children.Add( ( Microsoft.Maui.Controls.View ) CompletedMessage );
                }
            }
        }

        private string SetFieldValue( int value )
        {
            // Pads to at least two digits: 5 gives "05", 42 stays "42" and 123 days stays "123".
            return ( value >= 10 ) ? value.ToString() : "0" + value.ToString();
        }

        /// <summary>
        /// Gives the unit name, short when AbbreviateLabels is set, with an "s" unless the value is 1.
        /// </summary>
        private string SetFieldLabel( CountdownUnit unit, int value )
        {
            // The unit selects the row and AbbreviateLabels selects the column. For example,
            // Minute with abbreviation on gives "Min", which becomes "Mins" for 0 or 2.
            var label = unitLabels[( int ) unit, AbbreviateLabels ? 1 : 0];

            return value == 1 ? label : label + "s";
        }

        /// <summary>
        /// Builds the field (stacked labels for days, hours, minutes, and/or seconds.
        /// </summary>
        /// <returns></returns>
        private Microsoft.Maui.Controls.StackLayout BuildTimeField( Microsoft.Maui.Controls.Label lblUnitValue, Microsoft.Maui.Controls.Label lblUnitLabel, string cssClassName )
        {
            // Each field is a vertical stack with the value above the optional label. It gets the
            // shared "countdown-field" class plus the unit name, such as "hour", for per-unit
            // styling.
            Microsoft.Maui.Controls.StackLayout sl = new Microsoft.Maui.Controls.StackLayout();
            sl.AddCssClass( "countdown-field" );
            sl.AddCssClass( cssClassName );
            sl.Spacing = 0;

            lblUnitValue.AddCssClass( "countdown-field-value" );
            lblUnitValue.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand;

            sl.Children.Add( lblUnitValue );

            // With labels off, the label is never added, although UpdateCounter still sets its
            // text.
            if ( ShowLabels )
            {
                lblUnitLabel.AddCssClass( "countdown-field-label" );
                lblUnitLabel.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand;

                sl.Children.Add( lblUnitLabel );
            }

            return sl;
        }

        /// <summary>
        /// OnParentSet calls this three times, and each call creates a separate stack.
        /// </summary>
        private Microsoft.Maui.Controls.StackLayout BuildSeparator()
        {
            Microsoft.Maui.Controls.StackLayout stackSeparator = new Microsoft.Maui.Controls.StackLayout();
            stackSeparator.AddCssClass( "countdown-separator" );
            stackSeparator.Spacing = 0;

            Microsoft.Maui.Controls.Label labelSeparatorValue = new Microsoft.Maui.Controls.Label();
            labelSeparatorValue.AddCssClass( "countdown-separator-value" );
            labelSeparatorValue.Text = SeparatorValue;

            stackSeparator.Children.Add( labelSeparatorValue );

            return stackSeparator;
        }

        #endregion
    }
}
