using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.Blocks.Content;
using Rock.Common.Mobile.Blocks.Events.InteractiveExperienceOccurrences;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using IxroVo.ViewModels.Events;
using Configuration = Rock.Common.Mobile.Blocks.Events.InteractiveExperienceOccurrences.Configuration;

namespace IxroVo.Blocks.Events
{
    /// <summary>
    /// Displays the content of an Interactive Experience Occurrence.
    /// </summary>
    [BlockTypeGuid( "c45ba1c6-ce7f-4c37-82bf-a86d28bb28fe" )]
    public class InteractiveExperienceOccurrences : BlockBase<Configuration, InteractiveExperienceOccurrencesViewModel>, IAttachedListener
    {
        #region Properties

        /// <summary>
        /// Determines if the refresh should be stopped the next time it's evaluated.
        /// </summary>
        private bool _stopRefreshing = false;

        /// <summary>
        /// A weak reference to the Page we are attached to. Use a weak reference
        /// because we don't want to make it impossible to garbage collect and
        /// unload a Page due to our presence.
        /// </summary>
        private WeakReference<Page> _attachedToPageRef;

        /// <summary>
        /// The token that identifies the viewer in the current experience.
        /// </summary>
        protected string Token { get; set; }

        /// <summary>
        /// The last content XAML that we rendered (from bag.Content).
        /// </summary>
        protected string LastContent { get; set; }

        /// <summary>
        /// The last time an attempt was made to refresh the content.
        /// </summary>
        protected DateTime LastRefreshAttempt { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Guards the check-and-set of LastRefreshAttempt so the timer loop and the Appearing
        /// handler, which both run on pool threads, cannot both pass the interval test and load
        /// twice.
        /// </summary>
        private readonly object _refreshContentLock = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="InteractiveExperienceOccurrences"/>.
        /// </summary>
        public InteractiveExperienceOccurrences()
        {
            // The commands are created once here, so the bound Login and ProvideLocation actions
            // keep working across every content reload.
            ViewModel.InteractiveExperienceOccurrences = new InteractiveExperienceOccurrencesViewModel.InnerViewModel
            {
                Login = new AsyncCommand( LoginAsync ),
                ProvideLocation = new AsyncCommand( ProvideLocationAsync )
            };
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            await LoadContentAsync( ViewModel.ConfigurationValues.AlwaysRequestLocation );

            // Added only after the first load finishes, so the refresh loop and the Appearing hook
            // start after content exists.
            Effects.Add( new OnAttachedListenerEffect() );
        }

        /// <summary>
        /// Load the content from the server.
        /// </summary>
        /// <param name="alwaysRequestLocation">If <c>true</c> then location is always requested and be uploaded to the server. If <c>false</c> then we will check if the server needs a location first.</param>
        private async Task LoadContentAsync( bool alwaysRequestLocation )
        {
            // The location may be null when it is not requested or unavailable; both coordinates
            // are then sent as null.
            var location = await GetLocationAsync( alwaysRequestLocation );

            var data = new Dictionary<string, object>
            {
                [nameof( Location.Latitude )] = location?.Latitude,
                [nameof( Location.Longitude )] = location?.Longitude
            };

            // Send the request across the REST wire.
            var response = await this.InvokeBlockActionAsync<CallbackResponse>( "GetContent", data );

            // On failure the previous content is replaced by the warning and LastContent is
            // cleared, so a later success re-renders even when its XAML matches the earlier content.
            if ( !response.IsSuccess )
            {
                await Dispatcher.DispatchAsync( () =>
                {
                    Content = new NotificationBox
                    {
                        NotificationType = NotificationType.Warning,
                        Text = response.ErrorMessage
                    };
                } );

                this.LastContent = null;

                return;
            }

            // The XAML is re-parsed only when the server returns different text, so a timed
            // refresh with unchanged content keeps the current views and their state.
            if ( this.LastContent != response.Data.Content )
            {
                await RenderContentAsync( response.Data.Content );

                this.LastContent = response.Data.Content;
            }
        }

        /// <summary>
        /// Render the XAML content and add it to the page.
        /// </summary>
        /// <param name="xaml">The XAML content to be parsed.</param>
        private async Task RenderContentAsync( string xaml )
        {
            // Check if there is any content to show.
            if ( xaml.IsNullOrWhiteSpace() )
            {
                // Empty or whitespace XAML clears the block to a blank view rather than showing an
                // error.
                await Dispatcher.DispatchAsync( () =>
                {
                    Content = new ContentView();
                } );
                return;
            }

            // Auto-wrap the xaml in a ContentView if it doesn't already have a
            // unique outer tag. This allows for one or more of any type of view
            // mobile supports, not just ContentView.
            xaml = xaml.WrapOuterXamlContent();

            try
            {
                // Clear this so it is fully reset for the blocks name scope.
                await Dispatcher.DispatchAsync( () =>
                {
                    if ( GetValue( NameScope.NameScopeProperty ) != null )
                    {
                        // The old name scope is cleared so names from the previous XAML do not clash
                        // with the same names in the new XAML.
                        SetValue( NameScope.NameScopeProperty, null );
                    }
                } );

                await Dispatcher.DispatchAsync( () =>
                {
                    // Parsing runs on the UI thread, because this method is reached from pool
                    // threads by the timer and Appearing paths.
                    return this.LoadFromXaml( xaml );
                } );
            }
            catch ( Exception ex )
            {
                // Any parse or load failure is shown in place of the content instead of
                // propagating to the refresh loop.
                await Dispatcher.DispatchAsync( () =>
                {
                    var errorNotification = ex.GetNotificationBox( "An error occurred trying to display this content." );
                    View content = errorNotification;

                    Content = errorNotification;
                    return content;
                } );
            }
        }

        /// <summary>
        /// Called when the login button has been pressed.
        /// </summary>
        private async Task LoginAsync()
        {
            // Validate we are properly configured with a login page guid.
            var guid = LocalSettingService.GetCurrentSettings().LoginPageGuid;

            if ( !guid.HasValue )
            {
                // Without a configured login page the button does nothing.
                return;
            }

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), guid.Value, new ShowCoverSheetParameters
            {
                IsNavigationPage = true
            }, true, false );

            // Now that we are logged in, we have to reload the content because
            // we will have a valid CurrentPerson and user identity.
            if ( AppState.Current.CurrentPerson != null )
            {
                // Reload only when login actually produced a person; a dismissed cover sheet
                // leaves the content as it was.
                await LoadContentAsync( ViewModel.ConfigurationValues.AlwaysRequestLocation );
            }
        }

        /// <summary>
        /// Load the content forcing location to be uploaded if possible.
        /// </summary>
        private Task ProvideLocationAsync()
        {
            // Passing true forces the location request even when the block is not set to always
            // ask for it.
            return LoadContentAsync( true );
        }

        /// <summary>
        /// Automatically refresh the page's content at the specified interval. The refresh
        /// stops when the <see cref="_stopRefreshing"/> flag is set to <c>true</c>.
        /// </summary>
        /// <param name="intervalInSeconds">The interval between refreshes.</param>
        private async Task AutomaticRefreshAsync( int intervalInSeconds )
        {
            while ( !_stopRefreshing )
            {
                try
                {
                    // With the default of 60 seconds this waits 60000 milliseconds between
                    // attempts.
                    await Task.Delay( intervalInSeconds * 1000 );

                    // Check again in case the page is unloaded while we are
                    // awaiting the delay.
                    if ( _stopRefreshing )
                    {
                        break;
                    }

                    // Make sure we are still the active page before trying to
                    // refresh it. We don't want to accidentally block the
                    // Interactive Experience from initiating a token refresh
                    // request.
                    var isActivePage = await MainThread.InvokeOnMainThreadAsync( () =>
                    {
                        return AppState.Current.GetCurrentPage() == this.GetXamPage();
                    } );

                    if ( !isActivePage )
                    {
                        // Skipped ticks still loop, so refreshing resumes once this page is active
                        // again.
                        continue;
                    }

                    // RefreshContentAsync applies its own interval check, so a refresh done by
                    // Appearing within the last interval makes this tick a no-op.
                    await RefreshContentAsync();
                }
                catch ( Exception )
                {
                    // Ignore the error and just try again.
                }
            }
        }

        /// <summary>
        /// Check if the content should be refreshed and then do the refresh
        /// if enough time has passed since the last refresh.
        /// </summary>
        private async Task RefreshContentAsync()
        {
            // A missing RefreshInterval falls back to 60 seconds, matching the timer loop.
            var intervalSeconds = ViewModel.ConfigurationValues.RefreshInterval.GetValueOrDefault( 60 );

            lock ( _refreshContentLock )
            {
                // See if too little time has passed.
                if ( DateTime.Now.Subtract( this.LastRefreshAttempt ).TotalSeconds < intervalSeconds )
                {
                    // For example, with a 60 second interval and the last attempt 45 seconds ago,
                    // this returns without loading.
                    return;
                }

                // The time is taken before loading, so a slow or failing load still counts as an
                // attempt and is not retried at once.
                this.LastRefreshAttempt = DateTime.Now;
            }

            await LoadContentAsync( ViewModel.ConfigurationValues.AlwaysRequestLocation );
        }

        #endregion

        #region IAttachedListener

        /// <inheritdoc/>
        public void OnAttachedToWindow()
        {
            _stopRefreshing = false;

            // Get the page we are attached to so we can refresh the content
            // whenever it appears.
            var page = this.GetXamPage();

            if ( page != null )
            {
                page.Appearing += Page_Appearing;

                _attachedToPageRef = new WeakReference<Page>( page );
            }

            // A missing interval means refresh every 60 seconds; an explicit value of zero or less
            // turns timed refresh off.
            if ( !ViewModel.ConfigurationValues.RefreshInterval.HasValue || ViewModel.ConfigurationValues.RefreshInterval.Value > 0 )
            {
                // The loop runs on the thread pool and ends only when OnDetachedFromWindow sets
                // _stopRefreshing.
                _ = Task.Run( async () => await AutomaticRefreshAsync( ViewModel.ConfigurationValues.RefreshInterval.GetValueOrDefault( 60 ) ) );
            }
        }

        /// <inheritdoc/>
        public void OnDetachedFromWindow()
        {
            // _stopRefreshing is reset by OnAttachedToWindow, so a reattached block starts its
            // timer loop again.
            _stopRefreshing = true;

            if ( _attachedToPageRef != null && _attachedToPageRef.TryGetTarget( out Page page ) )
            {
                page.Appearing -= Page_Appearing;
                // The reference is dropped after unsubscribing so a second detach does not try to
                // unhook the handler again.
                _attachedToPageRef = null;
            }
        }

        /// <summary>
        /// Called when the page we are attached to appears.
        /// </summary>
        private void Page_Appearing( object sender, EventArgs e )
        {
            // Runs on the pool so the Appearing event is not held up by the network call.
            _ = Task.Run( async () => await RefreshContentAsync() );
        }

        #endregion
    }
}
