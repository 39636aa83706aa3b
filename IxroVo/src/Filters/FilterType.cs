namespace IxroVo.Filters
{
    /// <summary>
    /// The kind of input a filter option is edited with.
    /// </summary>
    public enum FilterType
    {
        /// <summary>Free text.</summary>
        Text = 0,

        /// <summary>A choice of one value.</summary>
        SingleSelect = 1,

        /// <summary>A choice of several values.</summary>
        MultiSelect = 2
    }
}
