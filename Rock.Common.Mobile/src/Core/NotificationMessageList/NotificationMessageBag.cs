using System;

namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// A notification message sent to the person.
    /// </summary>
    public class NotificationMessageBag
    {
        /// <summary>
        /// The hashed identifier key of the message.
        /// </summary>
        public string IdKey { get; set; }

        /// <summary>
        /// The hashed identifier key of the component that sent the message.
        /// </summary>
        public string ComponentIdKey { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The text.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// When the message was sent.
        /// </summary>
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// The URL of a photo shown with the message.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// The CSS class of the icon shown when there is no photo.
        /// </summary>
        public string IconCssClass { get; set; }

        /// <summary>
        /// The color of the icon.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// How many items the message stands for, shown on the icon.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Whether the person has read the message.
        /// </summary>
        public bool IsRead { get; set; }
    }
}
