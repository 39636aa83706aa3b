/*
 * Note filter: whether to show linked or standalone notes, a day window or custom date range, and
 * note types to limit to.
 */
using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    public class FilterOptionsBag
    {
        public bool ShowLinkedNotes { get; set; }
        public bool ShowStandaloneNotes { get; set; }
        public int WithinDays { get; set; }
        public bool UseCustomDateRange { get; set; }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so it can be added to directly.
        /// </summary>
        public List<Guid> LimitToNoteTypes { get; set; } = new List<Guid>();
    }
}
