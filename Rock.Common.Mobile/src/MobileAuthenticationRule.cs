using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A rule of who may perform an action on a page or block.
    /// </summary>
    public class MobileAuthenticationRule
    {
        /// <summary>
        /// The unique identifier of the rule.
        /// </summary>
        public Guid AuthGuid { get; set; }

        /// <summary>
        /// The action, such as View.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// A for allow, D for deny.
        /// </summary>
        public string AllowOrDeny { get; set; }

        /// <summary>
        /// The group the rule applies to.
        /// </summary>
        public Guid GroupGuid { get; set; }

        /// <summary>
        /// The entity type: 2 for a page, 3 for a block.
        /// </summary>
        public int EntityTypeId { get; set; }

        /// <summary>
        /// The page or block the rule is on.
        /// </summary>
        public Guid EntityGuid { get; set; }
    }
}
