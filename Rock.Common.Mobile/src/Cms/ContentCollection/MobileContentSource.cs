using System;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// A source of content in a content collection.
    /// </summary>
    public class MobileContentSource
    {
        /// <summary>
        /// The unique identifier of the source.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name of the source.
        /// </summary>
        public string Name { get; set; }
    }
}
