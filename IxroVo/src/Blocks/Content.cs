using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;

using Rock.Common.Mobile.Blocks.Content;
using IxroVo;
using IxroVo.Cms;
using IxroVo.Utilities;
using IxroVo.ViewModels;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Blocks that will show dynamic content in xaml.
    /// </summary>
    [BlockTypeGuid("7258A210-E936-4260-B573-9FA1193AD9E2")]
    public class Content : ContentBase<Configuration, CallbackResponse>
    {
    }

    /// <summary>
    /// Blocks that will show dynamic content in xaml.
    /// </summary>
    public abstract class ContentBase<TConfiguration, TResponse> : BlockBase<TConfiguration, BlockViewModel<TConfiguration>>, ICallbackBlock
        where TConfiguration : Configuration, new()
        where TResponse : CallbackResponse, new()
    {
        #region Constructors

        /// <summary>
        /// The Callback command is created in the constructor so it is already present when markup
        /// that binds to it is loaded.
        /// </summary>
        public ContentBase() : base()
        {
            ViewModel.Callback = new Commands.CallbackCommand( this );
        }

        #endregion

        #region Functions

        /// <summary>
        /// Executes during the block's load event, after the block has been
        /// fully loaded and displayed.
        /// </summary>
        /// <remarks>At this point it is safe to use 'await'.</remarks>
        /// <returns>A <see cref="Task" /> object representing the operation.</returns>
        protected override async Task OnLoadAsync()
        {
            // Dynamic content shows an activity indicator and waits for the server, while static
            // content is rendered straight from the configured value.
            if ( ViewModel.ConfigurationValues.DynamicContent )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var control = new IxroVo.Cms.ActivityIndicator();

                    base.Content = control;

                    return control;
                } );

                await LoadContentAsync();
            }
            else
            {
                await RenderContentAsync( ViewModel.ConfigurationValues.Content );
            }
        }

        /// <summary>
        /// Loads the initial content of the block from the server.
        /// </summary>
        protected virtual async Task LoadContentAsync()
        {
            try
            {
                var cacheDuration = ViewModel.ConfigurationValues.CacheDuration;
                var cacheTimeSpan = TimeSpan.FromSeconds( cacheDuration );
                // The initial response is cached under "initialContent" for CacheDuration seconds,
                // so a command or error in a cached response is handled again from the cache.
                var response = await this.GetCachedValueAsync( "initialContent", cacheTimeSpan, async () =>
                {
                    return await ExecuteBlockActionAsync<TResponse>( "GetInitialContent" );
                } );

                // No existing error box is passed in, and the flag marks this as the initial load,
                // which limits commands to a page redirect.
                await RenderResponseAsync( response, null, true );
            }
            catch ( Exception ex )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var control = ex.GetNotificationBox( "An error occurred trying to display this content." );

                    base.Content = control;

                    return control;
                } );
            }
        }

        /// <summary>
        /// Renders the actual xaml content of this block.
        /// </summary>
        /// <param name="xaml">The xaml markup to render.</param>
        protected virtual async Task RenderContentAsync( string xaml )
        {
            // Null or whitespace markup, including an empty server response, shows a plain label
            // instead of trying to load it.
            if ( xaml.IsNullOrWhiteSpace() )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var control = new Label
                    {
                        Text = "Invalid configuration data."
                    };

                    base.Content = control;

                    return control;
                } );

                return;
            }

            // Lava merge fields are resolved before wrapping, so the merged output is what gets
            // parsed as XAML.
            if ( ViewModel.ConfigurationValues.ProcessLava )
            {
                var mergeFields = GetCommonMergeFields();
                xaml = ViewModel.ResolveMergeFields( xaml, mergeFields );
            }

            xaml = xaml.WrapOuterXamlContent( "ContentView" );

            try
            {
                //
                // Clear any existing named element instances.
                //
                if ( GetValue( NameScope.NameScopeProperty ) != null )
                {
                    // Names from earlier markup would remain registered in the old name scope, so
                    // it is cleared before new markup declares the same names again.
                    SetValue( NameScope.NameScopeProperty, null );
                }

                // Parse errors are caught inside the dispatched call, so DidRenderContentAsync
                // still runs after the error notice has been shown.
                await Dispatcher.DispatchAsync( async () =>
                {
                    try
                    {
                        //
                        // Otherwise the method signature is wrong and there must be a compiler issue
                        // because clearly LoadFromXaml( object instance, string xamlText ) exists!
                        //
#pragma warning disable IDE0004 // Remove Unnecessary Cast
                        ( ( BindableObject ) this ).LoadFromXaml( xaml );
#pragma warning restore IDE0004 // Remove Unnecessary Cast
                    }
                    catch ( Exception ex )
                    {
                        await MainThread.InvokeOnMainThreadAsync( () =>
                        {
                            var control = ex.GetNotificationBox( "An error occurred trying to display this content." );

                            base.Content = control;

                            return control;
                        } );
                    }
                } );

                await DidRenderContentAsync();
            }
            catch ( Exception ex )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    var control = ex.GetNotificationBox( "An error occurred trying to display this content." );

                    base.Content = control;

                    return control;
                } );
            }
        }

        /// <summary>
        /// Renders the content of the response back to the user.
        /// </summary>
        /// <param name="response">The response object containing state information back from the block.</param>
        protected virtual async Task RenderResponseAsync( TResponse response, NotificationBox existingErrorBox, bool isInitialLoad )
        {
            //
            // If the response as an error, then pass it off to the special error handler.
            //
            if ( response.Error.IsNotNullOrWhiteSpace() )
            {
                // A notification box supplied by the callback is reused, so the error appears
                // where the caller chose and the rendered content is kept.
                var errorBox = existingErrorBox;

                if ( errorBox == null )
                {
                    errorBox = new NotificationBox
                    {
                        NotificationType = NotificationType.Error
                    };

                    base.Content = errorBox;
                }

                errorBox.HeaderText = "Error";
                errorBox.Text = response.Error;

                return;
            }

            //
            // If the response has a command, then process that instead.
            //
            if ( response.Command != null )
            {
                // On the initial load only RedirectPage is acted on; any other command is ignored,
                // and no content is rendered in either case.
                if ( isInitialLoad )
                {
                    if ( response.Command == "RedirectPage" )
                    {
                        RockPageView.Redirect( response.CommandParameter.ToStringSafe() );
                    }
                }
                else
                {
                    // On a callback the command name is looked up as a property of the view model,
                    // and nothing happens when it is not an ICommand or cannot execute.
                    if ( ViewModel.GetPropertyValue( response.Command ) is System.Windows.Input.ICommand command
                        && command.CanExecute( response.CommandParameter ) )
                    {
                        command.Execute( response.CommandParameter );
                    }
                }

                return;
            }

            await RenderResponseContentAsync( response );
        }

        /// <summary>
        /// Renders the content of the response back to the user.
        /// </summary>
        /// <param name="response">The response object containing state information back from the block.</param>
        protected virtual async Task RenderResponseContentAsync( TResponse response )
        {
            // A null Content is turned into an empty string, which RenderContentAsync shows as
            // invalid configuration.
            await RenderContentAsync( response.Content ?? string.Empty );
        }

        /// <summary>
        /// Called after the block content has been rendered.
        /// </summary>
        protected virtual Task DidRenderContentAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Processes the callback command.
        /// </summary>
        public virtual async Task ProcessCallbackCommandAsync( string name, Dictionary<string, object> parameters, CallbackParameters callbackParameters )
        {
            try
            {
                //
                // If this callback executed in a passive mode, all we want to do is execute
                // the block action and discard the results.
                //
                if ( callbackParameters?.Passive == true )
                {
                    // A passive callback runs the action without rendering, so the current content
                    // stays as it was.
                    await ExecuteBlockActionAsync( name, parameters );
                    return;
                }

                var response = await ExecuteBlockActionAsync<TResponse>( name, parameters );

                await RenderResponseAsync( response, callbackParameters?.Notification, false );
            }
            catch ( Exception ex )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    // The innermost exception is shown because wrapped exceptions from the action
                    // call would otherwise hide the actual message.
                    var control = ex.InnerMostException().GetNotificationBox( "An error occurred trying to display this content." );

                    base.Content = control;

                    return control;
                } );
            }
        }

        #endregion
    }
}
