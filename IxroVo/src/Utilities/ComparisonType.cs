namespace IxroVo.Utilities
{
    /// <summary>
    /// How a filter value is compared, as the server numbers it.
    /// </summary>
    [Flags]
    public enum ComparisonType
    {
        /// <summary>The values are equal.</summary>
        EqualTo = 0x1,

        /// <summary>The value contains the filter value.</summary>
        Contains = 0x8
    }
}
