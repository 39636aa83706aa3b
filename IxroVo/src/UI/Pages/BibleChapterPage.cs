/*
 * Shows a scrollable grid of chapter numbers for one book and reports a tap to the caller. The
 * constructor only builds a view model, and the visual tree is created on first appearance and
 * bound to it, with each chapter cell bound to one BookChapterViewModel. Tapping a cell stores its
 * number in SelectedChapter and then runs Command, so a caller reads the chosen chapter from
 * SelectedChapter rather than from the command parameter.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Microsoft.Maui.Controls;

using org.velvovik.Bible.Common.Rest;


namespace IxroVo.UI.Pages
{
    /// <summary>
    /// Page for selecting a book chapter.
    /// </summary>
    public class BibleChapterPage : ContentPage
    {
        private int _selectedChapter;

        private readonly BibleBookPage.BookViewModel _bookViewModel;

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public int SelectedChapter
        {
            get
            {
                return _selectedChapter;
            }
            private set
            {
                OnPropertyChanging( nameof( SelectedChapter ) );
                _selectedChapter = value;
                OnPropertyChanged( nameof( SelectedChapter ) );
            }
        }

        public BibleChapterPage( BookDetail book )
        {
            // A book with ChapterCount 3 yields chapters 1, 2 and 3, a count of 0 yields no cells,
            // and a negative count makes Enumerable.Range throw.
            _bookViewModel = new BibleBookPage.BookViewModel
            {
                Name = book.Name,
                ChapterCount = book.ChapterCount,
                Chapters = Enumerable.Range( 1, book.ChapterCount ).Select( a => new BibleBookPage.BookChapterViewModel { Chapter = a } )
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The null check builds the content only once, so returning to the page keeps the
            // existing views instead of rebuilding them.
            if ( Content == null )
            {
                Content = GetChaptersContentView();
                Content.BindingContext = _bookViewModel;
            }
        }

        /// <summary>
        /// Gets the main content of the page. This is displayed in the OnAppearing()
        /// so that no rendering work is done in the constructor method.
        /// </summary>
        /// <returns>The main content for this page.</returns>
        public View GetChaptersContentView()
        {
            var flow = new FlexLayout().AddCssClass( "bible-chapter-picker" );
            // The items source path is resolved against the binding context set in OnAppearing,
            // and BindableLayout gives each generated cell one chapter view model as its own
            // context.
            flow.SetBinding( BindableLayout.ItemsSourceProperty, nameof( BibleBookPage.BookViewModel.Chapters ) );
            BindableLayout.SetItemTemplate( flow, new DataTemplate( () => GetChapterItemView() ) );

            var container = new ContentView
            {
                Content = new ScrollView
                {
                    Content = flow
                }
            };

            container.VerticalOptions = LayoutOptions.Start;

            return container;
        }

        /// <summary>
        /// Gets the content that represents a single chapter.
        /// </summary>
        /// <returns>The view that contains the rendered item.</returns>
        public View GetChapterItemView()
        {
            var contentView = new ContentView()
                .AddCssClass( "bible-chapter-content" );

            var frame = new Frame { HasShadow = false }
                .AddCssClass( "bible-chapter-frame" );

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command<BibleBookPage.BookChapterViewModel>( SelectChapter )
            };
            tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, "." );

            frame.GestureRecognizers.Add( tapGestureRecognizer );

            var label = new Label()
                .AddCssClass( "bible-chapter" );
            label.SetBinding( Label.TextProperty, nameof( BibleBookPage.BookChapterViewModel.Chapter ) );

            frame.Content = label;
            contentView.Content = frame;

            return contentView;
        }

        private void SelectChapter( BibleBookPage.BookChapterViewModel viewModel )
        {
            SelectedChapter = viewModel.Chapter;

            // Command runs with the page's CommandParameter rather than the tapped chapter, and
            // only when CanExecute allows it. By this point SelectedChapter is already updated and
            // its change notifications have been raised.
            if ( Command != null && Command.CanExecute( CommandParameter ) )
            {
                Command.Execute( CommandParameter );
            }
        }
    }
}
