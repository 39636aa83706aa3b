namespace IxroVo.Blocks
{
    /// <summary>
    /// An element that supplies the buttons of the cover sheet it is shown in.
    /// </summary>
    public interface ICoverSheetAware
    {
        /// <summary>
        /// Gets the primary button of the cover sheet.
        /// </summary>
        /// <returns>The button, or <c>null</c> for none.</returns>
        Button GetPrimaryActionButton();

        /// <summary>
        /// Gets the secondary button of the cover sheet.
        /// </summary>
        /// <returns>The button, or <c>null</c> for none.</returns>
        Button GetSecondaryActionButton();

        /// <summary>
        /// Called when the cover sheet has been dismissed.
        /// </summary>
        void OnCoverSheetDismissed();
    }
}
