using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Provides a counter for tracking a series of integer values within a range.  This class will dynamically grow the boundaries of the internal buffer as needed, and provide helper functions for data conversions.
    /// </summary>
    public class PeriodCounter
    {
        #region Constants

        /// <summary>
        /// The number of historical slots to allocate at the same time when the internal buffer needs to grow.
        /// </summary>
        private const int GrowByCount = 100;

        /// <summary>
        /// Refers to the absolute maximum size of a counter.  Currently equal to one day worth of milliseconds.
        /// </summary>
        internal const int AbsoluteMaximumLength = 86400000;

        #endregion

        #region Fields

        /// <summary>
        /// The bottom limit of any values that are stored in the history slots.  This is used to constrain the values that are stored internally.
        /// </summary>
        private ushort _minimumPeriodValue = 0;

        /// <summary>
        /// The upper limit of values that are stored in the history slots.  This is used to constrain the values that are stored internally.
        /// </summary>
        private ushort _maximumPeriodValue = ushort.MaxValue;

        /// <summary>
        /// The array of data points that are currently being tracked.
        /// </summary>
        private ushort[] _periods;

        /// <summary>
        /// The number of history slots that are currently in use.
        /// </summary>
        private int _numberOfPeriodsUsed;

        /// <summary>
        /// True if the counter has been sealed and should not dynamically grow as it would exceed the count of. Otherwise false.
        /// </summary>
        private readonly bool _isSealed;

        #endregion

        #region Properties

        /// <summary>
        /// The minimum value that can tracked by this counter.  Any values passed into the counter that are below this value
        /// will be set to this value.
        /// </summary>
        public ushort MinimumPeriodValue
        {
            // Getter and setter share one field. The setter also rewrites every stored slot into
            // range, so the order of assigning MinimumPeriodValue and MaximumPeriodValue matters.
            get => _minimumPeriodValue;
            set
            {
                // Narrowing the bound clamps existing slots for good. Widening it again later does
                // not bring back the values that were clipped.
                _minimumPeriodValue = value;
                EnsureValuesAreConstrained();
            }
        }

        /// <summary>
        /// The maximum value that can tracked by this counter.  Any values passed into the counter that are above this value
        /// will be set to this value.
        /// </summary>
        public ushort MaximumPeriodValue
        {
            // Same clamping rule as MinimumPeriodValue. Lowering it, for example from 20 to 9,
            // turns every stored 12 into 9.
            get => _maximumPeriodValue;
            set
            {
                _maximumPeriodValue = value;
                EnsureValuesAreConstrained();
            }
        }

        /// <summary>
        /// <para>
        /// Indicates the number of historical data points that are being tracked.  If the counter is allowed
        /// to grow then this value could exceed the initial capacity provided when instantiating.
        /// </para>
        /// </summary>
        public int Length => _numberOfPeriodsUsed;

        /// <summary>
        /// Provides access to the periods directly.
        /// </summary>
        /// <param name="position">The position to get or set the period count for.</param>
        /// <returns>The period value that matches the requested <paramref name="position"/>.</returns>
        public ushort this[int position]
        {
            // Reads never grow the counter, but writes through the indexer can, because they go
            // through SetPeriodValue.
            get => GetPeriodValue( position );
            set => SetPeriodValue( position, value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodCounter"/> class. No initial values are populated and grow is enabled.
        /// </summary>
        public PeriodCounter() : this( 0, true )
        {
        }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="PeriodCounter"/> class using the specified size of historical slots. Initial values are set to zero. Grow is
        /// disabled so any calls that exceed the size specified in this constructor will fail.
        /// </para>
        /// <remarks>
        /// If, with a call to increment, a value is accessed above the level of the <paramref name="size"/> provided, a <see cref="IndexOutOfRangeException"/> error will be raised.
        /// </remarks>
        /// </summary>
        /// <param name="size">The number of history slots to initialize with. This will be the value that <see cref="Length"/> returns.</param>
        public PeriodCounter( int size ) : this( size, false )
        {
        }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="PeriodCounter"/> class using the specified size of historical slots. Initial values are set to zero.
        /// </para>
        /// <remarks>
        /// If <paramref name="canGrow"/> enabled and, with a call to increment, a value is accessed above the level of the <paramref name="size"/> provided, the size of the counter will grow
        /// to accomodate the new value.
        /// </remarks>
        /// </summary>
        /// <param name="size">The number of history slots to initialize with. This will be the value that <see cref="Length"/> returns if <paramref name="canGrow"/> is false.</param>
        /// <param name="canGrow">True if this counter can be grown; otherwise false.</param>
        public PeriodCounter( int size, bool canGrow )
        {
            // A size of 0 gives an empty buffer. The first growth then sizes up from zero in steps
            // of GrowByCount.
            _periods = new ushort[size];
            _numberOfPeriodsUsed = size;
            _isSealed = !canGrow;
        }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="PeriodCounter"/> class using the specified initial values. Grow
        /// is disabled so the counter will accept any position up to the end of the provided <paramref name="periods" />.
        /// </para>
        /// <remarks>
        /// If, with a call to increment, a value is accessed above the provided <paramref name="periods" />, a <see cref="IndexOutOfRangeException"/> error will be raised.
        /// </remarks>
        /// </summary>
        /// <param name="periods">The initial history values that will be used by this counter.</param>
        public PeriodCounter( ushort[] periods ) : this( periods, false )
        {
        }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="PeriodCounter"/> class using the specified initial values.
        /// </para>
        /// <remarks>
        /// If <paramref name="canGrow"/> enabled and, with a call to increment, a value is accessed above the provided <paramref name="periods" />, the size of the counter will grow
        /// to accomodate the new value.
        /// </remarks>
        /// </summary>
        /// <param name="periods">The initial history values that will be used by this counter.</param>
        /// <param name="canGrow">True if this counter can be grown; otherwise false.</param>
        public PeriodCounter( ushort[] periods, bool canGrow )
        {
            // The input is copied, so later changes to the caller's array do not reach this
            // counter.
            _periods = new ushort[periods.Length];
            Array.Copy( periods, _periods, _periods.Length );
            _numberOfPeriodsUsed = periods.Length;
            _isSealed = !canGrow;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Attempts to interpret the provided <paramref name="source"/> string as a single digit run length encoded string. This only works if the
        /// length of the runs is less than 10 (which means a maximum value of 9).
        /// </summary>
        /// <param name="source">The source string to be converted.</param>
        /// <param name="canGrow">If true then allows the counter to grow; otherwise the counter will be sealed.</param>
        /// <param name="counter">An instance of <see cref="PeriodCounter"/> that will be populated with the converted data if successful.</param>
        /// <returns>True if the conversion was successful; otherwise false.</returns>
        public static bool TryParseSingleDigitRunLengthEncoding( string source, bool canGrow, out PeriodCounter counter )
        {
            counter = null;

            if ( source == null )
            {
                throw new ArgumentNullException( nameof( source ) );
            }

            // An empty source splits into one empty run. That run fails to parse, so empty input
            // returns false rather than an empty counter.
            var runs = source.Split( ',' );

            // First loop through all the runs and verify they are in the single digit format
            if ( runs.Any( a => !uint.TryParse( a, out var number ) || number < 10 ) )
            {
                // The number < 10 test rejects runs with no length digit, such as "5" or "05",
                // since each run needs at least a length and a value.
                return false;
            }

            // The last digit is the value and all the digits before it are the length. For
            // example, "123" is 12 slots of 3 and "40" is 4 slots of 0.
            var decodedRuns = runs.Select( a => new
            {
                Length = a.Substring( 0, a.Length - 1 ).AsInteger(),
                Value = a.Substring( a.Length - 1 ).AsInteger()
            } );

            // Total slots is the sum of all run lengths. For example, "32,11" gives 3 + 1 = 4
            // slots holding 2,2,2,1.
            var periods = new ushort[decodedRuns.Sum( a => a.Length )];
            var position = 0;

            foreach ( var run in decodedRuns )
            {
                for ( var i = 0; i < run.Length; i++ )
                {
                    periods[position] = ( ushort ) run.Value;
                    position++;
                }
            }

            // The initializer runs after the constructor, so the 0..9 bounds are checked against
            // the decoded data. Decoded values are single digits, so nothing gets clamped.
            counter = new PeriodCounter( periods, canGrow )
            {
                MinimumPeriodValue = 0,
                MaximumPeriodValue = 9
            };

            return true;
        }

        /// <summary>
        /// Attempts to interpret the provided <paramref name="source"/> string as a single digit run length encoded string. This only works if the
        /// length of the runs is less than 10 (which means a maximum value of 9).
        /// </summary>
        /// <param name="source">The source string to be converted.</param>
        /// <param name="canGrow">If true then allows the counter to grow; otherwise the counter will be sealed.</param>
        public static PeriodCounter ParseSingleDigitRunLengthEncoding( string source, bool canGrow )
        {
            // A null source still throws ArgumentNullException from the Try method. Only a
            // malformed string becomes ArgumentException here.
            if ( !TryParseSingleDigitRunLengthEncoding( source, canGrow, out var counter ) )
            {
                throw new ArgumentException( "Invalid run length encoded string.", nameof( source ) );
            }

            return counter;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Increments the period count for the specified position.
        /// </summary>
        /// <param name="position">The position that should be incremented.</param>
        public void IncrementPeriod( int position )
        {
            // Growth, if allowed, happens before the slot is read. A negative position skips
            // growth and fails on the array index instead.
            EnsurePeriodPosition( position );

            var currentValue = _periods[position];

            // Increments saturate at MaximumPeriodValue, so repeated calls never wrap the ushort.
            if ( currentValue < MaximumPeriodValue )
            {
                currentValue++;

                _periods[position] = currentValue;
            }
        }

        /// <summary>
        /// Decrements the period count for the specified position. If the new value would exceed <see cref="MinimumPeriodValue"/> it will
        /// be constrained to that.
        /// </summary>
        /// <param name="position">The position that should be decremented.</param>
        public void DecrementPeriod( int position )
        {
            EnsurePeriodPosition( position );

            var currentValue = _periods[position];

            // Decrements stop at MinimumPeriodValue. Because that is never below 0, the ushort
            // cannot wrap to 65535.
            if ( currentValue > MinimumPeriodValue )
            {
                currentValue--;

                _periods[position] = currentValue;
            }
        }

        /// <summary>
        /// Sets the period count for the specified position. The new value must fall between <see cref="MinimumPeriodValue"/> and <see cref="MaximumPeriodValue"/>.
        /// </summary>
        /// <param name="position">The position to be set.</param>
        /// <param name="value">The value it should be set to.</param>
        public void SetPeriodValue( int position, ushort value )
        {
            // The range check comes before EnsurePeriodPosition, so a rejected value never grows
            // the counter.
            if ( value < MinimumPeriodValue || value > MaximumPeriodValue )
            {
                throw new ArgumentOutOfRangeException( nameof( value ), "Value does not fall within allowed range." );
            }

            EnsurePeriodPosition( position );

            _periods[position] = value;
        }

        /// <summary>
        /// Gets the current period count for the specified position.
        /// </summary>
        /// <param name="position">The position whose count is to be returned.</param>
        /// <returns>The current count at this position.</returns>
        public ushort GetPeriodValue( int position )
        {
            // Unlike writes, reads never grow the counter. A position at or past Length always
            // throws.
            if ( position < 0 || position >= Length )
            {
                throw new IndexOutOfRangeException( "Index value must fall between 0 and the size of the counter." );
            }

            return _periods[position];
        }

        /// <summary>
        /// Gets all the period counts as a simple array.
        /// </summary>
        /// <returns>An array that represents the current values of this counter.</returns>
        public ushort[] GetPeriods()
        {
            // After growth the buffer can be longer than Length, so only the used slots are
            // copied.
            var result = new ushort[_numberOfPeriodsUsed];

            Array.Copy( _periods, result, _numberOfPeriodsUsed );

            return result;
        }

        /// <summary>
        /// Returns the position of the first occurrence of the specified value. If no slot contains the value a value of -1 is returned.
        /// </summary>
        /// <param name="value">The value whose position is to be returned.</param>
        /// <returns>The position of the first occurrence of the value or -1 if not found.</returns>
        public int IndexOf( ushort value )
        {
            return IndexOf( value, 0 );
        }

        /// <summary>
        /// <para>
        /// Returns the position of the first occurrence of the specified value that stars at the specified search position.
        /// If no slot contains the value a value of -1 is returned.
        /// </para>
        /// <remarks>
        /// Note that this counter supports expand and <see cref="Length"/> is the override that determines the size of the used slot buffer. This means that
        /// you must be careful if your counter has a default value and you are looking for non-default values. Passing in the default
        /// value would yield results that you are looking for.
        /// </remarks>
        /// </summary>
        /// <param name="value">The value whose position is to be returned.</param>
        /// <param name="startIndex">The position to begin the search at.</param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException">Will be raised if the starting position falls outside the range of 0 and <see cref="Length"/>.</exception>
        public int IndexOf( ushort value, int startIndex )
        {
            // A startIndex equal to Length is allowed and simply returns -1.
            if ( startIndex < 0 || startIndex > Length )
            {
                throw new IndexOutOfRangeException( $"{nameof( startIndex )} must be between 0 and length of counter." );
            }

            for ( int i = startIndex; i < Length; i++ )
            {
                if ( _periods[i] == value )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Converts the internal state of this counter to its run encoded (RLE) string representation.
        /// </summary>
        /// <returns>A string containing the RLE encoded representation of this counter.</returns>
        public string ToSingleDigitRunLengthEncoding()
        {
            // An empty counter encodes to an empty string, which
            // TryParseSingleDigitRunLengthEncoding returns false for.
            if ( Length == 0 )
            {
                return string.Empty;
            }

            var p = 0;
            var runs = new List<string>();

            // This collapses adjacent equal values. For example, 0,0,0,5,5 becomes "30,25".
            do
            {
                var value = _periods[p++];
                int count = 1;

                // The inner loop keeps advancing p, so the next outer pass starts at the first
                // slot that differs.
                for ( ; p < Length; p++ )
                {
                    if ( value != _periods[p] )
                    {
                        break;
                    }

                    count++;
                }

                // Limit value to 9. This isn't a strict requirement but we want to
                // make sure that the run has a consistent pattern. A run is in the
                // format of <length><value>
                value = Math.Min( value, ( ushort ) 9 );

                // Counts are not limited, so 12 zeros give "120", a two-digit length that the
                // parser reads back correctly. Values above 9 become 9, so they do not survive a
                // round trip.
                runs.Add( $"{count}{value}" );
            } while ( p < Length );

            return runs.JoinStrings( "," );
        }

        /// <summary>
        /// Returns a simple concatenated string representation of the periods.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // When the buffer is exactly full it is joined directly, which avoids wrapping it in a
            // segment.
            IEnumerable<ushort> toString = ( Length == _periods.Length ) ? _periods : new ArraySegment<ushort>( _periods, 0, Length );
            return string.Join( ",", toString );
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Ensures that all non-zero historical values stay within the constraints of <see cref="MinimumPeriodValue"/> and <see cref="MaximumPeriodValue"/>.  This is called internally
        /// whenever the currently allowed values are modified to keep the data internal to this class consistent.
        /// </summary>
        private void EnsureValuesAreConstrained()
        {
            //
            // Ensure we don't have any values outside the allowed boundaries.
            //
            for ( int i = 0; i < _numberOfPeriodsUsed; i++ )
            {
                // Every used slot is checked here, zeros included. A zero is raised to the minimum
                // when the minimum is above zero.
                if ( _periods[i] < MinimumPeriodValue )
                {
                    _periods[i] = MinimumPeriodValue;
                }
                else if ( _periods[i] > MaximumPeriodValue )
                {
                    _periods[i] = MaximumPeriodValue;
                }
            }
        }

        /// <summary>
        /// Ensures that period counter has an allocated slot at the specified historical position. If the position is beyond the maximum allowable slots (i.e. a day's worth of milliseconds), an error will be generated.
        /// </summary>
        /// <param name="position">The position that is to be validated.</param>
        private void EnsurePeriodPosition( int position )
        {
            // If the position is already within the currently allocated memory bounds then we are done, no adjustments are needed.
            if ( position < _numberOfPeriodsUsed )
            {
                // Every position below Length is already backed by the buffer.
                return;
            }

            // Create a new, larger set of history slots.
            if ( _isSealed )
            {
                // A sealed counter never grows, so any write at or past Length throws.
                throw new IndexOutOfRangeException( "Position is out of range and counter cannot grow." );
            }

            // Positions are capped at 86,400,000 regardless of how much growth is allowed.
            if ( position >= AbsoluteMaximumLength )
            {
                throw new IndexOutOfRangeException( "Position is beyond absolute maximum length." );
            }

            // The buffer grows in steps of 100 past its current capacity. For example, capacity
            // 100 and position 350 tries 200, 300, then 400, and settles on 400.
            int newLength = _periods.Length + GrowByCount;

            // Calculate how many chunks we need to add to extend to this position
            while ( newLength <= position )
            {
                newLength += GrowByCount;
            }

            // Allocate a new array of values
            var newHistory = new ushort[newLength];

            // Copy all the existing valid values into the new array.
            Array.Copy( _periods, newHistory, _numberOfPeriodsUsed );

            // Populate the rest of the values from the number of valid slots up to the desired position with the default value.
            if ( MinimumPeriodValue > 0 )
            {
                // The gap between the old Length and the new position is filled with the minimum.
                // With a zero minimum the new array's defaults already match.
                for ( int i = _numberOfPeriodsUsed; i <= position; i++ )
                {
                    newHistory[i] = MinimumPeriodValue;
                }
            }

            // Re-assign the buffer to the new one.
            _periods = newHistory;

            // Set the number of valid entries to the new request position.
            _numberOfPeriodsUsed = position + 1;
        }

        #endregion
    }
}
