namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// A group found by a search.
    /// </summary>
    public class GroupSearchItemResultBag : SearchResultBag
    {
        /// <summary>
        /// The name of the group.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The names of the group's parents, e.g. "Adults > Small Groups".
        /// </summary>
        public string ParentGroupStructure { get; set; }

        /// <summary>
        /// The name of the group's type.
        /// </summary>
        public string GroupTypeName { get; set; }

        /// <summary>
        /// The color of the group's type.
        /// </summary>
        public string GroupTypeColor { get; set; }
    }
}
