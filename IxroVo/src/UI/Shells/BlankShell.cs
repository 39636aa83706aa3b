using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.Controls.Shapes;

using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Effects;

namespace IxroVo.UI.Shells
{
    /// <summary>
    /// This is the navigation page that is used by the Page rendering
    /// engine to change pages while the application is running.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.NavigationPage" />
    public class BlankShell : NavigationPage, IRockShell
    {
        #region Fields

        /// <summary>
        /// The home page guid, which we cache since we use it fairly often.
        /// </summary>
        private readonly Guid _homePageGuid;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BlankShell" /> class.
        /// </summary>
        public BlankShell()
        {
            this.AddCssClass( "blank-shell navigation-bar" );

            // Setup the visual defaults.
            this.UpdateDarkModeCss();
            this.UpdateDeviceTypeCss();

            // The settings are read once at construction, so a later change to the bar color is
            // not applied to this shell.
            var settings = LocalSettingService.GetCurrentSettings();

            // If the appearance settings have a bar background color, set the
            // shell to that color now.
            if ( settings.ApplicationAppearanceSettings?.BarBackgroundColor?.IsNotNullOrWhiteSpace() == true )
            {
                // The color is set only when a non-blank value exists, so the default bar
                // background is kept otherwise.
                BarBackgroundColor = settings.ApplicationAppearanceSettings.BarBackgroundColor.AsColor();
            }

            // Read the homepage guid once so we don't have to keep reading the
            // settings database.
            _homePageGuid = LocalPageService.GetHomepage().Guid;
        }

        #endregion Constructors

        #region NavigationPage Overrides

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            var platformUtils = PlatformUtils.Current;

            if ( Parent != null )
            {
                // The handler is attached only while the shell is in the tree. Detaching removes
                // it, so a removed shell stops receiving dark mode updates.
                platformUtils.DarkModeChanged += PlatformUtils_DarkModeChanged;
            }
            else
            {
                platformUtils.DarkModeChanged -= PlatformUtils_DarkModeChanged;
            }
        }

        #endregion NavigationPage Overrides

        #region IRockShell Implementation

        /// <inheritdoc cref="IRockShell.SetRootPageAsync(Guid, Dictionary{string, string}, bool)"/>
        public async Task SetRootPageAsync( Guid rootPageGuid, Dictionary<string, string> queryStringParameters = null, bool waitForReady = false )
        {
            var newPage = new RockPage
            {
                PageContent = new RockPageView
                {
                    PageGuid = rootPageGuid,
                    QueryStringParams = queryStringParameters ?? new Dictionary<string, string>()
                }
            };

            // Prepare the page for display.
            PreparePage( newPage, false, true );

            // Apply the appearance settings.
            Behaviors.Add( new AndroidStatusBarColorBehavior() );

            // With waitForReady, the root is pushed only after its content reports ready.
            if ( waitForReady )
            {
                await newPage.PageContent.WaitForReadyAsync();
            }

            // If there are already pages in the navigation stack, we need to
            // remove them once the new root page is displayed.
            var navigationStack = new List<Page>( Navigation.NavigationStack );

            // Pushed without animation so the new root appears immediately.
            await Navigation.PushAsync( newPage, false );

            for ( int i = 0; i < navigationStack.Count; i++ )
            {
                Navigation.RemovePage( navigationStack[i] );
            }
        }

        /// <inheritdoc cref="IRockShell.PreparePage(CmsPage, bool, bool)"/>
        public void PreparePage( RockPage rockPage, bool hasBack, bool setupToolbar )
        {
            if ( setupToolbar )
            {
                // The native back button is hidden. Back navigation is provided by the custom
                // title view built below.
                NavigationPage.SetHasBackButton( rockPage, false );

                string menuSource = null;
                Action leftMenuCommand = null;

                if ( hasBack )
                {
                    // Back is ignored when the page refuses to unload.
                    leftMenuCommand = async () =>
                    {
                        // Allow the page a chance to cleanup.
                        var canUnload = await rockPage.CanUnloadAsync();

                        if ( !canUnload )
                        {
                            return;
                        }

                        await PopAsync( false );
                    };
                    menuSource = "resource://IxroVo.Resources.Back.png";
                }

                rockPage.Effects.Add( new AdminOverlayEffect
                {
                    Command = ( Application.Current as App ).ShowAdminInterfaceCommand
                } );

                // Set the title and toolbar buttons.
                RockPage.SetTitleView( rockPage, menuSource, leftMenuCommand, true );
            }

            rockPage.PageContent.PreparePageForShow();
        }

        /// <inheritdoc cref="IRockShell.NavigateToPageAsync(Guid, NavigateMode, Dictionary{string, string}, bool)"/>
        public async Task NavigateToPageAsync( Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParameters, bool waitForReady )
        {
            // The homepage cannot be stacked twice.
            if ( pageGuid == _homePageGuid )
            {
                // Well.. it CAN be, but let's skip it.
                await ShellHelper.ReloadHomePageAsync( this, this, _homePageGuid, queryStringParameters, waitForReady );
                return;
            }

            var newPageSettings = LocalPageService.Get( pageGuid );

            // If there is no page, just return.
            if ( newPageSettings == null )
            {
                return;
            }

            var newPage = new RockPage
            {
                PageContent = new RockPageView
                {
                    PageGuid = newPageSettings.Guid
                }
            };

            if ( queryStringParameters != null )
            {
                newPage.PageContent.QueryStringParams = queryStringParameters;
            }

            // Replace keeps the back button only if the current page showed the back image. This
            // assumes the current page is a RockPage with an Image as its left toolbar button.
            // Show never has a back button.
            var hasBack = mode switch
            {
                NavigateMode.Push => true,
                NavigateMode.Replace => ( ( CurrentPage as RockPage )?.LeftToolbarButton as Cms.Image )?.Source == "resource://IxroVo.Resources.Back.png",
                _ => false
            };

            // Pass the rock page that we'll be pushing onto the stack.
            PreparePage( newPage, hasBack, true );

            // With waitForReady, the page is reloaded and awaited before it is pushed.
            if ( waitForReady )
            {
                // Tell the page to reload now.
                await newPage.PageContent.ReloadPage();
            }

            // Push the new one on.
            await PushAsync( newPage, false );

            // If in replace mode, remove the second to last entry so
            // the page stack always looks the same.
            if ( mode == NavigateMode.Replace )
            {
                // Replace removes the page just under the new one, so the stack depth stays the
                // same. The root is never removed because this requires more than two entries.
                // Push and Show instead trim from index 1, which always keeps the root: Push caps
                // the stack at 9 pages and Show at 2. For example, a Push that makes 10 pages
                // removes the second page once.
                if ( Navigation.NavigationStack.Count > 2 )
                {
                    Navigation.RemovePage( Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] );
                }
            }
            else
            {
                // Remove the 2nd entry until we have the correct number of entries.
                while ( Navigation.NavigationStack.Count >= ( ( mode == NavigateMode.Push ) ? 10 : 3 ) )
                {
                    // Remove the current 2nd page.
                    Navigation.RemovePage( Navigation.NavigationStack[1] );
                }
            }
        }

        /// <inheritdoc cref="IRockShell.NavigateToHomepage(Page)"/>
        public void NavigateToHomepage( Page currentPage )
        {
            // Not awaited, so failures from this navigation are not seen by the caller.
            _ = NavigateToPageAsync( currentPage, _homePageGuid, NavigateMode.Show, new Dictionary<string, string>(), true );
        }

        /// <inheritdoc cref="IRockShell.PopPageAsync(Page, int, bool)"/>
        public async Task PopPageAsync( Page currentPage, int count, bool reloadPreviousPage )
        {
            // If there is no page, ignore the request.
            if ( currentPage == null )
            {
                return;
            }

            // If this page is top most page, do not pop it.
            if ( Navigation.NavigationStack.Count < 2 )
            {
                // A root-only stack is left untouched.
                return;
            }

            // If we need to update the page below, go ahead and schedule it
            if ( reloadPreviousPage )
            {
                // Try to prepare display of the popped page.
                var previousPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 1 - Math.Clamp( count, 1, Navigation.NavigationStack.Count - 1 )] as RockPage;
                // The reload is not awaited and runs alongside the pop. The page left shown, below
                // all the pages popped (the root is kept), is assumed to be a RockPage.
                previousPage.PageContent.ReloadPage();
            }

            await this.PopAsync( count, false );
        }

        /// <inheritdoc cref="IRockShell.BringPageToFrontAsync(Page)"/>
        public Task BringPageToFrontAsync( Page page )
        {
            return ShellHelper.PopToPageAsync( this, page, false );
        }

        /// <inheritdoc cref="IRockShell.GetDisplayedPages"/>
        public IEnumerable<Page> GetDisplayedPages()
        {
            // Returns a copy, so later navigation does not change the list the caller holds.
            return new List<Page>( Navigation.NavigationStack );
        }

        /// <inheritdoc cref="IRockShell.GetCurrentPage"/>
        public Page GetCurrentPage()
        {
            // Assumes the stack is not empty, or the index is out of range.
            return Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
        }

        /// <inheritdoc cref="IRockShell.GetHomepageGuidFromPage(Page)"/>
        public Guid GetHomepageGuidFromPage( Page currentPage )
        {
            return _homePageGuid;
        }

        #endregion IRockShell Implementation

        /// <summary>
        /// Handles the DarkModeChanged event of the PlatformUtils control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PlatformUtils_DarkModeChanged( object sender, EventArgs e )
        {
            this.UpdateDarkModeCss();
        }
    }
}
