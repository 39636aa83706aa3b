namespace IxroVo.Filters
{
    /// <summary>
    /// A filter that provides no filtering. All objects are a match.
    /// </summary>
    public class TrueFilter : IFilter
    {
        /// <summary>
        /// Determines whether the specified item is match.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the specified item is match; otherwise, <c>false</c>.</returns>
        public bool IsMatch( object item )
        {
            // Used where a filter is required but nothing should be excluded.
            return true;
        }
    }
}
