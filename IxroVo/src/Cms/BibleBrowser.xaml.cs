/*
 * Shows a Bible reading for a reference string and lets the user pick a book and chapter to change
 * that reference. When the reference changes, or the view gets a parent while no reading is set, a
 * background load fetches the reading and sets it on the main thread unless a newer load has
 * cancelled it. The binding context is used to build an API client and a wrapper view model whose
 * reference and reading properties are bound to this view's. The wrapper is rebuilt once the book
 * list arrives and is then set as the content's binding context. Picking goes from a book page to
 * a chapter page inside one modal stack and ends by updating the reference and closing that modal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using org.velvovik.Bible.Common.Rest;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI.Pages;
using IxroVo.ViewModels;

namespace IxroVo.Cms
{
    public class BibleBrowser : ContentView
    {
        /// <summary>
        /// A change starts a new load only once the view has a parent; before that, OnParentSet
        /// triggers the first load.
        /// </summary>
        public static readonly BindableProperty ReferenceProperty =
            BindableProperty.Create(
                nameof( Reference ),
                typeof( string ),
                typeof( BibleBrowser ),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) => ( ( BibleBrowser ) bindable ).OnReferenceChanged() );

        /// <summary>
        /// Two-way by default, so a reading loaded here flows back to whatever binds Reading.
        /// </summary>
        public static readonly BindableProperty ReadingProperty =
            BindableProperty.Create(
                nameof( Reading ),
                typeof( Reading ),
                typeof( BibleBrowser ),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: null );

        public string Reference
        {
            get => ( string ) GetValue( ReferenceProperty );
            set => SetValue( ReferenceProperty, value );
        }

        public Reading Reading
        {
            get => ( Reading ) GetValue( ReadingProperty );
            set => SetValue( ReadingProperty, value );
        }

        private BibleApi _bibleApi;
        private IReadOnlyList<BookDetail> _books;
        private BibleBrowserViewModelWrapper _viewModel;
        /// <summary>
        /// Belongs to the most recent load; replacing and cancelling it makes an earlier load's
        /// result get dropped.
        /// </summary>
        private CancellationTokenSource _loadingCts;

        public bool LoadReading { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Loads only when no reading is present, so a reading supplied from outside is kept
            // when the view is attached.
            if ( Parent != null && Reading == null )
            {
                StartLoadingVerses( false );
            }
        }

        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Reapplies the wrapper whenever Content is replaced, so content assigned after the
            // context still gets it.
            if ( propertyName == nameof( Content ) && _viewModel != null )
            {
                Content.BindingContext = _viewModel;
            }
        }

        private void OnReferenceChanged()
        {
            if ( Parent != null )
            {
                StartLoadingVerses( true );
            }
        }

        protected override void OnBindingContextChanged()
        {
            if ( _bibleApi == null )
            {
                _bibleApi = new BibleApi( BindingContext as BaseViewModel );
            }

            if ( _viewModel == null )
            {
                // The first wrapper starts with an empty book list, so the content has a binding
                // context before the books arrive.
                _viewModel = new BibleBrowserViewModelWrapper( BindingContext, new List<BookDetail>() );
                _viewModel.BibleBrowser.SetBinding( BibleBrowserViewModelWrapper.BibleBrowserViewModelInternal.ReferenceProperty, new Binding( nameof( Reference ), BindingMode.Default, source: this ) );
                _viewModel.BibleBrowser.SetBinding( BibleBrowserViewModelWrapper.BibleBrowserViewModelInternal.ReadingProperty, new Binding( nameof( Reading ), BindingMode.Default, source: this ) );

                if ( Content != null )
                {
                    Content.BindingContext = _viewModel;
                }
            }

            // Books are fetched once and cached, so later context changes reuse them. The new
            // wrapper replaces the placeholder and gets the picker command. Only the content
            // assignment is marshalled to the main thread.
            Task.Run( async () =>
            {
                if ( _books == null )
                {
                    _books = await _bibleApi.GetBooksAsync( CancellationToken.None );
                }

                _viewModel = new BibleBrowserViewModelWrapper( BindingContext, _books );
                _viewModel.BibleBrowser.SetBinding( BibleBrowserViewModelWrapper.BibleBrowserViewModelInternal.ReferenceProperty, new Binding( nameof( Reference ), BindingMode.Default, source: this ) );
                _viewModel.BibleBrowser.SetBinding( BibleBrowserViewModelWrapper.BibleBrowserViewModelInternal.ReadingProperty, new Binding( nameof( Reading ), BindingMode.Default, source: this ) );
                _viewModel.BibleBrowser.ShowPickerCommand = new AsyncCommand( ShowPicker );

                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    if ( Content != null )
                    {
                        Content.BindingContext = _viewModel;
                    }
                } );
            } );

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// The reference-change path passes true, so clearing the reference also clears the shown
        /// reading; the first load passes false.
        /// </summary>
        private void StartLoadingVerses( bool clearReadingOnEmpty )
        {
            if ( _loadingCts != null )
            {
                // Cancelling the older load makes LoadVersesAsync discard its result when it
                // finishes.
                _loadingCts.Cancel();
                _loadingCts = null;
            }

            if ( Reference.IsNullOrWhiteSpace() )
            {
                if ( clearReadingOnEmpty )
                {
                    Reading = null;
                }

                return;
            }

            _loadingCts = new CancellationTokenSource();
            // Cleared before loading, so the previous reading is not shown while the new one is
            // fetched.
            Reading = null;

            Task.Run( async () =>
            {
                await LoadVersesAsync( Reference, _loadingCts.Token );
            } );
        }

        private async Task LoadVersesAsync( string references, CancellationToken cancellationToken )
        {
            // Each load builds its own client from the current binding context instead of using
            // _bibleApi.
            var bibleApi = new BibleApi( BindingContext as BaseViewModel );
            var reading = await bibleApi.GetBibleReading( references, cancellationToken );

            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                // A load cancelled by a later StartLoadingVerses call stops here instead of
                // overwriting the newer reading.
                if ( !cancellationToken.IsCancellationRequested )
                {
                    Reading = reading;
                }
            } );
        }

        private async Task ShowPicker()
        {
            if ( _bibleApi == null )
            {
                _bibleApi = new BibleApi( BindingContext as BaseViewModel );
            }

            var page = new BibleBookPage( _bibleApi );
            var navigation = this.GetXamPage().Navigation;

            page.ToolbarItems.Add( new ToolbarItem
            {
                Text = "Cancel",
                Command = new Command( () => navigation.PopModalAsync() )
            } );

            // Wrapping the book page lets BookSelectedAsync push the chapter page onto the same
            // modal stack.
            var popupPage = new NavigationPage( page );
            popupPage.AddCssClass( "navigation-bar" );

            // SelectedBook is read when the command runs, after the user has chosen a book.
            page.Command = new AsyncCommand( async () => await BookSelectedAsync( page.Navigation, page.SelectedBook ) );

            await navigation.PushModalAsync( popupPage );
        }

        private async Task BookSelectedAsync( INavigation popupNavigation, BookDetail book )
        {
            var page = new BibleChapterPage( book );
            var navigation = this.GetXamPage().Navigation;

            page.ToolbarItems.Add( new ToolbarItem
            {
                Text = "Cancel",
                Command = new Command( () => navigation.PopModalAsync() )
            } );

            page.Command = new AsyncCommand( async () => await ChapterSelectedAsync( book, page.SelectedChapter ) );

            await popupNavigation.PushAsync( page );
        }

        private async Task ChapterSelectedAsync( BookDetail book, int chapter )
        {
            // Sets the reference through the wrapper from the book name and chapter. It then
            // closes the modal that ShowPicker opened.
            _viewModel.BibleBrowser.UpdateReferenceFromValues( book.Name, chapter );
            await this.GetXamPage().Navigation.PopModalAsync();
        }
    }
}
