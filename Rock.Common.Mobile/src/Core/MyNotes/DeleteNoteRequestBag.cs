/*
 * Request to delete one note by GUID, optionally deleting its linked entity as well.
 */
using System;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    public class DeleteNoteRequestBag
    {
        public Guid NoteGuid { get; set; }

        public bool DeleteLinkedEntity { get; set; }
    }
}
