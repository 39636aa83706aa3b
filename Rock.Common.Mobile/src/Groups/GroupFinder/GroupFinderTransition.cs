namespace Rock.Common.Mobile.Blocks.Groups.GroupFinder
{
    /// <summary>
    /// The animation used when the group finder shows its results.
    /// </summary>
    public enum GroupFinderTransition
    {
        /// <summary>
        /// The results fade in over the filters.
        /// </summary>
        FadeInOut = 0,

        /// <summary>
        /// The view flips over to the results.
        /// </summary>
        FlipView = 1,

        /// <summary>
        /// The results expand out from the search button.
        /// </summary>
        Expand = 2
    }
}
