using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.Notes
{
    /// <summary>
    /// What the notes block loads first: the first notes and the types notes may be written as.
    /// </summary>
    public class InitialData
    {
        /// <summary>
        /// The first page of notes.
        /// </summary>
        public List<Note> Notes { get; set; }

        /// <summary>
        /// The types the current person may write notes as.
        /// </summary>
        public List<NoteType> EditableNoteTypes { get; set; }
    }
}
