using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;

using Rock.Common.Mobile.Blocks.Core.Notes;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.UI.Views.Notes;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using IxroVo.ViewModels.Core;
using ScrollView = IxroVo.Cms.ScrollView;

using Command = Microsoft.Maui.Controls.Command;

namespace IxroVo.Blocks.Core
{
    /// <summary>
    /// Displays a list of notes.
    /// </summary>
    [BlockTypeGuid( "5B337D89-A298-4620-A0BE-078A41BC054B" )]
    public class Notes : BlockBase<Configuration, NotesViewModel>
    {
        #region Properties

        /// <summary>
        /// The note navigation content.
        /// </summary>
        private NavigationLayout NavigationContent { get; set; }

        /// <summary>
        /// The note types that are editable by the person viewing this block.
        /// </summary>
        private List<NoteType> _editableNoteTypes;

        #endregion

        #region Commands

        /// <summary>
        /// Called when a note has been selected.
        /// </summary>
        private readonly AsyncCommand _noteSelectedCommand;

        /// <summary>
        /// Called when the add note button is pressed.
        /// </summary>
        private readonly AsyncCommand _addButtonCommand;

        /// <summary>
        /// Command to execute when the more notes are being requested.
        /// </summary>
        private readonly AsyncCommand _loadMoreNotesCommand;

        /// <summary>
        /// Command to execute when a note should be edited.
        /// </summary>
        private readonly AsyncCommand _editNoteCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new Notes instance.
        /// </summary>
        public Notes()
        {
            _noteSelectedCommand = new AsyncCommand<NotesContainer>( NoteSelectedAsync );
            _addButtonCommand = new AsyncCommand<NotesContainer>( AddButtonPressedAsync );
            _loadMoreNotesCommand = new AsyncCommand<NotesContainer>( LoadMoreNotesAsync );
            _editNoteCommand = new AsyncCommand<EditNoteArgs>( EditNoteAsync );

            ViewModel.AddNote = new AsyncCommand( async () => await _editNoteCommand.ExecuteAsync( new EditNoteArgs() ) );

            ViewModel.EditNote = new AsyncCommand( async ( param ) => await _editNoteCommand.ExecuteAsync( new EditNoteArgs
            {
                NoteGuid = param.ToStringSafe().AsGuidOrNull()
            } ) );

            ViewModel.ShowAllNotes = new AsyncCommand( ShowAllNotesAsync );
        }

        #endregion

        #region Block Overrides

        /// <summary>
        /// Called when this block should load whatever it wants for its content.
        /// </summary>
        protected async override Task OnLoadAsync()
        {
            View content;

            /*
                6/11/2024

                If the configuration option to use the Notes.lava template is disabled, the default notes view
                will be used. The default notes view utilizes a set amount of notes that are loaded each time.
                In order not to return duplicate notes in the asynchronous request of notes that occur in the
                notes redesign, there needs to be a minimum of 12 notes loaded in each page load.

                Reason: Duplicate notes are shown in the side-swipe notes view when creating a new note.
            */
            if ( ViewModel.ConfigurationValues.PageLoadSize < 12 && !ViewModel.ConfigurationValues.UseTemplate )
            {
                // Raising the page size is only needed for the default view. When a template is
                // used, the configured size is sent as it is.
                ViewModel.ConfigurationValues.PageLoadSize = 12;
            }

            if ( !ViewModel.ConfigurationValues.UseTemplate )
            {
                var initialData = await GetInitialDataAsync( ViewModel.ConfigurationValues.PageLoadSize );

                // A missing list is stored as empty so that CreateNotesContainer can call Any() on
                // it without a null check.
                _editableNoteTypes = initialData.EditableNoteTypes ?? new List<NoteType>();

                content = BuildMainContent( initialData.Notes );
                // NoteSelectedAsync, the edit and delete handlers and AddButtonPressedAsync all
                // read NavigationContent. It must be set before any container can raise those
                // events.
                NavigationContent = ( NavigationLayout ) content;
            }
            else
            {
                // We need the notes to expand to fill the container view so our scroll logic works properly.
                Expands = true;

                // The template branch never sets NavigationContent. Containers are only built in
                // the default view, so the handlers that read it are reached only from that view.
                content = await GetNotesTemplate();
            }

            // Toggle the UI to the main thread.
            await Dispatcher.DispatchAsync(() =>
            {
                // Content is only swapped on the dispatcher, because the awaits above may resume
                // off the UI thread.
                Content = content;
            } );
        }

        private async Task<View> GetNotesTemplate()
        {
            var parameters = new Dictionary<string, object>
            {
                ["parentNoteGuid"] = RockPageView.QueryStringParams?.GetValueOrNull( "ParentNoteGuid" ).AsGuidOrNull()
            };

            var result = await InvokeBlockActionAsync<NotesTemplateViewModel>( "GetNotesTemplate", parameters );

            // An empty or whitespace template gives the same error box as a failed call. This
            // means GetXamlView never returns null from here.
            if ( result.Data == null || result.Data.Content.IsNullOrWhiteSpace() )
            {
                return new NotificationBox
                {
                    NotificationType = NotificationType.Error,
                    Text = "An error occurred while retrieving your notes."
                };
            }

            // This is not null-coalesced as in the default path. EditNoteAsync copies the list
            // only when it is non-null.
            _editableNoteTypes = result.Data.EditableNoteTypes;

            return GetXamlView( result.Data.Content );
        }

        private NavigationLayout BuildMainContent( List<Note> notes )
        {
            // A null parent marks the root container, which lists top-level notes.
            var container = CreateNotesContainer( null );

            container.Notes = notes
                .Select( a => GetNoteContextForNote( container, a ) )
                .ToList();

            return new NavigationLayout( container )
            {
                VerticalOptions = LayoutOptions.Fill
            };
        }

        private NotesContainer CreateNotesContainer( NoteContextViewModel parentNote )
        {
            var container = new NotesContainer
            {
                DefaultProfileImageUrl = ViewModel.ConfigurationValues.DefaultProfileImageUrl,
                EmptyViewTemplate = new DataTemplate( CreateLoadingEmptyView ),
                ParentNote = parentNote,
                LoadMoreNotesCommand = _loadMoreNotesCommand
            };
            // The container itself is passed, so NoteSelectedAsync can check that it is the view
            // currently shown.
            container.NoteSelected += ( s, e ) => _noteSelectedCommand.ExecuteAsync( s );
            // The container is its own load-more parameter. LoadMoreNotesAsync then knows which
            // parent and offset to page from.
            container.LoadMoreNotesCommandParameter = container;
            container.EditNotePressed += ( s, e ) => EditParentNotePressedAsync( container );
            container.DeleteNotePressed += ( s, e ) => DeleteParentNotePressedAsync( container );

            // Make the add button visible if there are note types that are editable.
            if ( _editableNoteTypes.Any() )
            {
                // The root can always add. A child container shows the add button only if its
                // parent note allows replies.
                if ( parentNote == null || parentNote.CanReply )
                {
                    var addIcon = new Icon
                    {
                        IconClass = "plus",
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center
                    }.AddCssClass( "icon add-icon" );

                    // Each container binds the add command to itself. AddButtonPressedAsync
                    // ignores taps from a container that is not on top of the stack.
                    addIcon.Tapped += ( s, e ) => _addButtonCommand.ExecuteAsync( container );

                    NavigationLayout.SetRightBarView( container, addIcon );
                }
            }

            // Show the "Notes" title on the root note.
            NavigationLayout.SetTitle( container, "Notes" );

            return container;
        }

        private View CreateLoadingEmptyView()
        {
            var layout = new StackLayout();

            // This is the initial empty view while notes load. LoadMoreNotesAsync swaps it for "No
            // notes" only once a short page proves the list is empty.
            layout.Children.Add( new IxroVo.Cms.ActivityIndicator()
                .AddCssClass( "notes-empty" ) );

            return layout;
        }

        private View CreateNoContentEmptyView()
        {
            var layout = new StackLayout();

            layout.Children.Add( new Label
                {
                    Text = "No notes",
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Center
                }
                .AddCssClass( "notes-empty" ) );

            return layout;
        }

        private NoteContextViewModel GetNoteContextForNote( NotesContainer notesContainer, Note note )
        {
            // Each note context captures its own container. Edit and delete then act on the list
            // that actually holds the note.
            var noteContext = new NoteContextViewModel( note );

            // Edit command.
            noteContext.EditCommand = new Command( () => EditNotePressedAsync( notesContainer, noteContext ) );

            // Delete command.
            noteContext.DeleteCommand = new Command( () => DeleteNotePressedAsync( notesContainer, noteContext, false ) );

            // The note's binding context follows the block's binding context, so item templates
            // can bind against the block.
            noteContext.SetBinding( BindingContextProperty, new Binding( "BindingContext", source: this ) );

            return noteContext;
        }

        private async Task ShowAllNotesAsync()
        {
            // Notes are reloaded fresh from the server each time the sheet opens, rather than
            // reusing what the block already holds.
            var initialData = await GetInitialDataAsync( ViewModel.ConfigurationValues.PageLoadSize );

            _editableNoteTypes = initialData.EditableNoteTypes ?? new List<NoteType>();

            var navigationLayout = BuildMainContent( initialData.Notes );
            // NavigationContent must point at the sheet's layout while it is open, because the
            // container handlers compare against its CurrentView.
            NavigationContent = navigationLayout;

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), navigationLayout );

            // The reference is cleared once ShowCoverSheetAsync returns, so handlers stop treating
            // the closed sheet's layout as current.
            NavigationContent = null;
        }

        #endregion

        #region Privates

        private async Task EditNoteAsync( EditNoteArgs args )
        {
            // A new EditNoteArgs with no fields set means adding a new top-level note with no
            // container. The parent then falls back to the query string.
            await EditNoteAsync( args.FromContainer, args.NoteContext, args.ParentNoteGuid, args.NoteGuid );
        }

        /// <summary>
        /// Adds or edits a note.
        /// </summary>
        /// <param name="fromContainer">The container to insert the note into.</param>
        /// <param name="noteContext">The context for the note to edit. Can be null if this is to a new note.</param>
        /// <param name="parentNoteGuid">If noteContext is null, this is the parent note guid for the new note.</param>
        /// <param name="noteGuid">If noteContext is null, this is the guid of the note to edit.</param>
        private async Task EditNoteAsync( NotesContainer fromContainer, NoteContextViewModel noteContext, Guid? parentNoteGuid, Guid? noteGuid )
        {
            if ( !parentNoteGuid.HasValue )
            {
                // With no explicit parent, the query string's ParentNoteGuid is used. This lets
                // the template view add replies under the page's parent note.
                parentNoteGuid = RockPageView?.QueryStringParams?.GetValueOrNull( "ParentNoteGuid" )?.AsGuidOrNull();
            }

            List<NoteType> noteTypes = null;

            if ( _editableNoteTypes != null )
            {
                // The list is copied because the note types below are replaced or inserted per
                // edit. Those changes must not alter _editableNoteTypes.
                noteTypes = new List<NoteType>( _editableNoteTypes );
            }

            // Check if we should load the note.
            if ( noteContext == null && noteGuid.HasValue )
            {
                var result = await InvokeBlockActionAsync<Note>( "GetNote", new Dictionary<string, object>
                {
                    ["noteGuid"] = noteGuid
                } );

                // If the note cannot be fetched, a toast is shown and the method returns without
                // opening the sheet.
                if ( result.Data == null )
                {
                    await ToastHelper.ShowToastAsync( "There was an error retrieving this note.", ToastHelper.ToastDuration.Short );
                    return;
                }

                noteContext = new NoteContextViewModel( result.Data );
            }

            // Make sure the note type is valid.
            NoteType noteType = null;

            if ( noteContext != null )
            {
                // noteTypes is null here if _editableNoteTypes was never set, so an empty list is used.
                noteTypes = noteTypes ?? new List<NoteType>();
                noteType = noteTypes.FirstOrDefault( a => a.Guid == noteContext.NoteTypeGuid );

                // If the note type is not user selectable then replace it with one that is.
                if ( noteType != null && !noteType.UserSelectable )
                {
                    // The entry is replaced in place with a selectable copy. This keeps the list
                    // order and lets the picker show the note's current type.
                    var index = noteTypes.IndexOf( noteType );
                    noteTypes.RemoveAt( index );
                    noteTypes.Insert( index, new NoteType
                    {
                        Guid = noteType.Guid,
                        Name = noteType.Name,
                        UserSelectable = true
                    } );
                }
                else if ( noteType == null )
                {
                    // If the note's type is not among the editable types, a "No Change" entry with
                    // that type's guid is put first. The picker can then keep the type unchanged.
                    noteTypes.Insert( 0, new NoteType
                    {
                        Guid = noteContext.NoteTypeGuid,
                        Name = "No Change",
                        UserSelectable = true
                    } );
                }
            }

            /*
                6/10/2024

                This button needs to be a MAUI one to allow for customization of the view while websites on
                iOS and Android. The text property is bound directly to the EditNoteView for the constant
                updating state.
            */
            var saveButton = new Microsoft.Maui.Controls.Button
            {
                Text = "Done"
            };

            // Build the edit note view.
            var editNoteView = new IxroVo.UI.Views.Notes.EditNoteView( saveButton, ViewModel.ConfigurationValues.ShowIsAlert, ViewModel.ConfigurationValues.ShowIsPrivate )
            {
                AllowedNoteTypes = noteTypes,
                Text = noteContext?.Text,
                NoteTypeGuid = noteContext?.NoteTypeGuid,
                IsAlert = noteContext?.IsAlert ?? false,
                IsPrivate = noteContext?.IsPrivate ?? false
            };

            // Saving is only enabled while the editor text is not empty or whitespace.
            saveButton.SetBinding( VisualElement.IsEnabledProperty, new Binding( "Text", converter: new StringIsNotNullOrWhiteSpaceConverter(), source: editNoteView ) );

            // Define command for save action.
            saveButton.Command = new AsyncCommand( SaveActionAsync );

            async Task SaveActionAsync()
            {
                // Saving is disabled first, so a second tap cannot start a duplicate save while
                // the request is in flight.
                editNoteView.IsSaveEnabled = false;
                editNoteView.ErrorMessage = null;

                Note note;
                var saved = false;

                try
                {
                    try
                    {
                        // NoteTypeGuid.Value throws if no type is picked. That error lands in the
                        // bare catch as "Unable to save note."
                        note = await SaveNoteAsync( noteContext?.Guid, parentNoteGuid, editNoteView.Text, editNoteView.NoteTypeGuid.Value, editNoteView.IsAlert, editNoteView.IsPrivate );
                        saved = true;
                    }
                    catch ( ApiException ex )
                    {
                        editNoteView.ErrorMessage = ex.Message;
                        // The finally block still runs before the return, so the button is
                        // re-enabled while the sheet stays open on failure.
                        return;
                    }
                    catch
                    {
                        editNoteView.ErrorMessage = "Unable to save note.";
                        return;
                    }
                }
                finally
                {
                    /*
                        6/10/2024

                        If this is not done, the "Save" button will be locked because the ModalPage is not
                        closed and editNoteView.IsSaveEnabled is never reset.

                        Reason: Back button allows ending main thread logic.
                    */
                    if ( saved && CoverSheetHelper.IsSheetOpen )
                    {
                        // The sheet is popped only after a successful save and if it is still open,
                        // because the user may have closed it with back during the save.
                        await this.GetXamPage().Navigation.PopModalAsync();
                    }

                    editNoteView.IsSaveEnabled = true;

                    await new PerformHapticFeedbackCommand().ExecuteAsync( "LongPress" );
                }

                // A new note is inserted at index 0 of its container's list. If the save returned
                // early, this code is never reached.
                if ( noteContext == null && fromContainer?.Notes != null )
                {
                    fromContainer.Notes.Insert( 0, GetNoteContextForNote( fromContainer, note ) );
                }
                else if ( noteContext != null && fromContainer != null )
                {
                    // An existing note is updated in place from the editor values, with no
                    // refetch. Bound views refresh through the context's properties.
                    noteContext.Text = editNoteView.Text;
                    noteContext.NoteTypeGuid = editNoteView.NoteTypeGuid.Value;
                    noteContext.IsAlert = editNoteView.IsAlert;
                    noteContext.IsPrivate = editNoteView.IsPrivate;
                }
                else if ( fromContainer == null )
                {
                    // With no container, the edit came from the template view. That view is
                    // rebuilt by loading the template again.
                    await MainThread.InvokeOnMainThreadAsync( async () =>
                    {
                        Content = await GetNotesTemplate();
                    } );
                }
            }

            var editsNoteContent = new ContentView
            {
                Content = new ScrollView
                {
                    Content = editNoteView
                }
            }.AddCssClass( "edit-note-content" );

            // The padding class is added only when the legacy style mode is off.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                editsNoteContent.AddCssClass( "p-16" );
            }

            var sheetParameters = new ShowCoverSheetParameters
            {
                SheetTitle = noteContext != null ? "Edit Note" : "Add Note",
                PrimaryActionButton = saveButton
            };

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), editsNoteContent, sheetParameters );
        }

        /// <summary>
        /// Called when a note in a container was selected.
        /// </summary>
        private async Task NoteSelectedAsync( NotesContainer fromContainer )
        {
            var navigationContent = NavigationContent;

            // Make sure the user actually pressed on the selected note.
            if ( fromContainer != navigationContent.CurrentView )
            {
                return;
            }

            //
            // Try to load the container with the selected note as the parent.
            //
            var childContainer = CreateNotesContainer( fromContainer.SelectedNote );

            // The selected note becomes the parent of the pushed container, so that container
            // lists its replies.
            await navigationContent.PushViewAsync( childContainer, true, false );

            //
            // Clear all references to this note context.
            //
            fromContainer.SelectedNote = null;
        }

        /// <summary>
        /// Called when the add button is pressed.
        /// </summary>
        private async Task AddButtonPressedAsync( NotesContainer fromContainer )
        {
            // Make sure the current page is the one that was tapped.
            if ( fromContainer != NavigationContent.CurrentView )
            {
                return;
            }

            await _editNoteCommand.ExecuteAsync( new EditNoteArgs
            {
                FromContainer = fromContainer,
                ParentNoteGuid = fromContainer.ParentNote?.Guid
            } );
        }

        /// <summary>
        /// Called when the delete command is executed on a note.
        /// </summary>
        private async Task DeleteNotePressedAsync( NotesContainer fromContainer, NoteContextViewModel noteContext, bool popContainer )
        {
            try
            {
                // The note is removed from the local list only after the server delete succeeds. A
                // failure leaves the list untouched.
                await DeleteNoteAsync( noteContext.Guid );

                if ( fromContainer != null )
                {
                    fromContainer.Notes.Remove( noteContext );
                }

                if ( popContainer )
                {
                    // This pops the child view of a deleted parent note, so the user is not left
                    // looking at a note that no longer exists.
                    await NavigationContent.PopViewAsync();
                }
            }
            catch ( ApiException ex )
            {
                var xamPage = this.GetXamPage();

                await xamPage.DisplayAlert( "Unable to Delete", ex.Message, "OK" );
            }
            catch ( Exception ex )
            {
                var xamPage = this.GetXamPage();

                // The inner exception message is shown only when ShowExceptions is on. Otherwise a
                // generic message is shown.
                var message = AppState.Current.ShowExceptions ? ex.InnerMostException().Message : "Unexpected error";

                await xamPage.DisplayAlert( "Unable to Delete", message, "OK" );
            }
        }

        /// <summary>
        /// Called when the delete button of a parent note was pressed.
        /// </summary>
        private async Task DeleteParentNotePressedAsync( NotesContainer currentContainer )
        {
            var xamPage = this.GetXamPage();

            // Make sure this request is valid.
            if ( NavigationContent.CurrentView != currentContainer )
            {
                return;
            }

            bool confirm = await xamPage.DisplayAlert( "Delete Note", "Are you sure you wish to delete this note?", "Yes", "No" );

            if ( !confirm )
            {
                return;
            }

            // If we aren't the first entry then just remove the note normally.
            if ( NavigationContent.RootView != currentContainer )
            {
                // The container under the top one holds the parent note in its list. The delete
                // removes it from there.
                var previousContainer = ( NotesContainer ) NavigationContent.Children[NavigationContent.Children.Count - 2];

                await DeleteNotePressedAsync( previousContainer, currentContainer.ParentNote, true );
            }
            else
            {
                // The root container has no parent note, so this branch throws instead of
                // deleting.
                throw new Exception( "Deleting root note is not currently supported." );
            }
        }

        /// <summary>
        /// Called when a note should be edited.
        /// </summary>
        private async Task EditNotePressedAsync( NotesContainer fromContainer, NoteContextViewModel noteContext )
        {
            // Make sure this request is valid.
            if ( NavigationContent.CurrentView != fromContainer )
            {
                return;
            }

            await _editNoteCommand.ExecuteAsync( new EditNoteArgs
            {
                FromContainer = fromContainer,
                NoteContext = noteContext,
                ParentNoteGuid = fromContainer.ParentNote?.Guid
            } );
        }

        /// <summary>
        /// Called when the edit button of a parent note was pressed.
        /// </summary>
        private async Task EditParentNotePressedAsync( NotesContainer currentContainer )
        {
            var navigationContent = NavigationContent;

            // Make sure this request is valid.
            if ( navigationContent.CurrentView != currentContainer )
            {
                return;
            }

            // If we aren't the first entry then just edit the note normally.
            if ( navigationContent.RootView != currentContainer )
            {
                // Here the entry below the top is read as a Grid, with the container at child
                // index 1. The delete path casts that same entry straight to NotesContainer.
                var previousGrid = ( Grid ) navigationContent.Children[navigationContent.Children.Count - 2];
                var previousContainer = ( NotesContainer ) previousGrid[1];

                // The parent note is edited as an item of the previous container, whose own parent
                // becomes the parent guid.
                await _editNoteCommand.ExecuteAsync( new EditNoteArgs
                {
                    FromContainer = previousContainer,
                    NoteContext = currentContainer.ParentNote,
                    ParentNoteGuid = previousContainer.ParentNote?.Guid
                } );
            }
            else
            {
                throw new Exception( "Editing root note is not currently supported." );
            }
        }

        #endregion

        #region Remote Actions

        private Task<Note> SaveNoteAsync( Guid? noteGuid, Guid? parentNoteGuid, string text, Guid noteTypeGuid, bool isAlert, bool isPrivate )
        {
            return ExecuteBlockActionAsync<Note>( "SaveNote", new Dictionary<string, object>
            {
                ["noteGuid"] = noteGuid,
                ["parentNoteGuid"] = parentNoteGuid,
                ["noteTypeGuid"] = noteTypeGuid,
                ["text"] = text,
                ["isAlert"] = isAlert,
                ["isPrivate"] = isPrivate
            } );
        }

        private Task DeleteNoteAsync( Guid noteGuid )
        {
            return ExecuteBlockActionAsync<Note>( "DeleteNote", new Dictionary<string, object>
            {
                ["noteGuid"] = noteGuid
            } );
        }

        protected async Task<ICollection<Note>> GetNotesAsync( Guid? parentNoteGuid, int startIndex, int count )
        {
            return await ExecuteBlockActionAsync<List<Note>>( "GetNotes", new Dictionary<string, object>
            {
                ["parentNoteGuid"] = parentNoteGuid,
                ["startIndex"] = startIndex,
                ["count"] = count
            } );
        }

        protected Task<InitialData> GetInitialDataAsync( int count )
        {
            return ExecuteBlockActionAsync<InitialData>( "GetInitialData", new Dictionary<string, object>
            {
                ["count"] = count
            } );
        }

        #endregion

        #region Helper Action Response

        /// <summary>
        /// Loads more notes for the specified container.
        /// </summary>
        /// <param name="notesContainer">The notes container to load more notes for.</param>
        private async Task LoadMoreNotesAsync( NotesContainer notesContainer )
        {
            // The current count is used as the start index. For example, with 12 notes loaded and
            // a page size of 12, the next request is for indexes 12 to 23.
            var notes = await GetNotesAsync( notesContainer.ParentNote?.Guid, notesContainer.Notes.Count, ViewModel.ConfigurationValues.PageLoadSize );

            foreach ( var n in notes )
            {
                notesContainer.Notes.Add( GetNoteContextForNote( notesContainer, n ) );
            }

            // If the number of notes return is less than the count then we know
            // this is the end of the list and there are no more notes to load.
            if ( notes.Count < ViewModel.ConfigurationValues.PageLoadSize )
            {
                // A short page means the end of the list. Clearing the command stops further
                // load-more requests.
                notesContainer.LoadMoreNotesCommand = null;

                if ( notesContainer.Notes.Count == 0 )
                {
                    notesContainer.EmptyViewTemplate = new DataTemplate( CreateNoContentEmptyView );
                }
            }
        }

        #endregion

        #region UI Template Builders

        private View GetXamlView( string content )
        {
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                //
                // Wrap the outer content with ContentView tags.
                //
                content = content.WrapOuterXamlContent( "ContentView" );

                var contentView = new ContentView();

                var view = contentView.LoadFromXaml<ContentView>( content );

                return view;
            }
            catch ( Exception ex )
            {
                // A XAML parse failure shows an error box in place of the content, instead of
                // throwing out of OnLoadAsync.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #endregion

        private class EditNoteArgs
        {
            /// <summary>
            /// If editing a note this would be the container it perform the edit from.
            /// </summary>
            public NotesContainer FromContainer { get; set; }

            /// <summary>
            /// If this is editing an existing note this would be the context it.
            /// </summary>
            public NoteContextViewModel NoteContext { get; set; }

            /// <summary>
            /// If this is adding a new note this would be the parent note Guid.
            /// </summary>
            public Guid? ParentNoteGuid { get; set; }

            /// <summary>
            /// If this is editing a note that doesn't have a context available then this is the Guid of that note.
            /// </summary>
            public Guid? NoteGuid { get; set; }
        }

        /// <summary>
        /// Keys to use for sending page parameters through Lava.
        /// </summary>
        private static class PageParameterKey
        {
            /// <summary>
            /// These keys are sent as page parameters through Lava. Their spelling must match what
            /// the template reads.
            /// </summary>
            public const string StartIndex = "StartIndex";
            public const string ParentNoteGuid = "ParentNoteGuid";
        }
    }
}
