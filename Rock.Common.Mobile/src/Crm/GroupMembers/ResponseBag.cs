namespace Rock.Common.Mobile.Blocks.Crm.GroupMembers
{
    /// <summary>
    /// Person bag
    /// </summary>
    public class ResponseBag
    {
        /// <summary>
        /// Gets or sets the content template.
        /// </summary>
        /// <value>
        /// The content template.
        /// </value>
        public string MembersTemplate { get; set; }
    }
}
