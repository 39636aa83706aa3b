using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// An interaction recorded by the app and sent to the server.
    /// </summary>
    public class MobileInteraction
    {
        /// <summary>
        /// The unique identifier of the interaction.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The identifier of the application.
        /// </summary>
        public int? AppId { get; set; }

        /// <summary>
        /// The page the interaction happened on.
        /// </summary>
        public Guid? PageGuid { get; set; }

        /// <summary>
        /// The unique identifier of the interaction channel.
        /// </summary>
        public Guid? ChannelGuid { get; set; }

        /// <summary>
        /// The identifier of the interaction channel.
        /// </summary>
        public int? ChannelId { get; set; }

        /// <summary>
        /// The name of the interaction component.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// The entity identifier of the interaction component.
        /// </summary>
        public int? ComponentEntityId { get; set; }

        /// <summary>
        /// The identifier of the interaction component.
        /// </summary>
        public int? ComponentId { get; set; }

        /// <summary>
        /// The identifier of the entity interacted with.
        /// </summary>
        public int? EntityId { get; set; }

        /// <summary>
        /// When the interaction happened.
        /// </summary>
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// The operation, such as View.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// A summary of the interaction.
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// Extra data of the interaction.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The entity type of a related entity.
        /// </summary>
        public int? RelatedEntityTypeId { get; set; }

        /// <summary>
        /// The identifier of a related entity.
        /// </summary>
        public int? RelatedEntityId { get; set; }

        /// <summary>
        /// The first custom value of the channel.
        /// </summary>
        public string ChannelCustom1 { get; set; }

        /// <summary>
        /// The second custom value of the channel.
        /// </summary>
        public string ChannelCustom2 { get; set; }

        /// <summary>
        /// The indexed custom value of the channel.
        /// </summary>
        public string ChannelCustomIndexed1 { get; set; }
    }
}
