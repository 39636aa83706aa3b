using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// The settings of the smart search block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The kinds of search the person may pick from.
        /// </summary>
        public List<SearchComponentBag> SearchComponents { get; set; }

        /// <summary>
        /// The content shown above the results.
        /// </summary>
        public string HeaderContent { get; set; }

        /// <summary>
        /// The content shown below the results.
        /// </summary>
        public string FooterContent { get; set; }

        /// <summary>
        /// Whether the search field gets the focus when the block is shown.
        /// </summary>
        public bool AutoFocusKeyboard { get; set; }

        /// <summary>
        /// How many milliseconds after typing stops the search runs; 0 to search only on return.
        /// </summary>
        public int StoppedTypingBehaviorThreshold { get; set; }

        /// <summary>
        /// The page a person found is shown on.
        /// </summary>
        public Guid? PersonDetailPage { get; set; }

        /// <summary>
        /// The page a group found is shown on.
        /// </summary>
        public Guid? GroupDetailPage { get; set; }

        /// <summary>
        /// Whether the age of people found is shown.
        /// </summary>
        public bool ShowAge { get; set; }

        /// <summary>
        /// Whether the birth date of people found is shown.
        /// </summary>
        public bool ShowBirthdate { get; set; }

        /// <summary>
        /// Whether the spouse of people found is shown.
        /// </summary>
        public bool ShowSpouseName { get; set; }

        /// <summary>
        /// Whether the address of people found is shown.
        /// </summary>
        public bool ShowAddress { get; set; }

        /// <summary>
        /// Whether the phone number of people found is shown.
        /// </summary>
        public bool ShowPhoneNumber { get; set; }
    }
}
