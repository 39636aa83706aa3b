using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.ExtensionMethods;
using IxroVo.Models;

using ElementExtensions = IxroVo.ExtensionMethods.ElementExtensions;

namespace IxroVo.UI;

/// <summary>
/// Contains methods to help with displaying cover sheets.
/// </summary>
public static class CoverSheetHelper
{
    /// <summary>
    /// Guards _currentSheet so the open check and the assignment of a new sheet happen as one step
    /// across threads.
    /// </summary>
    private static readonly object _lockObject = new object();

    /// <summary>
    /// Whether or not a cover sheet is currently being displayed.
    /// </summary>
    public static bool IsSheetOpen => _currentSheet != null;

    private static CoverSheet _currentSheet = null;

    /// <summary>
    /// Shows a page as a cover sheet.
    /// </summary>
    /// <param name="originatingPage">The originating page that wants to show the cover sheet.</param>
    /// <param name="page">The page that will actually be shown as a cover sheet.</param>
    /// <param name="parameters">The parameters used to configure the cover sheet.</param>
    /// <param name="waitUntilDismiss">If true, this method will block on the user dismissing the cover sheet.</param>
    /// <param name="pushUnsafely">If true, the cover sheet will be pushed onto the stack even if one is already open.</param>
    /// <exception cref="ArgumentNullException">If some required parameter is not given</exception>
    public static async Task ShowCoverSheetAsync(this Page originatingPage, ContentPage page, IxroVo.Cms.ShowCoverSheetParameters parameters = null, bool waitUntilDismiss = false, bool pushUnsafely = false)
    {
        if (originatingPage == null)
            throw new ArgumentNullException(nameof(originatingPage));
        if (page == null)
            throw new ArgumentNullException(nameof(page));

        CoverSheet sheet;

        lock (_lockObject)
        {
            if (_currentSheet != null && !pushUnsafely)
            {
                return;
            }

            // Only one sheet is tracked; with pushUnsafely a second sheet overwrites the
            // reference, and the first sheet's dismissal then clears the field while the second is
            // still open.
            sheet = _currentSheet = new CoverSheet(page, parameters);
        }

        // Runs in the background rather than being awaited, so IsSheetOpen turns false when the
        // sheet is dismissed even if the caller did not wait.
        _ = Task.Run(async () =>
        {
            await sheet.DismissedTask;

            lock (_lockObject)
            {
                _currentSheet = null;
            }
        });

        if (page is RockPage rockPage)
        {
            // The reload starts before the sheet is shown so content loads while the modal
            // animates in.
            var reloadPageTask = rockPage.PageContent.ReloadPage();

            if (parameters?.WaitForReady == true)
            {
                await reloadPageTask;
                // The title bar is built later in ShowOnPageAsync, so here the buttons only need
                // to land in the parameters; no title reload is needed.
                HandleCoverSheetAwareButtons(sheet, rockPage, false);
            }
            else
            {
                // Without waiting, the page's buttons are not known until its content appears,
                // which happens after the sheet is shown, so the title bar has to be rebuilt then.
                rockPage.PageContent.ContentAppearing = () =>
                {
                    HandleCoverSheetAwareButtons(sheet, rockPage, true);
                };
            }
        }

        await sheet.ShowOnPageAsync(originatingPage);

        if (waitUntilDismiss)
        {
            await sheet.DismissedTask;
        }
    }

    /// <summary>
    /// Finds all ICoverSheetAware elements on the page and assigns the primary and secondary action buttons to the cover sheet.
    /// </summary>
    /// <param name="sheet">The cover sheet to assign the buttons to.</param>
    /// <param name="rockPage">The RockPage containing the ICoverSheetAware elements.</param>
    /// <param name="reloadTitleBar">If true, the title bar will be reloaded.</param>
    private static void HandleCoverSheetAwareButtons(CoverSheet sheet, RockPage rockPage, bool reloadTitleBar)
    {
        var coverSheetAwareElements = GetCoverSheetAwareElements(rockPage);
        // Only the first ICoverSheetAware element found supplies buttons and the dismiss callback;
        // any others are ignored. A null button leaves the value passed in by the caller in place.
        if (coverSheetAwareElements != null && coverSheetAwareElements.Any())
        {
            var firstCoverSheetAwareElement = coverSheetAwareElements.First();
            var primaryActionButton = firstCoverSheetAwareElement.GetPrimaryActionButton();
            var secondaryActionButton = firstCoverSheetAwareElement.GetSecondaryActionButton();

            if (primaryActionButton != null)
            {
                sheet.Parameters.PrimaryActionButton = primaryActionButton;
            }

            if (secondaryActionButton != null)
            {
                sheet.Parameters.SecondaryActionButton = secondaryActionButton;
            }

            if (firstCoverSheetAwareElement.OnCoverSheetDismissed != null)
            {
                sheet.Parameters.OnCoverSheetDismissed = firstCoverSheetAwareElement.OnCoverSheetDismissed;
            }

            if (reloadTitleBar)
            {
                sheet.SetTitleView(rockPage);
            }
        }
    }

    /// <summary>
    /// Returns an empty list rather than failing when the element tree cannot be searched, so a
    /// page with a broken tree still opens without custom buttons.
    /// </summary>
    private static IList<ICoverSheetAware> GetCoverSheetAwareElements(RockPage page)
    {
        try
        {
            return ElementExtensions.GetChildrenWithInterface(page, typeof(ICoverSheetAware))
                .Cast<ICoverSheetAware>()
                .ToList();
        }
        catch
        {
            return new List<ICoverSheetAware>();
        }
    }

    private static Type GetBlockType(LocalBlock block)
    {
        // Blocks with a type guid are matched by the BlockTypeGuid attribute on IBlockBase types
        // in the blocks assembly; otherwise the type name is resolved directly, which yields null
        // if it cannot be found.
        if (block.BlockTypeGuid != Guid.Empty)
        {
            var types = typeof(IxroVo.Blocks.Content).Assembly.DefinedTypes
                .Where(t =>
                {
                    // Check the IBlockBase implementation is valid.
                    if (typeof(IBlockBase).IsAssignableFrom(t))
                    {
                        return t.GetCustomAttribute<Blocks.BlockTypeGuidAttribute>()?.Guid == block.BlockTypeGuid;
                    }

                    return false;
                });

            return types.FirstOrDefault();
        }
        else
        {
            return Type.GetType(block.BlockType);
        }
    }

    /// <summary>
    /// Shows a view as a cover sheet.
    /// </summary>
    /// <param name="originatingPage">The originating page that wants to show the cover sheet.</param>
    /// <param name="view">The view that will actually be shown as a cover sheet.</param>
    /// <param name="parameters">The parameters used to configure the cover sheet.</param>
    /// <param name="waitUntilDismiss">If true, this method will block on the user dismissing the cover sheet.</param>
    /// <param name="pushUnsafely">If true, the cover sheet will be pushed onto the stack even if one is already open.</param>
    /// <exception cref="ArgumentNullException">If some required parameter is not given</exception>
    public static async Task ShowCoverSheetAsync(this Page originatingPage, View view, ShowCoverSheetParameters parameters = null, bool waitUntilDismiss = false, bool pushUnsafely = false)
    {
        // Wraps the view in a plain page so it goes through the same path as page sheets; it is
        // not a RockPage, so no reload or button discovery happens.
        var page = new Microsoft.Maui.Controls.ContentPage
        {
            Content = view
        };

        await ShowCoverSheetAsync(originatingPage, page, parameters, waitUntilDismiss, pushUnsafely);
    }

    /// <summary>
    /// This will navigate to a page based on the page guid while keeping the cover sheet open and adding back navigation by keeping previous pages in the stack.
    /// </summary>
    /// <param name="pageGuid">Page Guid to load.</param>
    /// <param name="parameters">The parameters used to configure the cover sheet.</param>
    /// <param name="waitUntilDismiss">If true, this method will block on the user dismissing the cover sheet.</param>
    /// <param name="pushUnsafely">If true, the cover sheet will be pushed onto the stack even if one is already open.</param>
    public static async Task ShowCoverSheetAsync(this Page originatingPage, Guid pageGuid, ShowCoverSheetParameters parameters = null, bool waitUntilDismiss = false, bool pushUnsafely = false)
    {
        // The result is used without a null check, so an unknown guid fails here.
        var localPage = LocalPageService.Get(pageGuid);

        var rockPage = new RockPage
        {
            Title = localPage.Title,
            PageContent = new RockPageView
            {
                PageGuid = localPage.Guid
            }
        };

        if (parameters?.Parameters?.Any() == true)
        {
            var parameterList = parameters.Parameters;

            // Keys are matched without regard to case. Duplicate names that differ only in case
            // make ToDictionary throw.
            rockPage.PageContent.QueryStringParams = parameterList.ToDictionary(p => p.Name, p => p.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        }
        
        await ShowCoverSheetAsync(originatingPage, rockPage, parameters, waitUntilDismiss, pushUnsafely);
    }

    /// <summary>
    /// Walks up from the element's parent to the first page carrying the cover-sheet class and pops
    /// the top modal. If no such ancestor exists, nothing happens.
    /// </summary>
    public static async Task DismissClosestCoverSheetAsync(this Microsoft.Maui.Controls.Element element)
    {
        var current = element.Parent;

        while (current != null)
        {
            if (current is Microsoft.Maui.Controls.Page page
                && page.HasCssClass("cover-sheet"))
            {
                // Captured before popping so its handler can still be disconnected once it is off
                // the stack.
                var modalToPop = page.Navigation.ModalStack.LastOrDefault();
                await page.Navigation.PopModalAsync(true);

                if (modalToPop is CoverSheetPage coverSheet)
                {
                    coverSheet.Handler?.DisconnectHandler();
                }

                break;
            }

            current = current.Parent;
        }
    }

    public static Microsoft.Maui.Controls.View GetCoverSheetTitleView(Button primaryActionButton, Button secondaryActionButton, string sheetTitle)
    {
        var titleLayout = new Microsoft.Maui.Controls.AbsoluteLayout();

        // The label is added last so it sits above the buttons when they overlap.
        var sheetTitleLabel = new Microsoft.Maui.Controls.Label { HorizontalOptions = LayoutOptions.Center, Text = sheetTitle }
            .AddCssClass("cover-sheet-title");

        if (secondaryActionButton != null)
        {
            secondaryActionButton.HorizontalOptions = LayoutOptions.Start;
            secondaryActionButton.AddCssClass("cover-sheet-toolbar-button secondary-action");
            // Proportional position 0 pins the button to the left edge; 0.5 centres it vertically.
            Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutBounds(secondaryActionButton, new Rect(0, 0.5, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize));
            Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutFlags(secondaryActionButton, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
            titleLayout.Children.Add(secondaryActionButton);
        }

        if (primaryActionButton != null)
        {
            primaryActionButton.HorizontalOptions = LayoutOptions.End;
            primaryActionButton.AddCssClass("cover-sheet-toolbar-button primary-action");
            // Proportional position 1 pins the button to the right edge.
            Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutBounds(primaryActionButton, new Rect(1, 0.5, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize));
            Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutFlags(primaryActionButton, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
            titleLayout.Children.Add(primaryActionButton);
        }

        Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutBounds(sheetTitleLabel, new Rect(0.5, 0.5, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize, Microsoft.Maui.Controls.AbsoluteLayout.AutoSize));
        Microsoft.Maui.Controls.AbsoluteLayout.SetLayoutFlags(sheetTitleLabel, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
        titleLayout.Children.Add(sheetTitleLabel);

        return titleLayout;
    }

    public class CoverSheetPage : NavigationPage
    {
        public CoverSheetPage( ContentPage page )
            : base( page )
        {
            page.HideSoftInputOnTapped = true;
        }

        public string SheetTitle { get; set; }

        public Button PrimaryActionButton { get; set; }

        public Button SecondaryActionButton { get; set; }
    }

    private class CoverSheet
    {
        public ShowCoverSheetParameters Parameters;

        public ContentPage Page { get; }

        public Task DismissedTask => _dismissedTaskSource.Task;

        private readonly TaskCompletionSource<bool> _dismissedTaskSource = new TaskCompletionSource<bool>();

        private CoverSheetPage DisplayPage { get; set; }

        public CoverSheet(ContentPage page, ShowCoverSheetParameters parameters)
        {
            Page = page;
            // A snapshot is taken so that assigning buttons from the page does not change the
            // caller's parameters object.
            Parameters = parameters?.Snapshot() ?? new ShowCoverSheetParameters();
        }

        public void SetTitleView(Page originatingPage)
        {
            // First clear the title view for our page,
            // that way we will reload the header and
            // always show the cancel/complete buttons.
            Microsoft.Maui.Controls.NavigationPage.SetTitleView(Page, null);

            // SetTitleView can run twice for a sheet, before showing and again when content
            // appears, so each handler is removed before being added to keep a single
            // subscription.
            PlatformUtils.Current.DarkModeChanged -= PlatformUtils_DarkModeChanged;
            PlatformUtils.Current.DarkModeChanged += PlatformUtils_DarkModeChanged;

            Microsoft.Maui.Controls.Application.Current.ModalPopped -= Current_ModalPopped;
            Microsoft.Maui.Controls.Application.Current.ModalPopped += Current_ModalPopped;

            if (originatingPage is RockPage rockPage)
            {
                Page.BindingContext = rockPage.PageContent.BindingContext;
            }
            else
            {
                Page.BindingContext = originatingPage.BindingContext;
            }

            var sheetTitle = Page.Title;

            if (Parameters.SheetTitle.IsNotNullOrWhiteSpace())
            {
                sheetTitle = Parameters.SheetTitle;
            }

            if (Parameters.IsNavigationPage)
            {
                // First thing we want to do is clear the title view for our page,
                // that way we will reload the header and always show the cancel/complete buttons.
                Microsoft.Maui.Controls.NavigationPage.SetTitleView(Page, null);

                var primaryButton = Parameters.PrimaryActionButton;
                var secondaryButton = Parameters.SecondaryActionButton;
                // A button still attached to an earlier title layout must be detached before it
                // can be added to the new one.
                if (primaryButton?.Parent != null)
                {
                    (primaryButton.Parent as Layout)?.Remove(primaryButton);
                    primaryButton.Parent = null;
                }

                if (secondaryButton?.Parent != null)
                {
                    (secondaryButton.Parent as Layout)?.Remove(secondaryButton);
                    secondaryButton.Parent = null;
                }

                Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(Page, Parameters.ShowNavigationBar);
                Microsoft.Maui.Controls.NavigationPage.SetTitleView(Page, CoverSheetHelper.GetCoverSheetTitleView(Parameters.PrimaryActionButton, Parameters.SecondaryActionButton, sheetTitle));

                if (DisplayPage != null)
                {
                    DisplayPage.PrimaryActionButton = Parameters.PrimaryActionButton;
                    DisplayPage.SecondaryActionButton = Parameters.SecondaryActionButton;
                }
            }
            else
            {
                Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(Page, false);
            }
        }

        public async Task ShowOnPageAsync(Page originatingPage)
        {
            SetTitleView(originatingPage);

            DisplayPage = new CoverSheetPage(Page);
            DisplayPage.PrimaryActionButton = Parameters.PrimaryActionButton;
            DisplayPage.SecondaryActionButton = Parameters.SecondaryActionButton;
            DisplayPage.Title = Parameters.SheetTitle;

            DisplayPage.AddCssClass("cover-sheet");
            DisplayPage.UpdateDarkModeCss();
            DisplayPage.UpdateDeviceTypeCss();

            var presentationStyle = ModalPresentationHelper.ConvertToIosPresentationStyle(Parameters.ModalPresentationStyle);
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetModalPresentationStyle(DisplayPage.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), presentationStyle);

            await originatingPage.Navigation.PushModalAsync(DisplayPage);
        }

        private void Current_ModalPopped(object sender, Microsoft.Maui.Controls.ModalPoppedEventArgs e)
        {
            // ModalPopped fires for every modal in the app, so other sheets are ignored.
            if (e.Modal != DisplayPage)
            {
                return;
            }

            PlatformUtils.Current.DarkModeChanged -= PlatformUtils_DarkModeChanged;

            Microsoft.Maui.Controls.Application.Current.ModalPopped -= Current_ModalPopped;

            Parameters.OnCoverSheetDismissed?.Invoke();

            DisplayPage?.Handler?.DisconnectHandler();

            // SetResult throws if called twice; this relies on the handler being removed just
            // above before any second pop.
            _dismissedTaskSource.SetResult(true);
        }

        private void PlatformUtils_DarkModeChanged(object sender, EventArgs e)
        {
            DisplayPage.UpdateDarkModeCss();
        }
    }

    /// <summary>
    /// Returns false when there is no current page or the page guid is unknown. navigationPage is
    /// not checked, so the current page must be inside a NavigationPage.
    /// </summary>
    public static async Task<bool> PerformCoverSheetNavigationAsync(Microsoft.Maui.Controls.Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParams = null, bool waitForReady = false)
    {
        if (currentPage == null)
        {
            return false;
        }

        var navigationPage = currentPage.ClosestAncestor<Microsoft.Maui.Controls.NavigationPage>();

        var page = LocalPageService.Get(pageGuid);
        if (page == null)
        {
            return false;
        }

        //
        // Start our actual new page.
        //
        var rockPage = new RockPage
        {
            Title = page.Title,
            PageContent = new RockPageView
            {
                PageGuid = page.Guid
            }
        };

        if (queryStringParams != null)
        {
            rockPage.PageContent.QueryStringParams = queryStringParams;
        }

        if (waitForReady)
        {
            await rockPage.PageContent.ReloadPage();
        }

        // The new page inherits a hidden navigation bar from the page it replaces.
        if (!Microsoft.Maui.Controls.NavigationPage.GetHasNavigationBar(currentPage))
        {
            Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(rockPage, false);
        }

        //
        // Help assist with navigating between two pages, to make it more stateless.
        //
        if (mode == NavigateMode.Replace && navigationPage.Navigation.NavigationStack.Count == 1 && navigationPage is CoverSheetPage coverSheetPage)
        {
            var sheetTitle = coverSheetPage.Title.IsNotNullOrWhiteSpace() ? coverSheetPage.Title : rockPage.Title;

            // Remove the back button.
            Microsoft.Maui.Controls.NavigationPage.SetHasBackButton(rockPage, false);

            // Update the header view.
            Microsoft.Maui.Controls.NavigationPage.SetTitleView(rockPage, GetCoverSheetTitleView(coverSheetPage.PrimaryActionButton, coverSheetPage.SecondaryActionButton, sheetTitle));
        }

        await navigationPage.PushAsync(rockPage, true);

        // Replace keeps the stack at no more than two pages; the root stays in place and the page
        // below the new one is dropped.
        if (mode == NavigateMode.Replace)
        {
            // This will protect us from crashing if the user hits next too fast.
            if (navigationPage.Navigation.NavigationStack.Count > 2)
            {
                // Clearing the title view first detaches the shared buttons from the page being
                // removed.
                Microsoft.Maui.Controls.NavigationPage.SetTitleView(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2], null);
                navigationPage.Navigation.RemovePage(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2]);
            }
        }
        else
        {
            // Pages are trimmed from index 1 so the root page stays. With a limit of 10, pushing a
            // tenth page removes one, leaving 9 pages.
            int minStackSize = mode == NavigateMode.Normal ? 10 : 3;

            while (navigationPage.Navigation.NavigationStack.Count >= minStackSize)
            {
                Microsoft.Maui.Controls.NavigationPage.SetTitleView(navigationPage.Navigation.NavigationStack[1], null);
                navigationPage.Navigation.RemovePage(navigationPage.Navigation.NavigationStack[1]);
            }
        }

        return true;
    }

    public static async Task PerformCoverSheetNavigationPopAsync(Page currentPage, int count, bool reloadPreviousPage)
    {
        var navigationPage = currentPage.ClosestAncestor<Microsoft.Maui.Controls.NavigationPage>();
        if (navigationPage == null)
        {
            return;
        }

        // Reload the previous page.
        if (reloadPreviousPage)
        {
            // Assumes at least two pages are on the stack and that the page left shown, below all
            // the pages popped (the root is kept), is a RockPage; otherwise this cast or index throws.
            var rockPage = (RockPage)navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1 - Math.Clamp(count, 1, navigationPage.Navigation.NavigationStack.Count - 1)];

            // Not awaited, so the pop runs while the previous page is still reloading.
            rockPage.PageContent.ReloadPage();
        }

        await navigationPage.PopAsync(count, true);
    }
}
