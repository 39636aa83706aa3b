/*
 * My-notes block settings: flags for grouping by date and swipe options, plus optional GUIDs for
 * reminder and connection pages and their note types.
 */
using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    public class Configuration
    {
        public bool GroupNotesByDate { get; set; }
        public bool EnableSwipeForOptions { get; set; }
        public Guid? AddReminderPageGuid { get; set; }
        public Guid? AddConnectionPageGuid { get; set; }
        public Guid? ConnectionNoteTypeGuid { get; set; }
        public Guid? ReminderNoteTypeGuid { get; set; }
    }
}
