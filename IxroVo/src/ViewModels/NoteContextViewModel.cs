using System;
using System.Windows.Input;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Core.Notes;
using IxroVo.Utilities;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// View model for the note and its value.
    /// </summary>
    public class NoteContextViewModel : BindableObject
    {
        #region Fields

        /// <summary>
        /// Gets or sets the edit command to fire when the user wants to edit a comment.
        /// </summary>
        /// <value>
        /// The edit command of the comment.
        /// </value>
        private ICommand _editCommand;

        /// <summary>
        /// Gets or sets the delete command to fire when the user wants to delete a comment.
        /// </summary>
        /// <value>
        /// The delete command of the comment.
        /// </value>
        private ICommand _deleteCommand;

        /// <summary>
        /// The wrapped note is changed in place. Every setter below writes through to it, so the
        /// caller's Note object sees the edits.
        /// </summary>
        private readonly Note _note;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the edit command to fire when the user wants to edit a comment.
        /// </summary>
        /// <value>
        /// The edit command of the comment.
        /// </value>
        public ICommand EditCommand
        {
            get => _editCommand;

            set
            {
                // Notifications are raised only when the value actually changes.
                if ( _editCommand != value )
                {
                    OnPropertyChanging( nameof( EditCommand ) );
                    _editCommand = value;
                    OnPropertyChanged( nameof( EditCommand ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the delete command to fire when the user wants to delete a comment.
        /// </summary>
        /// <value>
        /// The delete command of the comment.
        /// </value>
        public ICommand DeleteCommand
        {
            get => _deleteCommand;

            set
            {
                if ( _deleteCommand != value )
                {
                    OnPropertyChanging( nameof( DeleteCommand ) );
                    _deleteCommand = value;
                    OnPropertyChanged( nameof( DeleteCommand ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the note.
        /// </summary>
        /// <value>The unique identifier of the note.</value>
        public Guid Guid
        {
            get => _note.Guid;

            set
            {
                if ( _note.Guid != value )
                {
                    OnPropertyChanging( nameof( Guid ) );
                    _note.Guid = value;
                    OnPropertyChanged( nameof( Guid ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the noteType of the note.
        /// </summary>
        /// <value>The unique identifier of the noteType of the note.</value>
        public Guid NoteTypeGuid
        {
            get => _note.NoteTypeGuid;

            set
            {
                if ( _note.NoteTypeGuid != value )
                {
                    OnPropertyChanging( nameof( NoteTypeGuid ) );
                    _note.NoteTypeGuid = value;
                    OnPropertyChanged( nameof( NoteTypeGuid ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        /// <remarks>When the value of the text is changed, then the plain text will also be updated.</remarks>
        public string Text
        {
            get => _note.Text;

            set
            {
                if ( _note.Text != value )
                {
                    OnPropertyChanging( nameof( Text ) );
                    // PlainText is derived from Text, so both announce the change before the write
                    // and both announce it after the recompute. Moving UpdatePlainText after the
                    // notifications would publish a stale PlainText.
                    OnPropertyChanging( nameof( PlainText ) );
                    _note.Text = value;
                    UpdatePlainText();
                    OnPropertyChanged( nameof( PlainText ) );
                    OnPropertyChanged( nameof( Text ) );
                }
            }
        }

        /// <summary>
        /// Gets the plain text version of the value if the text is HTML.
        /// </summary>
        /// <value>The plain text.</value>
        public string PlainText { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get => _note.Name;

            set
            {
                if ( _note.Name != value )
                {
                    OnPropertyChanging( nameof( Name ) );
                    _note.Name = value;
                    OnPropertyChanged( nameof( Name ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the photo URL.
        /// </summary>
        /// <value>The photo URL.</value>
        public string PhotoUrl
        {
            get => _note.PhotoUrl;

            set
            {
                if ( _note.PhotoUrl != value )
                {
                    OnPropertyChanging( nameof( PhotoUrl ) );
                    _note.PhotoUrl = value;
                    OnPropertyChanged( nameof( PhotoUrl ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public DateTimeOffset? Date
        {
            get => _note.Date;

            set
            {
                if ( _note.Date != value )
                {
                    OnPropertyChanging( nameof( Date ) );
                    _note.Date = value;
                    OnPropertyChanged( nameof( Date ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets the reply count.
        /// </summary>
        /// <value>The reply count.</value>
        public int ReplyCount
        {
            get => _note.ReplyCount;

            set
            {
                if ( _note.ReplyCount != value )
                {
                    OnPropertyChanging( nameof( ReplyCount ) );
                    _note.ReplyCount = value;
                    OnPropertyChanged( nameof( ReplyCount ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the note type is an alert type.
        /// </summary>
        /// <value><c>true</c> if this instance is alert; otherwise, <c>false</c>.</value>
        public bool IsAlert
        {
            get => _note.IsAlert;

            set
            {
                if ( _note.IsAlert != value )
                {
                    OnPropertyChanging( nameof( IsAlert ) );
                    _note.IsAlert = value;
                    OnPropertyChanged( nameof( IsAlert ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets if the note is private.
        /// </summary>
        /// <value><c>true</c> if this instance is private; otherwise, <c>false</c>.</value>
        public bool IsPrivate
        {
            get => _note.IsPrivate;

            set
            {
                if ( _note.IsPrivate != value )
                {
                    OnPropertyChanging( nameof( IsPrivate ) );
                    _note.IsPrivate = value;
                    OnPropertyChanged( nameof( IsPrivate ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets if the current person can delete the note.
        /// </summary>
        /// <value><c>true</c> if this instance can delete; otherwise, <c>false</c>.</value>
        public bool CanDelete
        {
            get => _note.CanDelete;

            set
            {
                if ( _note.CanDelete != value )
                {
                    OnPropertyChanging( nameof( CanDelete ) );
                    _note.CanDelete = value;
                    OnPropertyChanged( nameof( CanDelete ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets if the current person can edit the note.
        /// </summary>
        /// <value><c>true</c> if this instance can edit; otherwise, <c>false</c>.</value>
        public bool CanEdit
        {
            get => _note.CanEdit;

            set
            {
                if ( _note.CanEdit != value )
                {
                    OnPropertyChanging( nameof( CanEdit ) );
                    _note.CanEdit = value;
                    OnPropertyChanged( nameof( CanEdit ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets if the current person can reply to this note.
        /// </summary>
        /// <value><c>true</c> if this instance can reply; otherwise, <c>false</c>.</value>
        public bool CanReply
        {
            get => _note.CanReply;

            set
            {
                if ( _note.CanReply != value )
                {
                    OnPropertyChanging( nameof( CanReply ) );
                    _note.CanReply = value;
                    OnPropertyChanged( nameof( CanReply ) );
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NoteContextViewModel"/> class.
        /// </summary>
        public NoteContextViewModel( Note note )
        {
            _note = note;

            // PlainText has no backing change notification of its own, so it must be filled here
            // before any binding reads it.
            UpdatePlainText();
        }
        #endregion Constructors

        #region Methods

         /// <summary>
        /// Updates the plain text.
        /// </summary>
        public void UpdatePlainText()
        {
            // Only the first element of the parser's result is used. Direct calls here do not
            // raise PropertyChanged for PlainText, so callers outside the Text setter must notify
            // on their own.
            var noteHelper = new NoteHelper();

            var plainText = noteHelper.ParseNoteHtml( _note.Text ).Item1;

            PlainText = plainText;
        }

        #endregion Methods
    }
}
