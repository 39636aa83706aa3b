namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines how the ability level selection screen is handled for a kiosk.
    /// </summary>
    public enum AbilityLevelDeterminationMode
    {
        /// <summary>
        /// The most appropriate selectable ability level is always displayed.
        /// </summary>
        Ask = 0,

        /// <summary>
        /// Don't ever display a list of selectable ability levels.
        /// </summary>
        DoNotAsk = 1,

        /// <summary>
        /// Do not display the ability levels screen if there are no ability levels available.
        /// </summary>
        DoNotAskIfThereIsNoAbilityLevel = 2
    }
}
