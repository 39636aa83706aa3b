using System;

namespace Rock.Common.Mobile.Blocks.Core.Notes
{
    /// <summary>
    /// A type of note that notes may be written as.
    /// </summary>
    public class NoteType
    {
        /// <summary>
        /// The unique identifier of the note type.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name of the note type.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether people may pick this type when writing a note.
        /// </summary>
        public bool UserSelectable { get; set; }

        /// <summary>
        /// Whether people may be mentioned in notes of this type.
        /// </summary>
        public bool IsMentionEnabled { get; set; }
    }
}
