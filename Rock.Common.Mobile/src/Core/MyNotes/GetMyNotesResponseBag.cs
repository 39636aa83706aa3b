using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// A bag used to contain the response from the server when requesting
    /// note blocks.
    /// </summary>
    public class GetMyNotesResponseBag
    {
        /// <summary>
        /// The collection of note blocks.
        /// </summary>
        public List<NoteItemBag> Notes { get; set; }

        /// <summary>
        /// A flag indicating if there is more data and this is not the last
        /// page.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
