namespace Rock.Common.Mobile
{
    /// <summary>
    /// An attribute value as the server sends it to the app.
    /// </summary>
    public class MobileAttributeValue
    {
        /// <summary>
        /// The raw value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The value formatted for display.
        /// </summary>
        public string FormattedValue { get; set; }
    }
}
