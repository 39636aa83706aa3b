namespace IxroVo.Filters
{
    /// <summary>
    /// How a compound filter combines its filters.
    /// </summary>
    public enum CompoundFilterType
    {
        /// <summary>Every filter must match.</summary>
        All = 0,

        /// <summary>At least one filter must match.</summary>
        Any = 1,

        /// <summary>No filter may match.</summary>
        None = 2
    }
}
