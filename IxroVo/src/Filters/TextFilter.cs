using System;

namespace IxroVo.Filters
{
    /// <summary>
    /// Filter a collection of items where on property contains a certain
    /// string. Comparison is done case insensitive.
    /// </summary>
    public class TextFilter : ValueComparisonFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextFilter"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <param name="matchOnEmptyValue">if set to <c>true</c> [match on empty value].</param>
        public TextFilter( string property, string value, bool matchOnEmptyValue )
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
                // A blank search text passes every item, so an unset text box does not hide the
                // list.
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

            // The empty-value rule runs before the substring test, because IndexOf with a
            // non-empty Value would reject an empty string.
            if ( MatchOnEmptyValue && stringValue == string.Empty )
            {
                return true;
            }

            // Case-insensitive substring match using invariant culture, so results do not change
            // with the device language.
            return stringValue.IndexOf( Value, StringComparison.InvariantCultureIgnoreCase ) >= 0;
        }
    }
}
