using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

using IxroVo.Blocks;
using IxroVo.Commands;
#if ANDROID
using IxroVo.Droid.Handlers;
#endif
using IxroVo.ExtensionMethods;

namespace IxroVo.Cms
{
    /// <summary>
    /// Represents a Rock page.
    /// </summary>
    public class RockPage : ContentPage
    {
        #region Properties

        /// <summary>
        /// The page content view.
        /// </summary>
        public RockPageView PageContent
        {
            get => Content as RockPageView;

            set => Content = value;
        }

        /// <summary>
        /// The left toolbar button of the page.
        /// </summary>
        internal Microsoft.Maui.Controls.View LeftToolbarButton { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RockPage"/> class.
        /// </summary>
        public RockPage()
        {
            SetBinding( TitleProperty, new Binding( "Content.LocalPage.Title", source: this ) );
            HideSoftInputOnTapped = true;
        }

        #endregion

        /// <summary>
        /// Called when the page is about to be displayed.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            PageContent.ViewWillAppear();
        }

        /// <summary>
        /// Create the custom title bar view for the page.
        /// </summary>
        /// <param name="rockPage">The Rock page.</param>
        /// <param name="leftButtonImage">The left bar button image.</param>
        /// <param name="leftButtonAction">The action to perform when left bar button is tapped.</param>
        /// <param name="isRootPage"><c>true</c> if this is root page, <c>false</c> otherwise.</param>
        public static void SetTitleView( RockPage rockPage, string leftButtonImage, System.Action leftButtonAction, bool isRootPage )
        {
            // If this is not a root page then leave.
            if ( !isRootPage )
            {
                return;
            }

            // Build each of the components of the bar.
            var leftContent = GetLeftButtonImage( rockPage, leftButtonImage, leftButtonAction );
            var centerContent = GetPageTitleOrLogo( rockPage, isRootPage );
            var rightContent = GetRightBarContent();

            if ( leftContent == null
                && centerContent is Label
                && rightContent.IsNullOrEmpty() )
            {
                return;
            }

            // Runs only once a custom bar will be set, so pages that keep the stock bar keep its
            // default inset.
#if ANDROID
            ToolbarHandler.RemoveDefaultInset();
#endif

            var titleView = GetPositionedTitleBar( leftContent, centerContent, rightContent, isRootPage )
                .AddCssClass( "navigation-title-bar" );
            // Binds the bar to the page view model so XAML actions can bind to the same data as
            // the page content.
            titleView.SetBinding( BindableObject.BindingContextProperty, new Binding( "Content.ViewModel", source: rockPage ) );

            NavigationPage.SetTitleView( rockPage, titleView );
        }

        /// <summary>
        /// Asynchronously check if blocks on the current page are able to be unloaded.
        /// </summary>
        /// <returns><c>true</c> the page can be unloaded, otherwise <c>false</c>.</returns>
        public async Task<bool> CanUnloadAsync()
        {
            // Blocks are asked in order and the first refusal stops the loop, so later blocks are
            // never asked. A page with no such blocks can always unload.
            foreach ( var block in PageContent.GetCurrentBlocks() )
            {
                if ( block is IUnloadPageBlock unloadPageBlock )
                {
                    if ( !await unloadPageBlock.ShouldUnloadPage() )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Pops the page when the back button is pressed, unless it is a root page.
        /// </summary>
        /// <returns><c>true</c> if the event was handled, <c>false</c> otherwise.</returns>
        protected override bool OnBackButtonPressed()
        {
            // With one page on the stack there is nothing to pop; returning false leaves the back
            // press to the platform.
            if ( Navigation.NavigationStack.Count == 1 )
            {
                return false;
            }

            // Popped without awaiting because this override must return synchronously.
            AppState.Current.PopPageAsync( this, false );

            // We handled back navigation
            return true;
        }

        /// <summary>
        /// Returns the title bar view to be used for the given components.
        /// </summary>
        /// <param name="leftContent">The navigation bar left img content.</param>
        /// <param name="centerContent">The navigation bar center content.</param>
        /// <param name="rightContent">The navigation bar right img content.</param>
        /// <param name="isRootPage"><c>true</c> if this page is a root page, otherwise <c>false</c>.</param>
        /// <returns>The view to use for the toolbar title view.</returns>
        private static View GetPositionedTitleBar( IView leftContent, IView centerContent, IView rightContent, bool isRootPage )
        {

            var titleBar = new AbsoluteLayout();

            if ( leftContent != null )
            {
                // Proportional position 0 pins the left edge, 0.5 centers vertically, 1 pins the
                // right edge; sizes come from each child's own measure.
                titleBar.SetLayoutBounds( leftContent, new Rect( 0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
                titleBar.SetLayoutFlags( leftContent, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional );
                titleBar.Add( leftContent );
            }

            if ( centerContent != null )
            {
                // The center item is placed relative to the whole bar, not the gap between side
                // items, so a long title can overlap them.
                titleBar.SetLayoutBounds( centerContent, new Rect( 0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
                titleBar.SetLayoutFlags( centerContent, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional );
                titleBar.Add( centerContent );
            }

            if ( rightContent != null )
            {
                // Callers only build the bar for root pages, so this holds whenever SetTitleView
                // reaches it.
                if ( isRootPage )
                {
                    titleBar.SetLayoutBounds( rightContent, new Rect( 1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
                    titleBar.SetLayoutFlags( rightContent, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional );
                    titleBar.Add( rightContent );
                }
            }

            return titleBar;
        }

        /// <summary>
        /// Returns the left image to be used in the title bar view.
        /// </summary>
        /// <param name="rockPage">The Rock page.</param>
        /// <param name="source">The source of the image.</param>
        /// <param name="leftButtonAction">The action to perform when the image is tapped.</param>
        /// <returns>The title bar button. This can be <c>null</c>.</returns>
        private static View GetLeftButtonImage( RockPage rockPage, string source, System.Action leftButtonAction )
        {
            // Both an image and an action are needed; without either there is no menu button and
            // no left slot is reserved.
            if ( source.IsNotNullOrWhiteSpace() && leftButtonAction != null )
            {
                var image = new Image
                {
                    Source = source,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 30,
                    Aspect = Aspect.AspectFit
                };

                if ( AppState.Current.AppearanceSettings.MenuButtonColor.IsNotNullOrWhiteSpace() )
                {
                    var color = AppState.Current.AppearanceSettings.MenuButtonColor.AsColorOrDefault();
                    image.Transformations.Add( new FillColorTransformation { Color = color } );

                    // On iOS the tint alone does not carry the color's alpha, so transparency is
                    // applied through Opacity. For example, a tint with alpha 0.5 gives opacity
                    // 0.5.
                    if ( DeviceInfo.Platform == DevicePlatform.iOS )
                    {
                        image.Opacity = color.Alpha;
                    }
                }
                image.Command = new Command( leftButtonAction );
                // Kept so other code in the assembly can reach the menu button after the bar is
                // built.
                rockPage.LeftToolbarButton = image;

                return image;
            }

            return null;
        }

        /// <summary>
        /// Returns the page title view or logo to be used in the title bar view.
        /// </summary>
        /// <param name="rockPage">The Rock page.</param>
        /// <param name="rootPage"><c>true</c> if this page is a root page, otherwise <c>false</c>.</param>
        /// <returns>The title or logo view.</returns>
        private static View GetPageTitleOrLogo( RockPage rockPage, bool rootPage )
        {
            View content;

            // The logo is used only on root pages; otherwise the title label bound to the page
            // title is shown.
            if ( AppState.Current.AppearanceSettings.LogoUrl.IsNotNullOrWhiteSpace() && rootPage )
            {
                content = new Image
                {
                    Source = AppState.Current.AppearanceSettings.LogoUrl,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
                .AddCssClass( "navigation-bar-image" );
            }
            else
            {
                content = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center
                }
                .AddCssClass( "navigation-bar-title" );

                content.SetBinding( Label.TextProperty, new Binding( "Title", source: rockPage ) );
            }

            // Tapping either the logo or the title goes to the home page.
            var homepageTap = new TapGestureRecognizer
            {
                Command = new AsyncCommand( () => AppState.Current.NavigateToHomepageAsync( rockPage ) )
            };

            content.GestureRecognizers.Add( homepageTap );

            return content;
        }

        /// <summary>
        /// Returns the elements to be placed in the right area of the title bar.
        /// </summary>
        /// <returns>The grid holding the right bar content.</returns>
        private static Grid GetRightBarContent()
        {
            var grid = new Grid();
            Image rightImage = null;

            var actionsXaml = AppState.Current.AppearanceSettings.NavigationBarActionsXaml;

            if ( actionsXaml.IsNotNullOrWhiteSpace() )
            {
                // The configured XAML is wrapped in a ContentView element so LoadFromXaml receives
                // a root that matches the view it loads into.
                actionsXaml = actionsXaml.WrapOuterXamlContent( nameof( Microsoft.Maui.Controls.ContentView ) );

                var actionsContent = new Microsoft.Maui.Controls.ContentView
                {
                    HorizontalOptions = LayoutOptions.End
                }
                .AddCssClass( "navigation-bar-actions" );

                actionsContent.LoadFromXaml( actionsXaml );

                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );

                // rightImage is never set in this method, so the actions always go in column 0.
                grid.Add( actionsContent, rightImage != null ? 1 : 0, 0 );
            }

            return grid;
        }
    }
}
