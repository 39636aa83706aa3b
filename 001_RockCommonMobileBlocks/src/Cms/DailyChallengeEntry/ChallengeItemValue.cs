namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class ChallengeItemValue
    {
    }
}
