using System;

namespace Rock.Common.Mobile.Blocks.Core.Notes
{
    /// <summary>
    /// A note as the notes block shows it.
    /// </summary>
    public class Note
    {
        /// <summary>
        /// The unique identifier of the note.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The type of the note.
        /// </summary>
        public Guid NoteTypeGuid { get; set; }

        /// <summary>
        /// The text of the note.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The name of the person who wrote the note.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The URL of the writer's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// When the note was written.
        /// </summary>
        public DateTimeOffset? Date { get; set; }

        /// <summary>
        /// How many replies the note has.
        /// </summary>
        public int ReplyCount { get; set; }

        /// <summary>
        /// Whether the note is an alert.
        /// </summary>
        public bool IsAlert { get; set; }

        /// <summary>
        /// Whether only the writer can see the note.
        /// </summary>
        public bool IsPrivate { get; set; }

        /// <summary>
        /// Whether the current person may delete the note.
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Whether the current person may edit the note.
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// Whether the current person may reply to the note.
        /// </summary>
        public bool CanReply { get; set; }
    }
}
