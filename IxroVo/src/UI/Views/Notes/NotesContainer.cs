using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows.Input;

using Humanizer;

using Microsoft.Maui.Controls;

using IxroVo.Commands;
using IxroVo.UI.Behaviors;
using IxroVo.Utilities;
using IxroVo.ViewModels;

using Cms = IxroVo.Cms;

namespace IxroVo.UI.Views.Notes
{
    /// <summary>
    /// A container view that displays notes (and child notes).
    /// </summary>
    internal class NotesContainer : ContentView
    {
        /// <summary>
        /// Argument list that gets sent from event handler for when a note is selected.
        /// </summary>
        public class NotesContainerNoteSelectedEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the unique identifier of the selected note.
            /// </summary>
            /// <value>
            /// The unique identifier of the selected note.
            /// </value>
            public Guid Guid { get; set; }

            /// <summary>
            /// Gets or sets the note that was selected.
            /// </summary>
            /// <value>
            /// The note that was selected.
            /// </value>
            public NoteContextViewModel Note { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="NotesContainerNoteSelectedEventArgs"/> class.
            /// </summary>
            /// <param name="note">The note.</param>
            protected internal NotesContainerNoteSelectedEventArgs( NoteContextViewModel note )
            {
                Note = note;
                Guid = note.Guid;
            }
        }

        #region Events

        /// <summary>
        /// Occurs when note is selected.
        /// </summary>
        public event EventHandler<NotesContainerNoteSelectedEventArgs> NoteSelected;

        /// <summary>
        /// Occurs when [edit note pressed].
        /// </summary>
        public event EventHandler EditNotePressed;

        /// <summary>
        /// Occurs when [delete note pressed].
        /// </summary>
        public event EventHandler DeleteNotePressed;

        #endregion Events

        #region Properties

        private NoteContextViewModel _parentNote;
        /// <summary>
        /// Gets or sets the parent note. It will be shown at the top of the list.
        /// </summary>
        /// <value>
        /// The parent note.
        /// </value>
        public NoteContextViewModel ParentNote
        {
            get => _parentNote;

            set
            {
                if ( _parentNote != value )
                {
                    OnPropertyChanging();
                    _parentNote = value;
                    OnPropertyChanged();

                    if ( _collectionView != null )
                    {
                        // The header is rebuilt because GetHeaderView binds the edit and delete
                        // icons to a fixed note instance, so an old header would still reflect the
                        // previous note.
                        _collectionView.Header = ParentNote != null ? GetHeaderView() : null;
                    }
                }
            }
        }

        /// <summary>
        /// The empty view template property
        /// </summary>
        public static readonly BindableProperty EmptyViewTemplateProperty =
            BindableProperty.Create( nameof( EmptyViewTemplate ), typeof( DataTemplate ), typeof( NotesContainer ), default( DataTemplate ), BindingMode.OneWay, propertyChanged: EmptyViewTemplateChanged );

        private static void EmptyViewTemplateChanged( BindableObject bindable, object oldValue, object newValue )
        {
            var view = ( NotesContainer ) bindable;

            // With a parent note the header itself is the content, so the empty view is kept off
            // to avoid covering the parent when it has no replies. The same rule is applied at
            // setup.
            if ( view._collectionView != null && view.ParentNote == null )
            {
                view._collectionView.EmptyView = view.EmptyViewTemplate?.CreateContent();
            }
        }

        /// <summary>
        /// Gets or sets the empty view template.
        /// </summary>
        /// <value>
        /// The empty view template.
        /// </value>
        public DataTemplate EmptyViewTemplate
        {
            get => ( DataTemplate ) GetValue( EmptyViewTemplateProperty );

            set => SetValue( EmptyViewTemplateProperty, value );
        }

        /// <summary>
        /// The load more notes command property
        /// </summary>
        public static readonly BindableProperty LoadMoreNotesCommandProperty =
            BindableProperty.Create( nameof( LoadMoreNotesCommand ), typeof( ICommand ), typeof( NotesContainer ), default( ICommand ), BindingMode.OneWay, propertyChanged: LoadMoreNotesCommandChanged );

        private static void LoadMoreNotesCommandChanged( BindableObject bindable, object oldValue, object newValue )
        {
            var view = ( NotesContainer ) bindable;

            if ( view._collectionView != null )
            {
                // The list always calls the private wrapper and never the bound command directly.
                // The wrapper adds the delay and the CanExecute check. A null command removes the
                // threshold trigger completely.
                view._collectionView.RemainingItemsThresholdReachedCommand = newValue != null ? view._collectionViewLoadMoreCommand : null;
            }
        }

        /// <summary>
        /// Gets or sets the load more notes command.
        /// </summary>
        /// <value>
        /// The load more notes command.
        /// </value>
        public ICommand LoadMoreNotesCommand
        {
            get => ( ICommand ) GetValue( LoadMoreNotesCommandProperty );

            set => SetValue( LoadMoreNotesCommandProperty, value );
        }

        /// <summary>
        /// The load more notes command parameter property
        /// </summary>
        public static readonly BindableProperty LoadMoreNotesCommandParameterProperty =
            BindableProperty.Create( nameof( LoadMoreNotesCommandParameter ), typeof( Object ), typeof( NotesContainer ), default(object), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the load more notes command parameter.
        /// </summary>
        /// <value>
        /// The load more notes command parameter.
        /// </value>
        public object LoadMoreNotesCommandParameter
        {
            get => GetValue( LoadMoreNotesCommandParameterProperty );

            set => SetValue( LoadMoreNotesCommandParameterProperty, value );
        }

        private ObservableCollection<NoteContextViewModel> _notes;
        /// <summary>
        /// Gets or sets the child notes. They will be displayed in the collection view.
        /// </summary>
        /// <value>
        /// The child notes.
        /// </value>
        public IList<NoteContextViewModel> Notes
        {
            get => _notes;

            set
            {
                // Detach the handler from the old collection first, or a replaced collection would
                // keep raising HasChildNotes changes for this view.
                if ( _notes != null )
                {
                    _notes.CollectionChanged -= Notes_CollectionChanged;
                }

                OnPropertyChanging();
                // The incoming list is copied, so later changes to the caller's list are not seen
                // here and changes here do not reach the caller. Passing null throws, because the
                // ObservableCollection constructor rejects a null source.
                _notes = new ObservableCollection<NoteContextViewModel>( value );
                _notes.CollectionChanged += Notes_CollectionChanged;
                OnPropertyChanged();
                // HasChildNotes is derived from Notes, so it must be raised by hand whenever the
                // collection is swapped.
                OnPropertyChanged( nameof( HasChildNotes ) );
            }
        }

        private void Notes_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Raised on every add, remove or reset so the "Child Notes" label and separator in the
            // header show or hide as the count crosses zero.
            OnPropertyChanged( nameof( HasChildNotes ) );

            // An odd thing happens when you enable header reusability and only show the header when at least 1 item exists. This checks to see if we changed the state of the view and ensures the header is visible.
            if ( _collectionView?.Header is View view )
            {
                // Dispatched so the header is measured again after the collection view has applied
                // the change, not while the change is still being handled.
                Dispatcher.Dispatch( () => ( ( IView ) view ).InvalidateMeasure() );
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has child notes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has child notes; otherwise, <c>false</c>.
        /// </value>
        public bool HasChildNotes => Notes?.Count > 0;

        private NoteContextViewModel _selectedNote;
        /// <summary>
        /// Gets or sets the note that is currently selected.
        /// </summary>
        /// <value>
        /// The note that is currently selected.
        /// </value>
        public NoteContextViewModel SelectedNote
        {
            get => _selectedNote;

            set
            {
                if ( _selectedNote == value )
                {
                    return;
                }

                OnPropertyChanging();
                _selectedNote = value;

                if ( _collectionView != null )
                {
                    // Kept in sync in both directions. Setting the same note again returns early
                    // above, so NoteSelected does not fire twice for one choice.
                    _collectionView.SelectedItem = value;
                }

                OnPropertyChanged();
                // Raised after the property change so that handlers reading SelectedNote see the
                // new value. A null selection clears the state but raises no event.
                OnNoteSelected( value );
            }
        }

        /// <summary>
        /// Gets or sets the default profile image URL that will be used for notes without a person photo URL.
        /// </summary>
        /// <value>The default profile image URL.</value>
        public string DefaultProfileImageUrl { get; set; }

        #endregion Properties

        #region Fields

        /// <summary>
        /// The collection view that displays the notes to the user.
        /// </summary>
        private CollectionView _collectionView;

        /// <summary>
        /// The command to execute when the collection view reaches the bottom.
        /// </summary>
        private readonly AsyncCommand _collectionViewLoadMoreCommand;

        /// <summary>
        /// The open swipe views. This is used to know which controls need to be closed.
        /// </summary>
        private readonly List<SwipeView> _openSwipeViews = new List<SwipeView>();

        private bool _isSwiping;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="NotesContainer"/> class.
        /// </summary>
        public NotesContainer()
        {
            _notes = new ObservableCollection<NoteContextViewModel>();
            _notes.CollectionChanged += Notes_CollectionChanged;

            _collectionViewLoadMoreCommand = new AsyncCommand( async () =>
            {
                /*
                    Hovering this call to a delay here allows the loading indicator to display in the list while more notes are
                    prepared to be displayed. If we don't do this there is no time for the loading indicator to show and then
                    be obstructed by the new notes that are displayed shortly after.

                    The reason for the "await" is to set the scope of the TaskScheduler to be the main thread. If we don't do this
                    then we run into threading issues with the new DelayMethod in .Net 6/7/8.
                 */
                await Task.Delay( 1 );

                // The bound command is read when the load runs, not when it is scheduled, so a
                // command or parameter changed in the meantime is honoured. CanExecute is checked
                // to keep a busy command from running twice.
                if ( LoadMoreNotesCommand != null && LoadMoreNotesCommand.CanExecute( LoadMoreNotesCommandParameter ) )
                {
                    LoadMoreNotesCommand.Execute( LoadMoreNotesCommandParameter );
                }
            } );
        }

        /// <summary>
        /// Invoked whenever the element has been assigned a new parent.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Content is built lazily the first time the view is attached. Moving the view to a
            // new parent later does not rebuild it, because Content is already set.
            if ( Content is null && Parent is not null )
            {
                SetupContent();
            }
        }

        /// <summary>
        /// Set up all the content for this view.
        /// </summary>
        private void SetupContent()
        {
            // Older servers get a bundled placeholder image. It has to be set before the item
            // templates are created, because each avatar binding reads DefaultProfileImageUrl as
            // its TargetNullValue when it is built.
            if ( AppState.Current.RockServerVersion < new Version( 1, 14, 1 ) )
            {
                DefaultProfileImageUrl = "resource://IxroVo.Resources.person-no-photo-unknown.svg";
            }

            _collectionView = new CollectionView
            {
                ItemTemplate = new IndexTemplateSelector
                {
                    FirstItemTemplate = new DataTemplate( () => GetItemView( true, false ) ),
                    ItemTemplate = new DataTemplate( () => GetItemView( false, false ) ),
                    LastItemTemplate = new DataTemplate( () => GetItemView( false, true ) ),
                    SingleItemTemplate = new DataTemplate( () => GetItemView( true, true ) )
                },
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.Fill,
                RemainingItemsThreshold = 10,
                RemainingItemsThresholdReachedCommand = LoadMoreNotesCommand != null ? _collectionViewLoadMoreCommand : null,
                Header = ParentNote != null ? GetHeaderView() : null,
                EmptyView = ParentNote == null ? EmptyViewTemplate?.CreateContent() : null
            }
            .AddCssClass( "notes-container" );

            _collectionView.SetBinding( CollectionView.ItemsSourceProperty, new Binding( nameof( Notes ), source: this ) );

            Content = _collectionView;

            // Runs the load-more step once at setup, so the first page is requested without
            // waiting for the user to scroll near the end of an empty list.
            _collectionViewLoadMoreCommand.ExecuteAsync();
        }

        /// <summary>
        /// Gets the header view.
        /// </summary>
        /// <returns>View.</returns>
        private View GetHeaderView()
        {
            var grid = new Grid().AddCssClass( "note-header" );

            grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
            grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
            grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

            // Add Note
            var noteView = GetItemContentView( false, false, false, false, false );
            noteView.BindingContext = ParentNote;
            grid.Add( noteView, 0 );

            // Edit Note Icon
            var editIcon = new Cms.Icon
            {
                IconClass = "pencil-alt",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            }
            .AddCssClass( "note-edit-icon text-interface-medium body" );
            editIcon.Tapped += ( s, e ) => EditNotePressed?.Invoke( this, EventArgs.Empty );
            // The binding source is the ParentNote captured now, which is why a change of
            // ParentNote must rebuild the header instead of only setting a BindingContext.
            editIcon.SetBinding( IsVisibleProperty, new Binding( nameof( NoteContextViewModel.CanEdit ), source: ParentNote ) );

            // Delete Note Icon
            var deleteIcon = new Cms.Icon
            {
                IconClass = "trash-alt",
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            }
            .AddCssClass( "note-delete-icon text-interface-medium body" );
            deleteIcon.Tapped += ( s, e ) => DeleteNotePressed?.Invoke( this, EventArgs.Empty );
            deleteIcon.SetBinding( IsVisibleProperty, new Binding( nameof( NoteContextViewModel.CanDelete ), source: ParentNote ) );

            // Child Note Label
            var childNotes = new Label
            {
                Text = "Child Notes"
            }
            .AddCssClass( "note-child-notes title2 text-interface-stronger bold" );

            // Edit and delete actions below the note
            var actionsStack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Spacing = 8,
                Children =
                {
                    editIcon,
                    deleteIcon
                }
            }
            .AddCssClass( "mx-16" );
            grid.Add( actionsStack, 0, 1 );

            // Child notes heading separator
            var separator = new Cms.Divider
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End
            };
            childNotes.SetBinding( IsVisibleProperty, new Binding( nameof( HasChildNotes ), source: this ) );
            separator.SetBinding( IsVisibleProperty, new Binding( nameof( HasChildNotes ), source: this ) );
            var childNotesHeaderStack = new StackLayout
            {
                Children =
                {
                    childNotes,
                    separator,
                }
            }
            .AddCssClass( "spacing-8 mx-16" );
            grid.Add( childNotesHeaderStack, 0, 2 );

            return grid;
        }

        /// <summary>
        /// Gets the item content view.
        /// </summary>
        /// <param name="showReadMore">if set to <c>true</c> [show read more].</param>
        /// <param name="showReplyCount">if set to <c>true</c> [show reply count].</param>
        /// <param name="showSeparator">if set to <c>true</c> [show separator].</param>
        /// <param name="enableTap">if set to <c>true</c> [enable tap].</param>
        /// <param name="limitNoteText">if set to <c>true</c> [limit note text].</param>
        /// <returns>View.</returns>
        private View GetItemContentView( bool showReadMore, bool showReplyCount, bool showSeparator, bool enableTap, bool limitNoteText )
        {
            var itemContainerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }, // Header (name, date, lock)
                    new RowDefinition { Height = GridLength.Star }, // Note Text
                    new RowDefinition { Height = GridLength.Auto }, // Reply Count
                    new RowDefinition { Height = GridLength.Auto }  // Alert Bar
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },   // Avatar
                    new ColumnDefinition { Width = GridLength.Star },   // Name, Lock, & Text
                    new ColumnDefinition { Width = GridLength.Auto }    // Read More & Date
                },
                MinimumHeightRequest = 64
            }
            .AddCssClass( "note-container bg-interface-softer gap-column-8" );

            // Padding is only added in the non-legacy style. Legacy mode relies on its own CSS for
            // spacing.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                itemContainerGrid.AddCssClass( "pt-8 px-16" );
            }

            if ( enableTap )
            {
                itemContainerGrid.GestureRecognizers.Add( new TapGestureRecognizer
                {
                    Command = new Command( () =>
                    {
                        // Open swipe actions are closed before selecting, so a row revealed on
                        // another note does not stay open after the tap.
                        CloseSwipes();
                        // BindingContext is read when the tap happens, not captured when the row
                        // is built, because recycled rows get a new note.
                        SelectedNote = ( NoteContextViewModel ) itemContainerGrid.BindingContext;
                    } )
                } );
            }

            var alertBehavior = new AddCssClassWhenTrue
            {
                ClassName = "note-is-alert bg-danger-soft"
            };
            alertBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, nameof( NoteContextViewModel.IsAlert ) );
            itemContainerGrid.Behaviors.Add( alertBehavior );

            var imageView = new Cms.Avatar
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 32,
                WidthRequest = 32,
                ShowStroke = true
            }
            .AddCssClass( "note-author-image" );
            // A note with no photo URL falls back to DefaultProfileImageUrl, read at the time this
            // view is built.
            imageView.SetBinding( Cms.Avatar.SourceProperty, new Binding( nameof( NoteContextViewModel.PhotoUrl ) ) { TargetNullValue = DefaultProfileImageUrl } );
            itemContainerGrid.Add( imageView, 0, 0 );
            // The avatar spans the header and text rows, so the note text starts beside it instead
            // of below it.
            Grid.SetRowSpan( imageView, 2 );

            var noteAuthor = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            }
            .AddCssClass( "note-author body bold text-interface-stronger" );
            noteAuthor.SetBinding( Label.TextProperty, nameof( NoteContextViewModel.Name ) );

            var privateLockIcon = new Cms.Icon
            {
                IconClass = "lock",
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            }
            .AddCssClass( "note-private-icon text-interface-medium" );
            privateLockIcon.SetBinding( VisualElement.IsVisibleProperty, nameof( NoteContextViewModel.IsPrivate ) );

            var nameContentView = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    noteAuthor,
                    privateLockIcon
                }
            };
            itemContainerGrid.Add( nameContentView, 1, 0 );

            var noteText = new Label
            {
                VerticalOptions = LayoutOptions.Start
            }
            .AddCssClass( "note-text footnote text-interface-strong" );
            noteText.SetBinding( Label.TextProperty, nameof( NoteContextViewModel.PlainText ) );
            if ( limitNoteText )
            {
                noteText.MaxLines = 2;
                noteText.LineBreakMode = LineBreakMode.TailTruncation;
            }
            itemContainerGrid.Add( noteText, 1, 1 );
            // The text also spans the date column, so long notes use the full width under the
            // date.
            Grid.SetColumnSpan( noteText, 2 );

            // Add Reply Count if we should show it
            if ( showReplyCount )
            {
                var replyCount = new Label().AddCssClass( "note-reply-count footnote text-info-strong" );

                // Humanizer's PluralizeIf turns "Reply" into "Replies" for any count except 1, for
                // example "1 Reply" and "3 Replies".
                replyCount.SetBinding( Label.TextProperty, nameof( NoteContextViewModel.ReplyCount ), converter: new CustomValueConverter<int, string>( count => $"{count} {"Reply".PluralizeIf( count != 1 )}" ) );
                // Zero replies hides the label completely instead of showing "0 Replies".
                replyCount.SetBinding( IsVisibleProperty, new Binding( nameof( NoteContextViewModel.ReplyCount ), converter: new CustomValueConverter<int, bool>( count => count > 0 ) ) );

                itemContainerGrid.Add( replyCount, 1, 2 );
            }

            // Add Date at the end of the note.
            var date = new Label
            {
                VerticalOptions = LayoutOptions.Center
            }
            .AddCssClass( "note-date text-interface-strong caption2" );
            // The age is worked out only when the binding updates, so it does not advance while a
            // row stays on screen. For example, a note from 3 hours ago shows "3 hours ago".
            date.SetBinding( Label.TextProperty, nameof( NoteContextViewModel.Date ), converter: new CustomValueConverter<DateTimeOffset, string>( date => $"{( DateTimeOffset.Now - date ).Humanize()} ago" ) );

            if ( showReadMore )
            {
                var readMore = new Cms.Icon
                {
                    IconClass = "chevron-right",
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12
                }
                .AddCssClass( "note-read-more-icon text-interface-strong" );

                var dateLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4,
                    VerticalOptions = LayoutOptions.Start,
                    Children =
                    {
                        date,
                        readMore
                    }
                };

                itemContainerGrid.Add( dateLayout, 2, 0 );
            }
            else
            {
                itemContainerGrid.Add( date, 2, 0 );
            }

            // Add a separator if requested.
            if ( showSeparator )
            {
                // Add an empty space below the separator to make it easier to read when tap / reading notes.
                var separator = new Cms.Divider
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End
                }
                .AddCssClass( "separator" );
                var separatorContentView = new ContentView
                {
                    MinimumHeightRequest = 9,
                    VerticalOptions = LayoutOptions.End,
                    Content = separator
                };

                itemContainerGrid.Add( separatorContentView, 0, 3 );
                Grid.SetColumnSpan( separatorContentView, 3 );
            }

            return itemContainerGrid;
        }

        /// <summary>
        /// Gets the view that will be shown for each note item.
        /// </summary>
        /// <param name="isFirst">Whether the note is the first shown in the list.</param>
        /// <param name="isLast">Whether the note is the last shown in the list.</param>
        /// <returns>View.</returns>
        private View GetItemView( bool isFirst, bool isLast )
        {
            // Every list row shows the chevron and reply count, allows a tap and limits text to
            // two lines. Only the last row leaves out the bottom separator.
            var itemContainerGrid = GetItemContentView( true, true, !isLast, true, true );

            var deleteItem = IconSwipeItem.NewDeleteItem();
            deleteItem.SetBinding( SwipeItemView.CommandProperty, new Binding( nameof( NoteContextViewModel.DeleteCommand ) ) );
            deleteItem.SetBinding( SwipeItemView.CommandParameterProperty, new Binding( "." ) );
            deleteItem.SetBinding( IsVisibleProperty, new Binding( nameof( NoteContextViewModel.CanDelete ) ) );

            var editItem = IconSwipeItem.NewEditItem();
            editItem.SetBinding( SwipeItemView.CommandProperty, new Binding( nameof( NoteContextViewModel.EditCommand ) ) );
            editItem.SetBinding( SwipeItemView.CommandParameterProperty, new Binding( "." ) );
            editItem.SetBinding( IsVisibleProperty, new Binding( nameof( NoteContextViewModel.CanEdit ) ) );

            var swipeView = new SwipeView
            {
                Content = itemContainerGrid,
                RightItems = new SwipeItems
                {
                    deleteItem,
                    editItem
                }
            };

            swipeView.SwipeEnded += ( s, e ) =>
            {
                _isSwiping = false;
                // The view is only recorded when a swipe ends. This list is what CloseSwipes
                // clears, so a view that is never recorded stays open.
                _openSwipeViews.Add( ( SwipeView ) s );
            };

            swipeView.SwipeStarted += ( s, e ) =>
            {
                // Selection events are held back from now until the swipe ends, so a swipe that
                // deletes a row cannot also select it while the list indices are changing.
                _isSwiping = true;

                CloseSwipes();
            };

            return swipeView;
        }

        /// <summary>
        /// Closes the open SwipeViews on this control.
        /// </summary>
        private void CloseSwipes()
        {
            // The list is emptied from the front while closing, so every view is closed once and
            // the list ends up empty.
            while ( _openSwipeViews.Count > 0 )
            {
                _openSwipeViews[0].Close();
                _openSwipeViews.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// Raises the <see cref="E:NoteSelected" /> event.
        /// </summary>
        /// <param name="note">The note.</param>
        protected virtual void OnNoteSelected( NoteContextViewModel note )
        {
            /*
                Making sure the selection doesn't immediately trigger
                event and cause the app to crash (due to index not
                matching the list when deleting an item).
            */
            if ( _isSwiping )
            {
                return;
            }

            if ( note != null )
            {
                NoteSelected?.Invoke( this, new NotesContainerNoteSelectedEventArgs( note ) );
            }
        }
    }
}
