using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxroVo.Filters
{
    /// <summary>
    /// Filter a collection of items where one property matches a certain value.
    /// </summary>
    public abstract class ValueComparisonFilter : IFilter, IPropertyFilter
    {
        /// <summary>
        /// Gets the name of the property to filter on with dot notation.
        /// </summary>
        /// <value>The name of the property to filter on with dot notation.</value>
        public string Property { get; private set; }

        /// <summary>
        /// Gets the filter value.
        /// </summary>
        /// <value>The filter value.</value>
        public string Value { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to match against empty values.
        /// </summary>
        /// <value><c>true</c> if [match on empty value]; otherwise, <c>false</c>.</value>
        public bool MatchOnEmptyValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueComparisonFilter"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <param name="matchOnEmptyValue">if set to <c>true</c> [match on empty value].</param>
        public ValueComparisonFilter( string property, string value, bool matchOnEmptyValue )
        {
            Property = property;
            Value = value;
            MatchOnEmptyValue = matchOnEmptyValue;
        }

        /// <summary>
        /// Determines whether the specified item is match.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the specified item is match; otherwise, <c>false</c>.</returns>
        public virtual bool IsMatch( object item )
        {
            // With no property to read, nothing can match, so the item is excluded.
            if ( Property.IsNullOrWhiteSpace() )
            {
                return false;
            }

            var values = new List<object>();
            // Dot notation walks nested properties, for example "Campus.Name" reads Campus and
            // then its Name.
            var propertyPath = Property.Split( '.' );

            GetPropertyValues( item, propertyPath, values, out var isCollection );

            // Only an empty collection counts as empty here; a single null value goes to
            // IsPropertyValueMatch instead.
            if ( MatchOnEmptyValue && isCollection && values.Count == 0 )
            {
                return true;
            }

            // The item matches if any one of the collected values matches, as in a "contains any"
            // test.
            return values.Any( a => IsPropertyValueMatch( a ) );
        }

        /// <summary>
        /// Determines whether the modeled property and filter value are a match.
        /// </summary>
        /// <param name="propertyValue">The value from the modeled type.</param>
        /// <returns><c>true</c> if all criteria are met and this item should be includded in the filtered result set; otherwise, <c>false</c>.</returns>
        protected abstract bool IsPropertyValueMatch( object propertyValue );

        /// <summary>
        /// Gets the property values searching for a property path. This method
        /// is recursive and does not have constant memory usage.
        /// </summary>
        /// <param name="item">The item containing the value.</param>
        /// <param name="propertyPath">The property path to search for in the item.</param>
        /// <param name="values">The list of property values that were discovered.</param>
        /// <param name="isCollection">if set to <c>true</c> then the property path resulted in a collection of items.</param>
        protected void GetPropertyValues( object item, string[] propertyPath, List<object> values, out bool isCollection )
        {
            // The recursion reads one path segment per call and passes the remaining segments to
            // the next call.
            var propertyValue = item.GetPropertyValue( propertyPath[0] );

            if ( propertyValue is ICollection collection )
            {
                // Once any level is a collection, the result is reported as a collection even if
                // deeper levels are not.
                isCollection = true;

                foreach ( var c in collection.Cast<object>() )
                {
                    if ( propertyPath.Length == 1 )
                    {
                        values.Add( c );
                    }
                    else
                    {
                        // Each element is followed down the rest of the path, and its values are
                        // added to the same flat list.
                        GetPropertyValues( c, propertyPath.Skip( 1 ).ToArray(), values, out var _ );
                    }
                }
            }
            else
            {
                if ( propertyPath.Length == 1 )
                {
                    isCollection = false;
                    values.Add( propertyValue );
                }
                else
                {
                    // A scalar in the middle of the path is followed down one level, and the
                    // collection flag comes from deeper levels.
                    GetPropertyValues( propertyValue, propertyPath.Skip( 1 ).ToArray(), values, out isCollection );
                }
            }
        }
    }
}
