using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// A bag used to manage the data when requesting more notes from the server.
    /// </summary>
    public class GetMyNotesRequestBag
    {
        /// <summary>
        /// The cursor is a timestamp to know how old of notes to return. This
        /// is specified so newly added note do not cause need to shift future
        /// pages.
        /// </summary>
        public DateTimeOffset? BeforeDate { get; set; }

        /// <summary>
        /// The items to skip before this page starts.
        /// </summary>
        public int? Index { get; set; }

        /// <summary>
        /// The count of how many items should be retrieved on this page.
        /// 50 is the default in case it's not set.
        /// </summary>
        public int Count { get; set; } = 50;

        /// <summary>
        /// The filter definition.
        /// </summary>
        public FilterOptionsBag Filter { get; set; }
    }
}
