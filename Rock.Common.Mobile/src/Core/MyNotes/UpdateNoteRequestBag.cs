using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// Request to change an existing note; the note is found by its GUID and these values replace
    /// the stored ones.
    /// </summary>
    public class UpdateNoteRequestBag
    {
        /// <summary>
        /// The GUID of the note to be updated.
        /// </summary>
        public Guid NoteGuid { get; set; }

        public string NoteText { get; set; }

        /// <summary>
        /// The note type to assign, which may differ from the current one.
        /// </summary>
        public Guid NoteTypeGuid { get; set; }
        
        public bool IsAlert { get; set; }

        public bool IsPrivate { get; set; }
    }
}
