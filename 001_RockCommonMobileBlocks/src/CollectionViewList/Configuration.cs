namespace Rock.Common.Mobile.Blocks.CollectionViewList
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
