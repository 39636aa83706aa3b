using System;
using Rock.Common.Mobile.Blocks.Content;

namespace Rock.Common.Mobile.Blocks.Communication.SmsConversationList
{
    /// <summary>
    /// Configuration data for the Conversation List block.
    /// </summary>
    public class Configuration : Content.Configuration
    {
        public Guid? ConversationPageGuid { get; set; }

        /// <summary>
        /// Default of 200 applies when the server does not set a value; the unit is not given here.
        /// </summary>
        public int StoppedTypingBehaviorThreshold { get; set; } = 200;
    }
}
