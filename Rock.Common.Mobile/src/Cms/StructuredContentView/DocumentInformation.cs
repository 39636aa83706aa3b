using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.StructuredContentView
{
    /// <summary>
    /// A structured content document and the values the person entered in it.
    /// </summary>
    public class DocumentInformation
    {
        /// <summary>
        /// The document, as structured content JSON.
        /// </summary>
        public string DocumentJson { get; set; }

        /// <summary>
        /// The values the person entered, by key.
        /// </summary>
        public Dictionary<string, string> UserValues { get; set; }
    }
}
