using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Core.Notes;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// The view model of the notes block.
    /// </summary>
    public class NotesViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the command that adds a note.
        /// </summary>
        public ICommand AddNote { get; set; }

        /// <summary>
        /// Gets or sets the command that edits the note passed as parameter.
        /// </summary>
        public ICommand EditNote { get; set; }

        /// <summary>
        /// Gets or sets the command that shows all the notes.
        /// </summary>
        public ICommand ShowAllNotes { get; set; }
    }
}
