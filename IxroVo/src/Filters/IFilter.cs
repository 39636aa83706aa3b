namespace IxroVo.Filters
{
    /// <summary>
    /// Decides whether an item passes.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Determines whether the item passes the filter.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if the item passes.</returns>
        bool IsMatch( object item );
    }
}
