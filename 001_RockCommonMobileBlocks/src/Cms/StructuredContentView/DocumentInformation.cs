namespace Rock.Common.Mobile.Blocks.Cms.StructuredContentView
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class DocumentInformation
    {
    }
}
