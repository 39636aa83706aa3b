using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// A kind of search, such as by name or by phone.
    /// </summary>
    public class SearchComponentBag
    {
        /// <summary>
        /// The unique identifier of the search component.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name shown for the component.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The key of the template results of this component are shown with.
        /// </summary>
        public string TemplateKey { get; set; }

        /// <summary>
        /// The keyboard shown while searching with this component.
        /// </summary>
        public KeyboardInputMode PreferredKeyboardMode { get; set; }
    }
}
