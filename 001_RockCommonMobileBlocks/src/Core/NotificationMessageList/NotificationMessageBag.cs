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
        /// Whether the person has read the message.
        /// </summary>
        public bool IsRead { get; set; }
    }
}
