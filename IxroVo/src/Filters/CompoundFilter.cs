using System.Collections.Generic;
using System.Linq;

namespace IxroVo.Filters
{
    /// <summary>
    /// Applies a compound filter to a collection of filters. This allows
    /// a SQL construct similar to (x AND y AND z), (x OR y OR z), or
    /// (NOT x AND NOT y AND NOT z).
    /// </summary>
    public class CompoundFilter : IFilter
    {
        /// <summary>
        /// Gets the type of the compound filter.
        /// </summary>
        /// <value>The type of the compound filter.</value>
        public CompoundFilterType CompoundType { get; private set; }

        /// <summary>
        /// Gets the collection of filters that this compound filter is
        /// applied to.
        /// </summary>
        /// <value>The collection of filters that this compound filter is applied to.</value>
        public ICollection<IFilter> Filters { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompoundFilter"/> class.
        /// </summary>
        /// <param name="compoundType">Type of the compound.</param>
        /// <param name="filters">The filters.</param>
        public CompoundFilter( CompoundFilterType compoundType, ICollection<IFilter> filters )
        {
            // The filters collection is kept by reference, so later changes to it change what this
            // filter matches.
            CompoundType = compoundType;
            Filters = filters;
        }

        /// <summary>
        /// Determines whether the specified item is match.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the specified item is match; otherwise, <c>false</c>.</returns>
        public virtual bool IsMatch( object item )
        {
            switch ( CompoundType )
            {
                case CompoundFilterType.All:
                {
                    // An empty filter list matches every item here, since All over no elements is
                    // true.
                    return Filters.All( a => a.IsMatch( item ) );
                }

                case CompoundFilterType.Any:
                {
                    // An empty filter list matches nothing here, since Any over no elements is
                    // false.
                    return Filters.Any( a => a.IsMatch( item ) );
                }

                case CompoundFilterType.None:
                {
                    // None is expressed as "all fail" so that, like All, an empty list matches
                    // every item.
                    return Filters.All( a => !a.IsMatch( item ) );
                }

                default:
                {
                    // Reached only for an enum value outside the three handled cases, for example
                    // one cast from an integer.
                    throw new System.InvalidOperationException( "Invalid compound filter type." );
                }
            }
        }
    }
}
