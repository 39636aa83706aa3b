namespace IxroVo.UI
{
    /// <summary>
    /// A field that shows a placeholder text inside its input.
    /// </summary>
    public interface IRockPlaceholderField
    {
        /// <summary>
        /// Sets the placeholder shown by the field.
        /// </summary>
        /// <param name="placeholder">The placeholder text.</param>
        void UpdatePlaceholder( string placeholder );
    }
}
