using System;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// The icon shown on results that match a data view.
    /// </summary>
    public class DataViewIconBag
    {
        /// <summary>
        /// The data view.
        /// </summary>
        public Guid DataViewGuid { get; set; }

        /// <summary>
        /// The CSS class of the icon.
        /// </summary>
        public string IconCssClass { get; set; }

        /// <summary>
        /// The color of the icon.
        /// </summary>
        public string HighlightColor { get; set; }
    }
}
