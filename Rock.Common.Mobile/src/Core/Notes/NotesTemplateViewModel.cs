using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.Notes
{
    /// <summary>
    /// The notes rendered through the block's template.
    /// </summary>
    public class NotesTemplateViewModel
    {
        /// <summary>
        /// The XAML of the rendered notes.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The types the current person may write notes as.
        /// </summary>
        public List<NoteType> EditableNoteTypes { get; set; }
    }
}
