using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A layout of the application package.
    /// </summary>
    public class MobileLayout
    {
        /// <summary>
        /// The unique identifier of the layout.
        /// </summary>
        public Guid LayoutGuid { get; set; }

        /// <summary>
        /// The name of the layout.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The XAML of the layout, declaring its zones.
        /// </summary>
        public string LayoutXaml { get; set; }
    }
}
