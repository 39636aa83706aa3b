using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Mopups.Services;

using IxroVo.Cms;
using IxroVo.UI.Views;

namespace IxroVo.Commands
{
    /// <summary>
    /// Shows a popup for a given page.
    /// </summary>
    public class ShowPopupCommand : AsyncCommand
    {
        /// <summary>
        /// Gets or sets the page that should be used when rendering
        /// the popup.
        /// </summary>
        public Page? OriginatingPage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowPopupCommand"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        public ShowPopupCommand( Page? page = null )
        {
            OriginatingPage = page;
        }

        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            /* One-time-use version, less validation. */
            if ( parameter is string pageUrl )
            {
                // A string is parsed as a page url; if no page guid is found it falls through to
                // the other checks, which a string never matches.
                var (pageGuid, queryParameters) = pageUrl.ExplodePageUrl();

                if ( pageGuid != null )
                {
                    // Parses the url a second time; the result is the same as the deconstructed
                    // values above.
                    var url = pageUrl.ExplodePageUrl();

                    return ShowPagePopup( url.Item1.Value, url.Item2, null,
                        PopupPageAnchor.Center,
                        true );
                }
            }

            if ( parameter is Guid guid )
            {
                return ShowPagePopup(
                    guid, null, null, PopupPageAnchor.Center, true );
            }
            else if ( parameter is View content )
            {
                return ShowViewPopup( content, null, PopupPageAnchor.Center, true );
            }
            else if ( parameter is ShowPopupParameters showPopup )
            {
                // Content takes priority over PageGuid when both are set.
                if ( showPopup.Content != null )
                {
                    return ShowViewPopup( showPopup.Content, showPopup.Title,
                        showPopup.Anchor,
                        showPopup.ShowHeader );
                }

                if ( showPopup.PageGuid != Guid.Empty )
                {
                    // Parameter values are turned into strings because the page view takes a
                    // string query dictionary; a null Value would throw here.
                    var parms = showPopup.Parameters.ToDictionary( a => a.Name, a => a.Value.ToString() );

                    return ShowPagePopup( showPopup.PageGuid, parms, showPopup.Title,
                        showPopup.Anchor,
                        showPopup.ShowHeader );
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the popup for the specified view.
        /// </summary>
        /// <param name="pageGuid">The page unique identifier.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="title">The title.</param>
        /// <param name="anchor">The anchor.</param>
        /// <param name="showHeader">if set to <c>true</c> [show header].</param>
        protected async Task ShowPagePopup( Guid pageGuid,
            Dictionary<string, string>? parameters = null,
            string? title = null,
            PopupPageAnchor anchor = PopupPageAnchor.Center,
            bool showHeader = true )
        {
            // An empty dictionary is used when none is given, so the page view always has query
            // parameters.
            RockPageView view = new RockPageView
            {
                PageGuid = pageGuid,
                QueryStringParams = parameters ?? new Dictionary<string, string>()
            };

            await ShowViewPopup( view, title, anchor, showHeader );
        }

        /// <summary>
        /// Shows the popup for the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="title">The title.</param>
        /// <param name="anchor">The anchor.</param>
        /// <param name="showHeader">if set to <c>true</c> [show header].</param>
        protected async Task ShowViewPopup( View view,
            string? title = null,
            PopupPageAnchor anchor = PopupPageAnchor.Center,
            bool showHeader = true )
        {
            PopupPage popupPage = new PopupPage
            {
                Content = view,
                Title = title,
                Anchor = anchor,
                ShowHeader = showHeader
            };

            // A popup from a Rock page shares that page's binding context so bindings in the
            // content resolve as they do on the page.
            if ( OriginatingPage is RockPage rockPage )
            {
                popupPage.BindingContext = rockPage.PageContent.BindingContext;
            }

            // The popup is shown through the Mopups service instead of the page's own navigation.
            await MopupService.Instance.PushAsync( popupPage );
        }
    }
}
