using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using org.velvovik.Bible.Common.Rest;

using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI.Effects;
using IxroVo.UI.Pages;
using IxroVo.Utilities;
using IxroVo.ViewModels;

using BibleBookPage = IxroVo.UI.Pages.BibleBookPage;
using BibleChapterPage = IxroVo.UI.Pages.BibleChapterPage;

namespace IxroVo.Cms
{
    /// <summary>
    /// Renders a label that, on being tapped, displays a modal popup that allows
    /// the user to select a book and then a chapter.
    /// </summary>
    public class BibleBookAndChapterPicker : Label
    {
        #region Bindable Properties

        /// <summary>
        /// The bindable property for the <see cref="Reference"/> property.
        /// </summary>
        public static readonly BindableProperty ReferenceProperty =  BindableProperty.Create( nameof( Reference ), typeof( string ), typeof( BibleBookAndChapterPicker ) );

        #endregion

        #region Properties

        /// <summary>
        /// The Bible verse reference to be displayed. This supports a comma-delimited
        /// list of references or special "pseudo-references" such as Toss.Random1.
        /// </summary>
        public string Reference
        {
            get
            {
                return ( string ) GetValue( ReferenceProperty );
            }
            set
            {
                SetValue( ReferenceProperty, value );
            }
        }

        private BookDetail _selectedBook;
        public BookDetail SelectedBook
        {
            get => _selectedBook;
            private set
            {
                OnPropertyChanging( nameof( SelectedBook ) );
                _selectedBook = value;
                OnPropertyChanged( nameof( SelectedBook ) );
            }
        }

        private int _selectedChapter;
        public int SelectedChapter
        {
            get => _selectedChapter;
            private set
            {
                OnPropertyChanging( nameof( SelectedChapter ) );
                _selectedChapter = value;
                OnPropertyChanged( nameof( SelectedChapter ) );
            }
        }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// The Bible API client object.
        /// </summary>
        private BibleApi _bibleApi;

        #endregion

        #region Constructors

        public BibleBookAndChapterPicker()
        {
            Effects.Add( new OnAttachedListenerEffect() );

            SetBinding( TextProperty, new Binding( nameof( Reference ), source: this ) );

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGesture_Tapped;
            GestureRecognizers.Add( tapGestureRecognizer );
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens the book and chapter picker.
        /// </summary>
        protected async Task OpenPicker()
        {
            if ( _bibleApi == null )
            {
                // The client is created once and reused, taking the binding context from the first
                // tap.
                _bibleApi = new BibleApi( BindingContext as BaseViewModel );
            }

            var bookPage = new BibleBookPage( _bibleApi );
            // The owning page is captured so Cancel closes the whole modal stack, not only the
            // inner navigation page.
            var currentNavigation = this.GetXamPage().Navigation;

            bookPage.ToolbarItems.Add( new ToolbarItem
            {
                Text = "Cancel",
                Command = new Microsoft.Maui.Controls.Command( () =>
                {
                    currentNavigation.PopModalAsync();
                } )
            } );

            var bookNavigationPage = new NavigationPage( bookPage );
            bookNavigationPage.AddCssClass( "navigation-bar" );
            // Disappearing fires for every kind of dismissal, including the back gesture, so focus
            // cleanup runs in all cases.
            bookNavigationPage.Disappearing += Page_Disappearing;

            // SelectedBook is read when the command runs, not when it is created, so it holds the
            // user's choice.
            bookPage.Command = new AsyncCommand( async () => await BookSelectedAsync( bookPage.Navigation, bookPage.SelectedBook ) );

            await currentNavigation.PushModalAsync( bookNavigationPage );
        }

        /// <summary>
        /// Called when a Bible book has been selected.
        /// </summary>
        /// <param name="book">The book that was selected.</param>
        private async Task BookSelectedAsync( INavigation popupNavigation, BookDetail book )
        {
            var chapterPage = new BibleChapterPage( book );
            // Cancel on the chapter page pops the whole modal from the owning page, which returns
            // to this control instead of the book list.
            var currentNavigation = this.GetXamPage().Navigation;

            chapterPage.ToolbarItems.Add( new ToolbarItem
            {
                Text = "Cancel",
                Command = new Microsoft.Maui.Controls.Command( () =>
                {
                    currentNavigation.PopModalAsync();
                } ),
            } );

            chapterPage.Command = new AsyncCommand( async () => await ChapterSelectedAsync( book, chapterPage.SelectedChapter ) );

            // Pushing onto the modal's own navigation stack lets back return to the book list.
            await popupNavigation.PushAsync( chapterPage );
        }

        /// <summary>
        /// Called when a chapter and verse have been selected for a Bible book.
        /// </summary>
        /// <param name="book">The book that was selected.</param>
        /// <param name="chapter">The chapter that was selected.</param>
        private async Task ChapterSelectedAsync( BookDetail book, int chapter )
        {
            SelectedBook = book;
            SelectedChapter = chapter;

            // Reference is shown as "<book name> <chapter>", for example a book "John" and chapter
            // 3 gives "John 3". The label text is bound to Reference, so this also updates the
            // text.
            Reference = $"{book.Name} {chapter}";

            // The modal is closed before the command runs, so the command sees the updated
            // Reference with the picker already gone.
            await this.GetXamPage().Navigation.PopModalAsync();

            // CanExecute is checked with the same parameter that is later passed to Execute.
            if ( Command != null && Command.CanExecute( CommandParameter ) )
            {
                Command.Execute( CommandParameter );
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the user taps on the verse reference.
        /// </summary>
        /// <param name="sender">The object that caused the event.</param>
        /// <param name="e">The event arguments.</param>
        private async void TapGesture_Tapped( object sender, EventArgs e )
        {
            // This is async void because it is an event handler; an exception thrown by OpenPicker
            // is not caught here.
            await OpenPicker();
        }

        /// <summary>
        /// Called when the modal popup page is disappering.
        /// </summary>
        /// <param name="sender">The object that caused the event.</param>
        /// <param name="e">The event arguments.</param>
        private void Page_Disappearing( object sender, EventArgs e )
        {
            // Because the modal popup may have been dismissed via the back gesture,
            // we can't depend on the popup to give us the focused state, so we need
            // to manually unfocus ourself to be consistent.
            ReflectionHelper.VisualElement.OnUnfocus.Invoke( this, Array.Empty<object>() );
        }

        #endregion
    }
}
