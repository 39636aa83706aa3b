using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A block on a page of the application package.
    /// </summary>
    public class MobileBlock
    {
        /// <summary>
        /// The unique identifier of the block.
        /// </summary>
        public Guid BlockGuid { get; set; }

        /// <summary>
        /// The page the block is on.
        /// </summary>
        public Guid PageGuid { get; set; }

        /// <summary>
        /// The zone of the layout the block is in.
        /// </summary>
        public string Zone { get; set; }

        /// <summary>
        /// The order of the block in its zone.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The unique identifier of the block type.
        /// </summary>
        public Guid BlockTypeGuid { get; set; }

        /// <summary>
        /// The name of the block type, used when there is no block type Guid.
        /// </summary>
        public string BlockType { get; set; }

        /// <summary>
        /// The version of the app the block needs.
        /// </summary>
        public string RequiredVersion { get; set; }

        /// <summary>
        /// The interface version the block needs.
        /// </summary>
        public int RequiredAbiVersion { get; set; }

        /// <summary>
        /// The block's configuration, a JSON object.
        /// </summary>
        public object ConfigurationValues { get; set; }

        /// <summary>
        /// The block's attribute values, a JSON object.
        /// </summary>
        public object AttributeValues { get; set; }

        /// <summary>
        /// XAML shown before the block.
        /// </summary>
        public string PreXaml { get; set; }

        /// <summary>
        /// XAML shown after the block.
        /// </summary>
        public string PostXaml { get; set; }

        /// <summary>
        /// The CSS classes of the block.
        /// </summary>
        public string CssClasses { get; set; }

        /// <summary>
        /// The CSS of the block.
        /// </summary>
        public string CssStyles { get; set; }

        /// <summary>
        /// Whether the block is shown on phones.
        /// </summary>
        public bool ShowOnPhone { get; set; }

        /// <summary>
        /// Whether the block is shown on tablets.
        /// </summary>
        public bool ShowOnTablet { get; set; }

        /// <summary>
        /// Whether the block needs the network.
        /// </summary>
        public bool RequiresNetwork { get; set; }

        /// <summary>
        /// The XAML shown instead when there is no network.
        /// </summary>
        public string NoNetworkContent { get; set; }

        /// <summary>
        /// Who may view the block.
        /// </summary>
        public string AuthorizationRules { get; set; }
    }
}
