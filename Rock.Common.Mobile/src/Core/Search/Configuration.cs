using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Core.Search
{
    /// <summary>
    /// The settings of the search block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The placeholder text of the search field.
        /// </summary>
        public string SearchPlaceholderText { get; set; }

        /// <summary>
        /// Whether the search field has a label.
        /// </summary>
        public bool ShowSearchLabel { get; set; }

        /// <summary>
        /// The label of the search field.
        /// </summary>
        public string SearchLabelText { get; set; }

        /// <summary>
        /// The keyboard shown for the search field.
        /// </summary>
        public KeyboardInputMode PreferredKeyboardMode { get; set; }

        /// <summary>
        /// How many milliseconds after typing stops the search runs; 0 to search only on return.
        /// </summary>
        public int StoppedTypingBehaviorThreshold { get; set; }

        /// <summary>
        /// Whether the search field gets the focus when the block is shown.
        /// </summary>
        public bool AutoFocusKeyboard { get; set; }

        /// <summary>
        /// The XAML shown between the search field and the results.
        /// </summary>
        public string ResultsSeparatorContent { get; set; }

        /// <summary>
        /// The XAML shown between the search field and the search history.
        /// </summary>
        public string HistoricalResultsSeparatorContent { get; set; }

        /// <summary>
        /// The Lava template of an item of the search history.
        /// </summary>
        public string HistoricalResultItemTemplate { get; set; }

        /// <summary>
        /// What happens when a result is tapped.
        /// </summary>
        public MobileNavigationActionViewModel DetailNavigationAction { get; set; }
    }
}
