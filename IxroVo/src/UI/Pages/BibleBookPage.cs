/*
 * Shows a single-selection list of Bible books and reports which one the user picked. On first
 * appearance the page builds its view, then fetches the books from the Bible API on a background
 * task. Each book becomes a view model with a chapter list, and the list is published through the
 * binding context. When the user taps a book, the selection handler clears the visual selection
 * and maps the tapped item back to its BookDetail by name. It then stores that book in
 * SelectedBook and runs Command.
 */
using System.Windows.Input;

using Microsoft.Maui.Controls.Shapes;
using org.velvovik.Bible.Common.Rest;
using IxroVo.RestServices;
using IxroVo.UI.Views;

namespace IxroVo.UI.Pages;

public class BibleBookPage : ContentPage
{
    private BookDetail _selectedBook;

    private readonly BibleApi _bibleApi;

    private IReadOnlyList<BookDetail> _books;

    /// <summary>
    /// Gets the command to invoke when the selection has been changed.
    /// </summary>
    /// <value>
    /// The command.
    /// </value>
    public ICommand Command { get; set; }

    /// <summary>
    /// Gets the parameter to pass to the Command property.
    /// </summary>
    /// <value>
    /// The command parameter.
    /// </value>
    public object CommandParameter { get; set; }

    /// <summary>
    /// Gets the book that was selected by the user.
    /// </summary>
    /// <value>
    /// The selected book.
    /// </value>
    public BookDetail SelectedBook
    {
        get => _selectedBook;
        // The setter is private so only the selection handler changes the value, and it raises
        // changing/changed so bindings on SelectedBook update.
        private set
        {
            OnPropertyChanging( nameof( SelectedBook ) );

            _selectedBook = value;

            OnPropertyChanged( nameof( SelectedBook ) );
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BibleBookPage"/> class.
    /// </summary>
    /// <param name="bibleApi">The bible API.</param>
    public BibleBookPage( BibleApi bibleApi )
    {
        _bibleApi = bibleApi;
    }

    protected override void OnAppearing()
    {
        // The view is built only once, so later appearances keep the existing list and skip
        // reloading.
        if ( Content != null )
        {
            return;
        }

        var view = GetBooksContentView();
        var contentBindingContent = new BibleBookChapterPickerViewModel();

        view.BindingContext = contentBindingContent;
        Content = view;

        var bookViewModels = new List<BookViewModel>();

        Task.Run( async () =>
        {
            // Once a load has stored the books, they are reused and the API is not called again.
            if ( _books == null )
            {
                await LoadBooksAsync( CancellationToken.None );
            }

            if ( _books != null )
            {
                foreach ( var book in _books )
                {
                    // Chapters are numbered from 1, so a book with ChapterCount 3 gets chapter
                    // items 1, 2 and 3.
                    var bookViewModel = new BookViewModel
                    {
                        Name = book.Name,
                        ChapterCount = book.ChapterCount,
                        Chapters = Enumerable.Range( 1, book.ChapterCount )
                            .Select( a => new BookChapterViewModel { Chapter = a } )
                    };

                    bookViewModels.Add( bookViewModel );
                }

                contentBindingContent.Books = bookViewModels;
            }
        } );
    }

    private async Task LoadBooksAsync( CancellationToken cancellationToken )
    {
        var books = await _bibleApi.GetBooksAsync( cancellationToken );

        cancellationToken.ThrowIfCancellationRequested();

        // _books is assigned on the dispatcher, and awaiting this means the caller sees it set
        // when LoadBooksAsync completes.
        await Dispatcher.DispatchAsync( () =>
        {
            // Cancellation is checked again here so a load cancelled while waiting for the
            // dispatcher leaves _books unchanged.
            if ( cancellationToken.IsCancellationRequested )
            {
                return;
            }

            _books = books;
        } );
    }

    public View GetBooksContentView()
    {
        var booksView = new TextItemsView
        {
            SelectionMode = SelectionMode.Single
        }.AddCssClass( "bible-book-picker" );

        if ( Application.Current.RequestedTheme == AppTheme.Dark )
        {
            booksView.TextColor = Colors.Black;
        }

        // The Books path resolves against the BibleBookChapterPickerViewModel that OnAppearing
        // assigns as the BindingContext.
        booksView.SetBinding( ItemsView.ItemsSourceProperty, new Binding( nameof( BibleBookChapterPickerViewModel.Books ) ) );
        booksView.SelectionChanged += BooksView_SelectionChanged;

        var view = new ContentView
        {
            Content = booksView
        };

        return view;
    }

    /// <summary>
    /// Clearing SelectedItem raises SelectionChanged again, and this flag makes that nested call
    /// return at once.
    /// </summary>
    private bool _isInternalSelectionChanging = false;

    private void BooksView_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
        if ( _isInternalSelectionChanging )
        {
            return;
        }

        _isInternalSelectionChanging = true;
        ( ( TextItemsView ) sender ).SelectedItem = null;
        _isInternalSelectionChanging = false;

        // The handler still has the tapped item from e even though the view's selection was
        // cleared above.
        var book = e.CurrentSelection.SingleOrDefault() as BookViewModel;

        if ( book == null )
        {
            SelectedBook = null;

            return;
        }

        // Books are matched by name, so Single throws if no BookDetail or more than one shares
        // that name.
        SelectedBook = _books.Single( a => a.Name == book.Name );

        // Command runs only after SelectedBook is updated, so its handler can read the new book.
        // It does not run when the selection is empty.
        if ( Command != null && Command.CanExecute( CommandParameter ) )
        {
            Command.Execute( CommandParameter );
        }
    }

    /// <summary>
    /// Serves as the list's binding context, and its setter raises change notifications so the
    /// bound ItemsSource refreshes when books arrive.
    /// </summary>
    public class BibleBookChapterPickerViewModel : BindableObject
    {
        private IEnumerable<BookViewModel> _books;

        public IEnumerable<BookViewModel> Books
        {
            get => _books;
            set
            {
                OnPropertyChanging( nameof( Books ) );
                _books = value;
                OnPropertyChanged( nameof( Books ) );
            }
        }
    }

    /// <summary>
    /// Name is the key that the selection handler uses to find the matching BookDetail.
    /// </summary>
    public class BookViewModel : BindableObject
    {
        public string Name { get; set; }

        public int ChapterCount { get; set; }

        public IEnumerable<BookChapterViewModel> Chapters { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class BookChapterViewModel
    {
        public int Chapter { get; set; }
    }
}
