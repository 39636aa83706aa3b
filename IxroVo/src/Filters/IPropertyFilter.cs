namespace IxroVo.Filters
{
    /// <summary>
    /// A filter on one property of the items.
    /// </summary>
    public interface IPropertyFilter
    {
        /// <summary>
        /// Gets the name of the property the filter looks at.
        /// </summary>
        string Property { get; }

        /// <summary>
        /// Gets the value the property is compared with.
        /// </summary>
        string Value { get; }
    }
}
