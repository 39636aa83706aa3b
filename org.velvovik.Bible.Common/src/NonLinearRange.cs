using System;
using System.Collections.Generic;
using System.Linq;
using org.velvovik.Bible.Common.Internals;

namespace org.velvovik.Bible.Common
{
    /// <summary>
    /// A range object that allows for non-contiguous sets of numbers.
    /// </summary>
    public class NonLinearRange : IEnumerable<int>
    {
        #region Internal Properties

        /// <summary>
        /// Kept sorted by start value after construction, and no two entries overlap.
        /// </summary>
        private readonly List<Range> _ranges;

        #endregion

        #region Constructors

        /// <summary>
        /// A helper constructor for the parsing of a string.
        /// </summary>
        /// <param name="range">The string to be parsed.</param>
        /// <exception cref="ArgumentOutOfRangeException">If the string is improperly formatted.</exception>
        public NonLinearRange(string range)
        {
            // Only the exact empty string gives an empty range; whitespace alone falls through and
            // throws as an empty component.
            if (range == string.Empty)
            {
                _ranges = new List<Range>();
            }
            else
            {
                // Every comma must separate values, so "1,,3" or a trailing comma throws rather
                // than being skipped.
                var components = range.Split( ',' );

                var outputRanges = new List<Range>();
                foreach (var component in components)
                {
                    var start = component.Trim();
                    int startValue;
                    int endValue;

                    if (start == string.Empty)
                    {
                        throw new ArgumentOutOfRangeException( "range", $"Invalid empty range specification in '{range}'." );
                    }

                    // A component with more than one dash, such as "1-2-3", is rejected by the
                    // length check below.
                    if (start.Contains( '-' ))
                    {
                        var bits = start.Split( '-' );
                        if (bits.Length != 2)
                        {
                            throw new ArgumentOutOfRangeException( "range", $"Invalid range specification in '{range}'." );
                        }
                        else if (!int.TryParse( bits[0].Trim(), out startValue ))
                        {
                            throw new ArgumentOutOfRangeException( "range", $"Non integer value found in '{range}'" );
                        }
                        else if (!int.TryParse( bits[1].Trim(), out endValue ))
                        {
                            throw new ArgumentOutOfRangeException( "range", $"Non integer value found in '{range}'" );
                        }
                    }
                    else if (!int.TryParse( start, out endValue ))
                    {
                        throw new ArgumentOutOfRangeException( "range", $"Non integer value found in '{range}'" );
                    }
                    else
                    {
                        // A single number is stored as a range whose start and end are equal, e.g.
                        // "5" becomes 5..5.
                        startValue = endValue;
                    }

                    // The check runs before sorting, against every earlier component, so "5-8,1-6"
                    // is caught even though the second range comes first.
                    if (outputRanges.Any( a => DoesRangeOverlap( a, startValue, endValue ) ))
                    {
                        throw new ArgumentOutOfRangeException( "range", $"Overlapping values found in '{range}'" );
                    }
                    outputRanges.Add( new Range( startValue, endValue ) );
                }

                // Ensure that all the ranges are in ascending order
                _ranges = outputRanges.OrderBy( a => a.Start.Value ).ToList();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Ranges from this parser never set IsFromEnd, so only the last branch applies to them;
        /// the others treat a from-end bound as open-ended.
        /// </summary>
        private static bool DoesRangeOverlap(Range range, int startValue, int endValue)
        {
            if (range.Start.IsFromEnd && range.End.IsFromEnd)
            {
                return true;
            }
            else if (range.Start.IsFromEnd)
            {
                if (startValue <= range.End.Value || endValue <= range.End.Value)
                {
                    return true;
                }
            }
            else if (range.End.IsFromEnd)
            {
                if (startValue >= range.Start.Value || endValue >= range.Start.Value)
                {
                    return true;
                }
            }
            else
            {
                // The three tests cover the new start inside, the new end inside, and the new
                // range enclosing the old one; "1-3" against "3-5" overlaps at 3.
                if (startValue >= range.Start.Value && startValue <= range.End.Value)
                {
                    return true;
                }
                else if (endValue >= range.Start.Value && endValue <= range.End.Value)
                {
                    return true;
                }
                else if (startValue <= range.Start.Value && endValue >= range.End.Value)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if this range has no values associated with it.
        /// </summary>
        /// <returns>true if the range is empty, otherwise false.</returns>
        public bool IsEmpty()
        {
            return _ranges.Count == 0;
        }

        /// <summary>
        /// Determines if this range is just a single value.
        /// </summary>
        /// <returns>true if the range holds exactly one value, otherwise false.</returns>
        public bool IsSingleValue()
        {
            // Ranges built from a reversed pair like "5-3" are not single values and enumerate
            // nothing.
            return _ranges.Count == 1 &&
                !_ranges[0].Start.IsFromEnd &&
                !_ranges[0].End.IsFromEnd &&
                _ranges[0].Start.Value == _ranges[0].End.Value;
        }

        /// <summary>
        /// Performs a validation to ensure the values are within a specified range.
        /// </summary>
        /// <param name="minimumValue">The minimum allowed value.</param>
        /// <param name="maximumValue">The maximum allowed value.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public bool ValidateMinMaxRange(int? minimumValue, int? maximumValue)
        {
            foreach (var range in _ranges)
            {
                if (minimumValue.HasValue)
                {
                    // Both ends are checked because a reversed range such as "9-2" may have either
                    // end as the smaller value.
                    if (range.Start.Value < minimumValue.Value ||
                        range.End.Value < minimumValue.Value )
                    {
                        return false;
                    }
                }

                if (maximumValue.HasValue)
                {
                    if (range.Start.Value > maximumValue.Value ||
                        range.End.Value > maximumValue.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// Returns an enumeration of all valid values in the range.
        /// </summary>
        /// <returns>An enumeration of all valid values in the range.</returns>
        public IEnumerator<int> GetEnumerator()
        {
            foreach (var range in _ranges)
            {
                // Bounds are inclusive, so "1-3,7" yields 1, 2, 3, 7 in ascending order of range
                // start.
                for (var i = range.Start.Value; i <= range.End.Value; i++)
                {
                    yield return i;
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Gets a canonical string version of the range.
        /// </summary>
        /// <returns>A string representing of the comma-demimited list.</returns>
        public override string ToString()
        {
            if (_ranges.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                var output = string.Empty;
                foreach (var range in _ranges)
                {
                    if (output != string.Empty)
                    {
                        output += ",";
                    }

                    // Output uses no spaces, so "3 - 5 , 1" prints as "1,3-5" after sorting.
                    if (range.Start.Value == range.End.Value)
                    {
                        output += range.Start.Value.ToString();
                    }
                    else
                    {
                        output += $"{range.Start.Value}-{range.End.Value}";
                    }
                }
                return output;
            }
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// A common empty value object.
        /// </summary>
        public static NonLinearRange Empty = new NonLinearRange( string.Empty );

        #endregion

    }
}
