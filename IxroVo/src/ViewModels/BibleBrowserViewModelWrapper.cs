using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile;
using IxroVo.Utilities.Dynamic;

using org.velvovik.Bible.Common;
using org.velvovik.Bible.Common.Rest;

using static org.velvovik.Bible.Common.BibleReference;
using IxroVo.RestServices;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// Creates a ViewModel wrapper around the simplistic MobileBibleBrowser that has
    /// more robust functions and event handling.
    /// </summary>
    public class BibleBrowserViewModelWrapper : BindableObjectWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BibleBrowserViewModelWrapper" /> class.
        /// </summary>
        /// <param name="baseObject">The base object to be wrapped.</param>
        /// <param name="books">The books that are able to be used by the wrapper.</param>
        public BibleBrowserViewModelWrapper( object baseObject, IReadOnlyList<BookDetail> books )
            : base( baseObject )
        {
            // The list is copied so that navigation uses a private snapshot, and later changes to
            // the caller's list do not move book indexes under the view model.
            BibleBrowser = new BibleBrowserViewModelInternal( new List<BookDetail>( books ) );
        }

        /// <summary>
        /// Gets or sets the bible browser view model.
        /// </summary>
        /// <value>The bible browser view model.</value>
        public BibleBrowserViewModelInternal BibleBrowser { get; set; }

        /// <summary>
        /// An view model that handles the navigation of a bible.
        /// </summary>
        public class BibleBrowserViewModelInternal : BindableObject
        {
            #region Properties and Fields

            /// <summary>
            /// The books that can be navigated.
            /// </summary>
            private readonly IList<BookDetail> _books;

            /// <summary>
            /// The API used to look up the audio URL.
            /// </summary>
            private readonly BibleApi _bibleApi;

            /// <summary>
            /// The reference backing property.
            /// </summary>
            public static readonly BindableProperty ReferenceProperty = BindableProperty.Create( "Reference",
                typeof( string ),
                typeof( BibleBrowserViewModelInternal ),
                default( string ),
                BindingMode.TwoWay,
                null,
                ( bindable, oldValue, newValue ) =>
                {
                    var browser = ( BibleBrowserViewModelInternal ) bindable;

                    // Every write to Reference lands here, including the one this handler makes
                    // itself, so the text is parsed again on each set. That second pass leaves the
                    // same value, which is why it stops.
                    browser.UpdateReferenceFromText( ( string ) newValue );
                } );

            /// <summary>
            /// Gets or sets the reference of the current selection.
            /// </summary>
            /// <value>The reference of the current selection.</value>
            public string Reference
            {
                get => ( string ) GetValue( ReferenceProperty );
                set => SetValue( ReferenceProperty, value );
            }

            /// <summary>
            /// The reading backing property.
            /// </summary>
            public static readonly BindableProperty ReadingProperty = BindableProperty.Create( "Reading",
                typeof( Reading ),
                typeof( BibleBrowserViewModelInternal ),
                null,
                BindingMode.OneWay );

            /// <summary>
            /// Gets or sets the reading to use when showing the content.
            /// </summary>
            /// <value>The reading to use when showing the content.</value>
            public Reading Reading
            {
                get => ( Reading ) GetValue( ReadingProperty );
                set => SetValue( ReadingProperty, value );
            }

            /// <summary>
            /// The audio URL backing property.
            /// </summary>
            public static readonly BindableProperty AudioUrlProperty = BindableProperty.Create( "AudioUrl",
                typeof( string ),
                typeof( BibleBrowserViewModelInternal ),
                null,
                BindingMode.OneWay );

            /// <summary>
            /// Gets or sets the audio URL to used when playing the audio.
            /// </summary>
            /// <value>The audio URL to used when playing the audio.</value>
            public string AudioUrl
            {
                get => ( string ) GetValue( AudioUrlProperty );
                set => SetValue( AudioUrlProperty, value );
            }

            /// <summary>
            /// Gets or sets the name of the current book.
            /// </summary>
            /// <value>The name of the current book.</value>
            public string CurrentBook { get; private set; }

            /// <summary>
            /// Gets or sets the current chapter number in the book.
            /// </summary>
            /// <value>The current chapter number in the book.</value>
            public int CurrentChapter { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a previous book or chapter that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a previous book or chapter to navigate to; otherwise, <c>false</c>.</value>
            public bool HasPreviousBookOrChapter { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a previous book that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a previous book to navigate to; otherwise, <c>false</c>.</value>
            public bool HasPreviousBook { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a previous chapter that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a previous chapter to navigate to; otherwise, <c>false</c>.</value>
            public bool HasPreviousChapter { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a next book or chapter that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a next book or chapter to navigate to; otherwise, <c>false</c>.</value>
            public bool HasNextBookOrChapter { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a next book that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a next book to navigate to; otherwise, <c>false</c>.</value>
            public bool HasNextBook { get; private set; }

            /// <summary>
            /// Gets or sets a value indicating whether there is a next chapter that
            /// can be navigated to.
            /// </summary>
            /// <value><c>true</c> if there is a next chapter to navigate to; otherwise, <c>false</c>.</value>
            public bool HasNextChapter { get; private set; }

            /// <summary>
            /// Gets or sets the command to use when showing the Bible references.
            /// </summary>
            /// <value>The command to use when showing the Bible references.</value>
            public ICommand ShowPickerCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the next book or chapter.
            /// </summary>
            /// <value>The command to use when showing the next book or chapter.</value>
            public ICommand ShowNextBookOrChapterCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the next book.
            /// </summary>
            /// <value>The command to use when showing the next book.</value>
            public ICommand ShowNextBookCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the next chapter.
            /// </summary>
            /// <value>The command to use when showing the next chapter.</value>
            public ICommand ShowNextChapterCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the previous book or chapter.
            /// </summary>
            /// <value>The command to use when showing the previous book or chapter.</value>
            public ICommand ShowPreviousBookOrChapterCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the previous book.
            /// </summary>
            /// <value>The command to use when showing the previous book.</value>
            public ICommand ShowPreviousBookCommand { get; set; }

            /// <summary>
            /// Gets or sets the command to use when showing the previous chapter.
            /// </summary>
            /// <value>The command to use when showing the previous chapter.</value>
            public ICommand ShowPreviousChapterCommand { get; set; }

            #endregion Properties and Fields

            #region Methods

            /// <summary>
            /// Initializes a new instance of the <see cref="BibleBrowserViewModelInternal" /> class.
            /// </summary>
            /// <param name="books">The books that will be used by the view model to navigate.</param>
            public BibleBrowserViewModelInternal( IList<BookDetail> books )
            {
                _books = books;

                ShowNextBookOrChapterCommand = new Command( () => ShowNext( true, true ) );
                ShowNextBookCommand = new Command( () => ShowNext( true, false ) );
                ShowNextChapterCommand = new Command( () => ShowNext( false, true ) );

                ShowPreviousBookOrChapterCommand = new Command( () => ShowPrevious( true, true ) );
                ShowPreviousBookCommand = new Command( () => ShowPrevious( true, false ) );
                ShowPreviousChapterCommand = new Command( () => ShowPrevious( false, true ) );

                _bibleApi = new BibleApi();
            }

            /// <summary>
            /// Updates the internal references based on the text passed in.
            /// </summary>
            /// <param name="text">The text to be used when updating the reference.</param>
            void UpdateReferenceFromText( string text )
            {
                // Any text that does not parse gives a null reference. Further down, a null
                // reference keeps the raw text, clears the current book and sets the chapter to 0.
                var reference = FromReferences( text ).FirstOrDefault();

                // Ensure the book name is the full name (not abbreviated).
                reference = GetRealReference( reference );

                // A reference that resolved is written back in its normalized form with the full
                // book name, so "jn 3" would become the book's full name followed by 3. Unresolved
                // text stays as the user typed it.
                Reference = reference?.ToString() ?? text;
                // The audio URL is built from the normalized Reference, not from the raw input.
                AudioUrl = _bibleApi.GetUrlForAudio( Reference );

                // Only the first chapter of a reference drives navigation. A range such as 3-5 is
                // tracked as chapter 3.
                UpdateInternalValues( reference?.Book, reference?.Chapters.FirstOrDefault() ?? 0 );
            }

            /// <summary>
            /// Updates the reference from book and chapter (safe from exceptions).
            /// </summary>
            /// <param name="bookName">Name of the book.</param>
            /// <param name="chapter">The chapter.</param>
            internal void UpdateReferenceFromValues( string bookName, int chapter )
            {
                // A plain "Book Chapter" string is set here. Reference's change handler then
                // parses it, updates CurrentBook, CurrentChapter and the navigation flags, and
                // sets AudioUrl once more.
                Reference = $"{bookName} {chapter}";
                AudioUrl = _bibleApi.GetUrlForAudio( Reference );
            }

            /// <summary>
            /// Gets a real reference based on the book abbreviations included.
            /// </summary>
            /// <param name="originalReference">The original reference emitted from the TryParse command.</param>
            /// <returns>A reference that includes the full book name (not the abbreviation).</returns>
            BibleReference GetRealReference( BibleReference originalReference )
            {
                if ( originalReference == null )
                {
                    return null;
                }

                // Matching is case-insensitive on either the full name or any abbreviation, and
                // the first book in list order wins if two share an abbreviation.
                var book = _books.FirstOrDefault( a => a.Name.Equals( originalReference.Book, StringComparison.OrdinalIgnoreCase ) ||
                    a.Abbreviations.Any( b => b.Equals( originalReference.Book, StringComparison.OrdinalIgnoreCase ) ) );

                if ( book == null )
                {
                    // An unknown book gives null, so the caller keeps the raw text and navigation
                    // is disabled.
                    return null;
                }

                // The rebuilt reference keeps only the first chapter, and any verse detail in the
                // input is dropped.
                return new BibleReference( $"{book.Name} {originalReference.Chapters.First()}" );
            }

            /// <summary>
            /// Updates the internal values based on the book and chapter passed in.
            /// </summary>
            /// <param name="bookName">Name of the book.</param>
            /// <param name="chapter">The chapter.</param>
            void UpdateInternalValues( string bookName, int chapter )
            {
                // Change notifications fire only when a value really changes. This keeps bindings
                // from refreshing when the same chapter is set again.
                if ( CurrentBook != bookName )
                {
                    OnPropertyChanging( nameof( CurrentBook ) );
                    CurrentBook = bookName;
                    OnPropertyChanged( nameof( CurrentBook ) );
                }

                if ( CurrentChapter != chapter )
                {
                    OnPropertyChanging( nameof( CurrentChapter ) );
                    CurrentChapter = chapter;
                    OnPropertyChanged( nameof( CurrentChapter ) );
                }

                // This lookup uses an exact, case-sensitive name match. It works because
                // CurrentBook always holds the full name taken from _books.
                var detail = _books.FirstOrDefault( a => a.Name == bookName );
                var bookIndex = detail != null ? _books.IndexOf( detail ) : -1;
                var totalBooks = _books.Count;

                // Track if we have a book or chapter prior to this one. We can just use the chapter number
                // as chapters are always numbered starting at 1.
                var hasPreviousBook = detail != null && bookIndex > 0;
                // Chapter 1 has no previous chapter, but it can still have a previous book.
                // Example: index 5, chapter 1 gives hasPreviousBook true and hasPreviousChapter
                // false.
                var hasPreviousChapter = detail != null && chapter > 1;
                var hasPreviousBookOrChapter = hasPreviousBook || hasPreviousChapter;

                // Track if we have a book or chapter that can move us forward.
                var hasNextBook = detail != null && bookIndex + 1 < totalBooks;
                // If the book is unknown, every flag is false. The navigation commands then do
                // nothing.
                var hasNextChapter = detail != null && chapter < detail.ChapterCount;
                var hasNextBookOrChapter = hasNextBook || hasNextChapter;

                if ( HasNextBookOrChapter != hasNextBookOrChapter )
                {
                    OnPropertyChanging( nameof( HasNextBookOrChapter ) );
                    HasNextBookOrChapter = hasNextBookOrChapter;
                    OnPropertyChanged( nameof( HasNextBookOrChapter ) );
                }

                if ( HasNextBook != hasNextBook )
                {
                    OnPropertyChanging( nameof( HasNextBook ) );
                    HasNextBook = hasNextBook;
                    OnPropertyChanged( nameof( HasNextBook ) );
                }

                if ( HasNextChapter != hasNextChapter )
                {
                    OnPropertyChanging( nameof( HasNextChapter ) );
                    HasNextChapter = hasNextChapter;
                    OnPropertyChanged( nameof( HasNextChapter ) );
                }

                if ( HasPreviousBookOrChapter != hasPreviousBookOrChapter )
                {
                    OnPropertyChanging( nameof( HasPreviousBookOrChapter ) );
                    HasPreviousBookOrChapter = hasPreviousBookOrChapter;
                    OnPropertyChanged( nameof( HasPreviousBookOrChapter ) );
                }

                if ( HasPreviousBook != hasPreviousBook )
                {
                    OnPropertyChanging( nameof( HasPreviousBook ) );
                    HasPreviousBook = hasPreviousBook;
                    OnPropertyChanged( nameof( HasPreviousBook ) );
                }

                if ( HasPreviousChapter != hasPreviousChapter )
                {
                    OnPropertyChanging( nameof( HasPreviousChapter ) );
                    HasPreviousChapter = hasPreviousChapter;
                    OnPropertyChanged( nameof( HasPreviousChapter ) );
                }
            }

            /// <summary>
            /// The chapter is tried before the book. With both allowed, the last chapter of a book
            /// goes to chapter 1 of the next book. At the last chapter of the last book, nothing
            /// changes.
            /// </summary>
            private void ShowNext( bool canMoveBook, bool canMoveChapter )
            {
                var detail = _books.FirstOrDefault( a => a.Name == CurrentBook );

                if ( detail == null )
                {
                    return;
                }
                else if ( canMoveChapter && CurrentChapter + 1 <= detail.ChapterCount )
                {
                    UpdateReferenceFromValues( detail.Name, CurrentChapter + 1 );
                }
                else if ( canMoveBook )
                {
                    var index = _books.IndexOf( detail );

                    if ( index + 1 < _books.Count )
                    {
                        UpdateReferenceFromValues( _books[index + 1].Name, 1 );
                    }
                }
            }

            private void ShowPrevious( bool canMoveBook, bool canMoveChapter )
            {
                var detail = _books.FirstOrDefault( a => a.Name == CurrentBook );

                if ( detail == null )
                {
                    return;
                }
                else if ( canMoveChapter && CurrentChapter >= 2 )
                {
                    UpdateReferenceFromValues( detail.Name, CurrentChapter - 1 );
                }
                else if ( canMoveBook )
                {
                    var index = _books.IndexOf( detail );

                    if ( index > 0 )
                    {
                        var previousDetail = _books[index - 1];

                        // Stepping back across books lands on the last chapter of the previous
                        // book. Example: moving back from chapter 1 of the book at index 3 goes to
                        // the book at index 2, at its ChapterCount.
                        UpdateReferenceFromValues( previousDetail.Name, previousDetail.ChapterCount );
                    }
                }
            }

            #endregion Methods
        }
    }
}
