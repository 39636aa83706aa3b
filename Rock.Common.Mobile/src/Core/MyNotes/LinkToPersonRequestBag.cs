using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// Asks the server to copy a note onto a person.
    /// </summary>
    public class LinkToPersonRequestBag
    {
        /// <summary>
        /// The person to link the note to.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// The note.
        /// </summary>
        public Guid NoteGuid { get; set; }

        /// <summary>
        /// The type the new note gets.
        /// </summary>
        public Guid NoteTypeGuid { get; set; }

        /// <summary>
        /// Whether the new note is an alert.
        /// </summary>
        public bool IsAlert { get; set; }

        /// <summary>
        /// Whether the new note is private.
        /// </summary>
        public bool IsPrivate { get; set; }

        /// <summary>
        /// Whether the new note is pinned to the top.
        /// </summary>
        public bool PinToTop { get; set; }
    }
}
