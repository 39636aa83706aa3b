using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Rock.Common.Mobile.Blocks.Cms.StructuredContentView;
using IxroVo.Cms;
using IxroVo.Lava;
using IxroVo.UI.Effects;
using IxroVo.UI.Views;
using IxroVo.ViewModels;

namespace IxroVo.Blocks.Cms
{
    [BlockTypeGuid( "A8BBE3F8-F3CC-4C0A-AB2F-5085F5BF59E7" )]
    public class StructuredContentView : BlockBase<Configuration, BlockViewModel<Configuration>>, IAttachedListener
    {
        /// <summary>
        /// The structured content view that is attached to the window and provides
        /// the document to be displayed.
        /// </summary>
        private IxroVo.UI.Views.StructuredContent _structuredContent;

        /// <summary>
        /// The structured document we want to display.
        /// </summary>
        private StructuredContent.StructuredDocument _document;

        /// <summary>
        /// The last sent set of user values.
        /// </summary>
        private Dictionary<string, string> _lastUserValues;

        /// <summary>
        /// The timer to keep track of when the last user values update was sent.
        /// </summary>
        private Timer _updateTimer;

        /// <summary>
        /// Gets a value indicating whether the "Document Not Found" further messages should be hidden.
        /// </summary>
        public bool HideDocumentNotFoundContent => RockPageView.QueryStringParams.GetValueOrNull( "HideDocumentNotFoundContent" ).AsBooleanOrNull() == true;

        /// <summary>
        /// The attached-listener effect is what calls OnAttachedToWindow, and that call starts the
        /// save timer.
        /// </summary>
        public StructuredContentView()
        {
            Effects.Add( new OnAttachedListenerEffect() );
        }

        /// <summary>
        /// Updates the user values if required and starts the next update timer request.
        /// </summary>
        private void UpdateUserValues()
        {
            // Without a rendered document there are no user values to send.
            if ( _structuredContent == null )
            {
                return;
            }

            // The counts match and no pair differs, so the two sets hold the same pairs and no
            // save is needed.
            if ( _structuredContent.UserValues.Count == _lastUserValues.Count && !_structuredContent.UserValues.Except( _lastUserValues ).Any() )
            {
                // Nothing has changed.
                return;
            }

            // A copy is saved as the last sent values, so later edits to the view's values still
            // show up as changes.
            _lastUserValues = new Dictionary<string, string>( _structuredContent.UserValues );

            //
            // Upload the changes to the server in the background.
            //
            var parameters = new Dictionary<string, object>
            {
                { "ItemGuid", RockPageView.QueryStringParams["ItemGuid"] },
                { "UserValues", _lastUserValues }
            };

            // The save runs in the background and its result is ignored. A failed save isn't
            // retried until the values change again.
            _ = ExecuteBlockActionAsync( "SaveUserValues", parameters );
        }

        /// <summary>
        /// Called when the update user values timer has elapsed.
        /// </summary>
        /// <param name="state">The state object associated with this timer (unused).</param>
        private void UpdateUserValuesTimer( object state )
        {
            // This runs on a thread-pool thread, not the main thread.
            MainThread.BeginInvokeOnMainThread( UpdateUserValues );
        }

        #region OnLoadAsync()

        /// <inheritdoc/>
        protected override async System.Threading.Tasks.Task OnLoadAsync()
        {
            if ( RockPageView.QueryStringParams.ContainsKey( "ItemGuid" ) )
            {
                try
                {
                    var response = await ExecuteBlockActionAsync<DocumentInformation>( "GetStructuredContent", new Dictionary<string, object>
                    {
                        { "ItemGuid", RockPageView.QueryStringParams["ItemGuid"] }
                    } );

                    if ( response.DocumentJson.IsNotNullOrWhiteSpace() )
                    {
                        // JSON that can't be parsed leaves the document null, and the not-found
                        // content is shown.
                        _document = response.DocumentJson.FromJsonOrNull<StructuredContent.StructuredDocument>();
                    }

                    _lastUserValues = response.UserValues ?? new Dictionary<string, string>();
                }
                catch
                {
                    // Any load failure is treated as a missing document.
                    _document = null;
                }
            }

            //
            // Update controls on the main thread.
            //
            await MainThread.InvokeOnMainThreadAsync( ConfigureControls );
        }

        /// <summary>
        /// Configures the controls.
        /// </summary>
        private void ConfigureControls()
        {
            if ( _document == null )
            {
                var content = ViewModel.ConfigurationValues.DocumentNotFoundContent;
                // The query-string flag wins over the configured content. A null setting shows the
                // default message, and an empty string shows nothing.
                if ( HideDocumentNotFoundContent )
                {
                    // Keep it completely empty
                    return;
                }
                else if ( content == null )
                {
                    Content = new NotificationBox
                    {
                        NotificationType = NotificationType.Information,
                        Text = "Document not found."
                    };
                }
                else if ( content == string.Empty )
                {
                    // Keep it completely empty
                    return;
                }
                else
                {
                    Content = GetXamlView( content );
                }
            }
            else
            {
                _structuredContent = new StructuredContent
                {
                    Document = _document,
                    UserValues = new Dictionary<string, string>( _lastUserValues )
                };

                Content = _structuredContent;
            }
        }

        /// <summary>
        /// Gets the backing native control for the given xaml.
        /// </summary>
        /// <param name="content">The content to be shown.</param>
        /// <returns>A <see cref="View"/> that represents the content to be displayed.</returns>
        private View GetXamlView( string content )
        {
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                var contentView = new ContentView();
                var xaml = content.WrapOuterXamlContent( "ContentView" );

                return contentView.LoadFromXaml( xaml );
            }
            catch ( Exception ex )
            {
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <inheritdoc/>
        public void OnAttachedToWindow()
        {
            // PlatformUtils.Current is read only for its side effect, so that it exists before the
            // timer starts.
            _ = PlatformUtils.Current;

            //
            // Start a timer to periodically save user values we have collected from
            // the content.
            //
            _updateTimer = new Timer( UpdateUserValuesTimer, null, TimeSpan.FromSeconds( 60 ), TimeSpan.FromSeconds( 60 ) );
        }

        /// <inheritdoc/>
        public void OnDetachedFromWindow()
        {
        }

        /// <inheritdoc/>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();

            if ( Parent != null )
            {
                // Unloaded is hooked only while the view has a parent, so it is never subscribed
                // twice.
                Unloaded += View_Unloaded;
            }
            else
            {
                Unloaded -= View_Unloaded;
            }
        }

        /// <summary>
        /// Event handler for when the layout has been unloaded and is no longer being used.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void View_Unloaded( object sender, EventArgs e )
        {
            // The timer is stopped before the final save, so the unload can flush any edits not
            // saved yet.
            _updateTimer?.Dispose();
            _updateTimer = null;

            UpdateUserValues();
        }

        #endregion
    }
}
