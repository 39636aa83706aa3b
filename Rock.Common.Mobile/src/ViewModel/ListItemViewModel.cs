using System;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// An item in a list of choices: the value to send back and the text to show.
    /// </summary>
    public class ListItemViewModel
    {
        /// <summary>
        /// The value of the item.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The text shown for the item.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The category the item is grouped under.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// For a connection activity type, the connection type it belongs to; null when it belongs to every type.
        /// </summary>
        public Guid? ConnectionTypeGuid { get; set; }
    }
}
