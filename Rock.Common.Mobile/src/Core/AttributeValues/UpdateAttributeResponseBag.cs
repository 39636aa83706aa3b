namespace Rock.Common.Mobile.Blocks.Core.AttributeValues
{
    /// <summary>
    /// Response after saving an attribute value, giving the new display text.
    /// </summary>
    public class UpdateAttributeResponseBag
    {
        /// <summary>
        /// Gets or sets the formatted value of the attribute. This can be used
        /// when rendering the attribute value in something that won't support
        /// editing the attribute values.
        /// </summary>
        public string FormattedValue { get; set; }
    }
}
