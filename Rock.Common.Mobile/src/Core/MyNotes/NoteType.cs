using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// A note type the client can display or offer when creating a note.
    /// </summary>
    public class NoteType
    {
        /// <summary>
        /// The GUID of the note type.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The user displayable name of the note type.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A flag indicating that the current user can select this
        /// note type when choosing what type of note to create.
        /// </summary>
        public bool UserSelectable { get; set; }

        /// <summary>
        /// A flag indicating that the note type supports @mentions. This
        /// is currently used to see who can be added to the person picker.
        /// </summary>
        public bool IsMentionEnabled { get; set; }

        /// <summary>
        /// The ID of the entity type this note type is associated with.
        /// </summary>
        public int EntityTypeId { get; set; }
    }
}
