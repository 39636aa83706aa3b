using System;

namespace Rock.Common.Mobile.Blocks.Groups.GroupRegistration
{
    /// <summary>
    /// Data bag for family members. This is used when selecting which
    /// family members can be registered.
    /// </summary>
    public class FamilyMember
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        public string FullName { get; set; }
    }
}
