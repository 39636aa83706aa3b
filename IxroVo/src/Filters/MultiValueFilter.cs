using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVo.Filters
{
    /// <summary>
    /// Filter a collection of items where on property contains a certain set
    /// of values. This does a "contains any" filter, the item is matched if it
    /// has any of the values inside it.
    /// </summary>
    public class MultiValueFilter : ValueComparisonFilter
    {
        /// <summary>
        /// Gets a decoded collection value to perform the filter against.
        /// </summary>
        /// <value>The decoded collection value to perform the filter against.</value>
        private List<string> _collectionValue = null;

        /// <summary>
        /// Gets the collection value to use for comparison.
        /// </summary>
        /// <value>The collection value to use for comparison.</value>
        private List<string> CollectionValue
        {
            get
            {
                // The split happens once, on first use; Value has a private setter, so the cached
                // list cannot go stale.
                if ( _collectionValue == null )
                {
                    // A null Value gives an empty list, so Any in the match returns false rather
                    // than throwing.
                    _collectionValue = Value?.SplitDelimitedValues( true ).ToList() ?? new List<string>();
                }

                return _collectionValue;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiValueFilter"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <param name="matchOnEmptyValue">if set to <c>true</c> [match on empty value].</param>
        public MultiValueFilter( string property, string value, bool matchOnEmptyValue )
            : base( property, value, matchOnEmptyValue )
        {
        }

        /// <summary>
        /// Determines whether the specified item is match.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the specified item is match; otherwise, <c>false</c>.</returns>
        public override bool IsMatch( object item )
        {
            // If there is no value defined make it act like it matched.
            if ( Value.IsNullOrWhiteSpace() )
            {
                // An empty filter value means the filter is not set, so every item passes before
                // any property lookup.
                return true;
            }

            return base.IsMatch( item );
        }

        /// <summary>
        /// Determines whether the modeled property and filter value are a match.
        /// </summary>
        /// <param name="propertyValue">The value from the modeled type.</param>
        /// <returns><c>true</c> if all criteria are met and this item should be includded in the filtered result set; otherwise, <c>false</c>.</returns>
        protected override bool IsPropertyValueMatch( object propertyValue )
        {
            var stringValue = propertyValue.ToStringSafe();

            // An empty property value passes only when the filter was built to allow it.
            if ( MatchOnEmptyValue && stringValue == string.Empty )
            {
                return true;
            }

            // Each value is a case-insensitive substring test, not an exact match, so "ann" also
            // matches "Joanne".
            return CollectionValue.Any( a => stringValue.IndexOf( a, StringComparison.InvariantCultureIgnoreCase ) >= 0 );
        }
    }
}
