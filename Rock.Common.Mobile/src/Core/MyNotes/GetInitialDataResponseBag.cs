/*
 * First load of my notes: a page of notes, the viewable note types, the types for linking a
 * person, and whether more pages exist.
 */
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.MyNotes
{
    public class GetInitialDataResponseBag
    {
        public List<NoteItemBag> Notes { get; set; }

        public List<NoteType> ViewableNoteTypes { get; set; }

        public List<ViewModel.ListItemViewModel> LinkPersonNoteTypes { get; set; }

        public bool HasMore { get; set; }
    }
}
