namespace IxroVo.UI
{
    /// <summary>
    /// A field that can be placed in a field container, with a label and a required flag.
    /// </summary>
    public interface IRockField : IRockValidation
    {
        /// <summary>
        /// Gets or sets the label shown for the field.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a value must be entered.
        /// </summary>
        bool IsRequired { get; set; }

        /// <summary>
        /// Gets a value indicating whether the field is shown without its label.
        /// </summary>
        bool Unlabeled { get; }
    }
}
