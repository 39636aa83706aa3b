using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    /// <summary>
    /// A bag used to manage a single block of note data. This is the XAML
    /// template merged with note data.
    /// </summary>
    public class NoteItemBag
    {
        /// <summary>
        /// The GUID value of the note being displayed inside this block.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The database identifier of the note being displayed inside this block.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The database identifier of the entity this note is linked to or <c>null</c> if this is a standalone note.
        /// </summary>
        public int? EntityId { get; set; }

        /// <summary>
        /// The GUID value of the entity this note is linked to or <c>null</c> if this is a standalone note.
        /// </summary>
        public Guid? EntityGuid { get; set; }

        /// <summary>
        /// The name of the entity linked to this note or <c>null</c> if this is a standalone note.
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// The text note.
        /// </summary>
        public string NoteText { get; set; }

        /// <summary>
        /// A formatted name of the note type.
        /// </summary>
        public string NoteTypeName { get; set; }

        /// <summary>
        /// The type of entity the note is linked to or <c>null</c> if no link.
        /// </summary>
        public string EntityTypeName { get; set; }

        /// <summary>
        /// The GUID value of the note type with respect to the database.
        /// </summary>
        public Guid NoteTypeGuid { get; set; }

        /// <summary>
        /// The database identifier of the note type.
        /// </summary>
        public int NoteTypeId { get; set; }

        /// <summary>
        /// A hexadecimal color associated with this note type.
        /// </summary>
        public string NoteTypeColor { get; set; }

        /// <summary>
        /// The date and time this note was created.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// The XAML template that is used to merge the data after it's been
        /// processed through Lava on the server.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// The database ID of the entity type that this note is linked to. If this note is
        /// not linked to any entity than it is the database ID of the 'Rock.Model.Person'
        /// entity type.
        /// </summary>
        public int NoteTypeEntityTypeId { get; set; }

        /// <summary>
        /// The <see cref="Guid"/> of the entity type that this note is linked to. If this not is
        /// not linked to any entity then it is the GUID of the `Rock.Model.Person` entity type.
        /// </summary>
        public Guid? NoteTypeEntityTypeGuid { get; set; }

        /// <summary>
        /// A flag indicating that the note is an alert and will be shown
        /// differently to indicate it's important.
        /// </summary>
        public bool IsAlert { get; set; }

        /// <summary>
        /// A flag indicating that this note is private and will be identified
        /// as such to the user.
        /// </summary>
        public bool IsPrivateNote { get; set; }

        /// <summary>
        /// The public URL to the photo of the person this note is related to.
        /// </summary>
        public string PhotoUrl { get; set; }
    }
}
