using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.StyleSheets;
using Microsoft.Maui.Devices.Sensors;

using Newtonsoft.Json;

using RestSharp;

using Rock.Common.Mobile;
using IxroVo.Cms;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.Utilities;
using IxroVo.ViewModels;

namespace IxroVo.Blocks
{
    public abstract class BlockBase<TConfiguration, TViewModel> : ContentView, IBlockBase
        where TConfiguration : class, new()
        where TViewModel : BlockViewModel<TConfiguration>, new()
    {
        /// <summary>
        /// The backing field for <see cref="ApiClient"/>.
        /// </summary>
        private IRestClient _apiClient;

        /// <summary>
        /// Gets the API client to communicate with the server.
        /// </summary>
        /// <value>
        /// The API client.
        /// </value>
        public IRestClient ApiClient
        {
            get
            {
                // Created lazily on first use. It prefers the client from a BaseViewModel binding
                // context and otherwise uses the shared application client. Once cached it is
                // never rebuilt, even if BindingContext later changes.
                if ( _apiClient == null )
                {
                    _apiClient = BindingContext is BaseViewModel viewModel
                        ? viewModel.GetRestClient()
                        : ApplicationApi.GetClient();
                }

                return _apiClient;
            }
        }

        /// <summary>
        /// If true the block will expand and fill the remaining space of the zone.
        /// </summary>
        public bool Expands
        {
            get { return _expands; }
            set { _expands = value; }
        }
        private bool _expands;


        /// <summary>
        /// The <see cref="LocalBlock"/> this instance represents.
        /// </summary>
        public LocalBlock Block
        {
            get
            {
                return _block;
            }
            set
            {
                // Setting Block always rehydrates the view model. A null block or unparseable JSON
                // yields a fresh default configuration and an empty attribute dictionary, never
                // null.
                _block = value;

                /* Hydrate the ViewModel with the values */
                ViewModel.ConfigurationValues = _block?.ConfigurationValues?.FromJsonOrNull<TConfiguration>() ?? new TConfiguration();
                ViewModel.AttributeValues = _block?.AttributeValues?.FromJsonOrNull<Dictionary<string, MobileAttributeValue>>() ?? new Dictionary<string, MobileAttributeValue>();
            }
        }

        /// <summary>
        /// The backing field for <see cref="Block"/>.
        /// </summary>
        private LocalBlock _block;

        /// <summary>
        /// The <see cref="LocalPage"/> this instance is attached to.
        /// </summary>
        public LocalPage Page
        {
            get
            {
                // Use a local backing field to avoid a JSON roundtrip per reference.
                if ( _page == null )
                {
                    // Needs Block set first, or this throws. The page is looked up once and then
                    // cached, so it won't reflect a later change to Block.
                    _page = LocalPageService.Get( Block.PageId );
                }

                return _page;
            }
        }

        /// <summary>
        /// The backing field for <see cref="Page"/>.
        /// </summary>
        private LocalPage _page;

        /// <summary>
        /// The <see cref="RockPageView"/> for the block.
        /// </summary>
        /// <returns></returns>
        public RockPageView RockPageView => ViewModel.RockPageView;

        /// <summary>
        /// The block's view model.
        /// </summary>
        protected virtual TViewModel ViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockBase{TConfiguration, TViewModel}"/> class.
        /// </summary>
        public BlockBase()
        {
            // Create view model and set as binding context so it's inherited
            // by all contained elements.
            ViewModel = new TViewModel();
            // Setting BindingContext before any children exist lets every child added in derived
            // constructors inherit the view model.
            BindingContext = ViewModel;
        }

        /// <inheritdoc/>
        public virtual async Task InitializeBlockAsync( Zone zone )
        {
            // Copy the page's view so we can use things like cache duration.
            ViewModel.RockPageView = zone.RockPageView;

            // RockPageView must be set before OnLoadAsync runs because the action and cache
            // helpers read its PageGuid and QueryStringParams. Block must also already be
            // assigned.
            if ( Block.CssStyles.IsNotNullOrWhiteSpace() )
            {
                // Try to read a style sheet from the CSS code.
                using ( var reader = new StringReader( Block.CssStyles ) )
                {
                    // A malformed style sheet throws out of InitializeBlockAsync before
                    // OnLoadAsync is reached.
                    Resources.Add( StyleSheet.FromReader( reader ) );
                }
            }

            // Setup a handler to correctly set the BindingContext of elements
            // that are added after this block is constructed.
            DescendantAdded += This_DescendantAdded;

            await OnLoadAsync();
        }

        /// <summary>
        /// Called after the block has been fully loaded and is ready to
        /// present itself and become visible to the client.
        /// </summary>
        /// <returns></returns>
        protected abstract Task OnLoadAsync();

        private static void This_DescendantAdded( object sender, ElementEventArgs e )
        {
            if ( e.Element is not null )
            {
                // Setup the binding context for the new element.
                e.Element.SetupBindingContextInheritance();
            }
        }

        /// <summary>
        /// Shows the a toast message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="duration">The duration.</param>
        public async Task ShowToastAsync( string message, ToastHelper.ToastDuration duration = ToastHelper.ToastDuration.Short )
        {
            await ToastHelper.ShowToastAsync( message, duration );
        }

        /// <summary>
        /// Sets the User preferences for the current block
        /// </summary>
        /// <param name="keyValuePairs">A dictionary of keys and values to save.</param>
        public async Task SetBlockUserPreferencesAsync( Dictionary<string, string> keyValuePairs )
        {
            // Preferences are saved one at a time in enumeration order. A failure stops the loop,
            // leaving the earlier keys already saved.
            foreach ( KeyValuePair<string, string> kvp in keyValuePairs )
            {
                await SetBlockUserPreferenceAsync( kvp.Key, kvp.Value );
            }
        }

        /// <summary>
        /// Sets the User preferences for the current block.
        /// </summary>
        /// <param name="key">The preference key to save the value of.</param>
        /// <param name="value">The preference value to save.</param>
        public async Task SetBlockUserPreferenceAsync( string key, string value )
        {
            await PreferencesHelper.SetBlockUserPreferenceAsync( Block.Guid, key, value );
        }

        /// <summary>
        /// Gets the User preference for the current block.
        /// </summary>
        /// <param name="key">The preference key to get the value of.</param>
        /// <returns></returns>
        public string GetBlockUserPreference( string key )
        {
            return PreferencesHelper.GetBlockUserPreference( Block.Guid, key );
        }

        /// <summary>
        /// The the block attribute's value. This value has any Lava merge fields
        /// and AttributeValueTemplateDelegates resolved, providing the raw value
        /// intended for the client.
        /// </summary>
        /// <param name="key">The key of the attribute to return.</param>
        /// <param name="formatValue">Indicates if the formatted value should be returned instead of the raw value.</param>
        /// <returns></returns>
        protected string GetAttributeValue( string key, bool formatValue = false )
        {
            // A missing key returns an empty string rather than null, whichever form was
            // requested.
            if ( ViewModel.AttributeValues.ContainsKey( key ) )
            {
                var attributeValue = ViewModel.AttributeValues[key];
                return !formatValue
                    ? attributeValue.Value
                    : attributeValue.FormattedValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the merge fields that would be made available to Lava when
        /// the page renders.
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, object> GetCommonMergeFields()
        {
            var mergeFields = RockPageView.GetCommonMergeFields();

            // These entries overwrite any same-named entries from the page's merge fields.
            mergeFields.AddOrReplace( "AttributeValues", ViewModel.AttributeValues );
            mergeFields.AddOrReplace( "ConfigurationValues", ViewModel.ConfigurationValues );
            mergeFields.AddOrReplace( "Block", this );

            return mergeFields;
        }

        /// <summary>
        /// Passively gets the location of the device. Device must have at least approximate
        /// location-when-in-use permission. The caller here should request that permission
        /// before making this call. Once permission is granted, the application can maintain
        /// it permission on a session-by-session basis.
        /// </summary>
        /// <returns></returns>
        protected async Task<Location> GetLocationAsync( bool alwaysAskForPermission )
        {
            // Without alwaysAskForPermission, the user is never prompted, and null is returned
            // unless permission is already granted.
            if ( await PermissionHelper.VerifyPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>() )
            {
                //
                // Continue
                //
            }
            else if ( alwaysAskForPermission )
            {
                if ( !await PermissionHelper.VerifyOrRequestPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>() )
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            //
            // Try to retrieve location.
            //
            try
            {
                // Medium accuracy with a 5-second timeout. A timeout, missing hardware or any
                // other failure yields null instead of throwing.
                var request = new GeolocationRequest( GeolocationAccuracy.Medium, TimeSpan.FromSeconds( 5 ) );

                return await Geolocation.GetLocationAsync( request );
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Executes the block action.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        [Obsolete( "Use the method that takes a dictionary as parameters. Obsoleted in Rock Server 1.13.0.17." )]
        protected async Task<T> ExecuteBlockActionAsync<T>( string actionName, object parameters )
        {
            // Create the API request.
            var request = BuildRequestForBlockAction( actionName, apiVersion: 1, parameters );

            // Get the response.
            var response = await ApiClient.ExecuteAsync<T>( request );

            // Check if the server replied with an error.
            if ( !IsRestResponseValid( response, out var exception ) )
            {
                // Throws the transport exception itself when there is one. Otherwise it throws a
                // new exception built from the error text.
                throw exception;
            }

            return response.Data;
        }

        /// <summary>
        /// Invokes the block action typically on the code-behind.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected async Task<ActionResult<T>> InvokeBlockActionAsync<T>( string actionName, IDictionary<string, object> parameters = null, CancellationToken cancellationToken = default )
        {
            // Create the API request.
            var request = BuildRequestForBlockAction( actionName, apiVersion: 2, parameters );

            // Get the response.
            var response = await ApiClient.ExecuteAsync( request, cancellationToken );

            // Cancellation is checked after the call returns, so a request that completed before
            // being cancelled still reports failure here. The data it fetched is discarded.
            if ( cancellationToken.IsCancellationRequested )
            {
                // Really just here for completion sake.
                return new ActionResult<T>( HttpStatusCode.BadRequest, false, default, 0, "Operation was cancelled." );
            }
            else if ( response.IsSuccessful )
            {
                try
                {
                    // Uses the raw response content rather than RestSharp's own deserializer. A
                    // JSON or type error becomes a failed result carrying the exception message
                    // instead of throwing.
                    var data = JsonConvert.DeserializeObject<T>( response.Content );
                    return new ActionResult<T>( response.StatusCode, true, data, 0, null );
                }
                catch(Exception ex)
                {
                    return new ActionResult<T>( response.StatusCode, false, default, 0, ex.Message );
                }
            }
            else
            {
                // Error sources are tried in order: transport exception, then RestSharp's error
                // message, then a BlockActionError body from the server. The server's code and
                // message are used only when its message is not blank. Otherwise errorCode stays
                // 0.
                string message = "Unknown error executing block action.";
                int errorCode = 0;

                if ( response.ErrorException != null )
                {
                    message = response.ErrorException.Message;
                }
                else if ( response.ErrorMessage != null )
                {
                    message = response.ErrorMessage;
                }
                else
                {
                    var error = response.Content.FromJsonOrNull<BlockActionError>();

                    if ( error != null && error.Message.IsNotNullOrWhiteSpace() )
                    {
                        errorCode = error.Code;
                        message = error.Message;
                    }
                }

                return new ActionResult<T>( response.StatusCode, false, default, errorCode, message );
            }
        }

        /// <summary>
        /// Invokes the block action typically on the code-behind.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected async Task<ActionResult> InvokeBlockActionAsync( string actionName, IDictionary<string, object> parameters = null )
        {
            // Create the API request.
            var request = BuildRequestForBlockAction( actionName, apiVersion: 2, parameters );

            // Get the response.
            var response = await ApiClient.ExecuteAsync( request );

            if ( response.IsSuccessful )
            {
                return new ActionResult( response.StatusCode, true, 0, null );
            }
            else
            {
                // Same error precedence as the generic overload. Success carries no data, and this
                // overload takes no cancellation token.
                string message = "Unknown error executing block action.";
                int errorCode = 0;

                if ( response.ErrorException != null )
                {
                    message = response.ErrorException.Message;
                }
                else if ( response.ErrorMessage != null )
                {
                    message = response.ErrorMessage;
                }
                else
                {
                    var error = response.Content.FromJsonOrNull<BlockActionError>();

                    if ( error != null && error.Message.IsNotNullOrWhiteSpace() )
                    {
                        errorCode = error.Code;
                        message = error.Message;
                    }
                }

                return new ActionResult( response.StatusCode, false, errorCode, message );
            }
        }

        /// <summary>
        /// Executes the block action.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected async Task<T> ExecuteBlockActionAsync<T>( string actionName, IDictionary<string, object> parameters = null )
        {
            // Create the API request.
            var request = BuildRequestForBlockAction( actionName, apiVersion: 1, parameters );

            // Get the response.
            var response = await ApiClient.ExecuteAsync<T>( request );

            // Check if the server replied with an error.
            if ( !IsRestResponseValid( response, out var exception ) )
            {
                throw exception;
            }

            return response.Data;
        }

        /// <summary>
        /// Executes the block action.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected async Task<IRestResponse> ExecuteBlockActionAsync( string actionName, IDictionary<string, object> parameters = null )
        {
            // Create the API request.
            var request = BuildRequestForBlockAction( actionName, apiVersion: 1, parameters );

            // Get the response.
            return await ApiClient.ExecuteAsync( request );
        }

        /// <summary>
        /// Builds the request for block action.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="apiVersion">The API version of the action.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private IRestRequest BuildRequestForBlockAction( string actionName, int apiVersion, object parameters = null )
        {
            // Servers older than 1.13 only know the "blocks/action" route, so apiVersion 2 quietly
            // falls back to it there. Under this rule __context is injected only when the server
            // is at least 1.13 and the parameters are a dictionary.
            bool useNewBlockAction = AppState.Current.RockServerVersion >= new Version( 1, 13 );

            // Build the request
            var request = useNewBlockAction && apiVersion == 2
                ? new RestRequest( $"v2/BlockActions/{RockPageView.PageGuid}/{Block.Guid}/{actionName}", Method.POST )
                : new RestRequest( $"blocks/action/{RockPageView.PageGuid}/{Block.Guid}/{actionName}", Method.POST );

            if ( RockPageView.QueryStringParams.Any() )
            {
                /*
                 * If using the newer API, the request body is JSON. But for backwards compatibility
                 * with the older API, the context is submitted using query string parameters.
                 *
                 * Server-side blocks support a pre-defined __context parameter to submit the context
                 * in the JSON body, but we need to merge it the already-supplied parameters. That
                 * gets tricky because we can't guarantee a dictionary always gets passed in.
                 *
                 * If the parameters object is dictionary-style, we can inject the __context entry.
                 * Otherwise, we need to submit the context as query parameters, which the server-
                 * side blocks will need to recognize and merge into a Dictionary. It's a bit
                 * hacky but will work for the more basic blocks.
                 */
                if ( useNewBlockAction && parameters is IDictionary<string, object> dictionary )
                {
                    var context = new { PageParameters = RockPageView.QueryStringParams };
                    // Copies the caller's dictionary so adding "__context" never changes the
                    // object the caller passed in. If the caller already used that key, the page
                    // context overwrites it in the copy only.
                    var clonedParameters = new Dictionary<string, object>( dictionary );

                    clonedParameters["__context"] = context;

                    // Very important that parameters is serialized here. Otherwise it'll try to build hierarchical
                    // form parameters (e.g. Person[0][FirstName]=Ted) which will not deserialize correctly.
                    request.AddJsonBody( clonedParameters );
                }
                else
                {
                    // Page parameters go on the query string when they can't be merged into the
                    // body. That happens on older servers, for non-dictionary parameters, and for
                    // every apiVersion 1 call on newer servers too.
                    foreach ( var p in RockPageView.QueryStringParams )
                    {
                        request.AddQueryParameter( p.Key, p.Value );
                    }

                    // Very important that parameters is serialized here. Otherwise it'll try to build hierarchical
                    // form parameters (e.g. Person[0][FirstName]=Ted) which will not deserialize correctly.
                    if ( parameters is not null )
                    {
                        request.AddJsonBody( parameters );
                    }
                    else
                    {
                        // An empty JSON object is sent instead of no body, so the action always
                        // receives a parseable JSON body even when there are no parameters.
                        request.AddJsonBody( new Dictionary<string, object>() );
                    }
                }
            }
            else
            {
                // Very important that parameters is serialized here. Otherwise it'll try to build hierarchical
                // form parameters (e.g. Person[0][FirstName]=Ted) which will not deserialize correctly.
                if ( parameters is not null )
                {
                    request.AddJsonBody( parameters );
                }
                else
                {
                    request.AddJsonBody( new Dictionary<string, object>() );
                }
            }

            return request;
        }

        /// <summary>
        /// Determines if the rest response is valid. This just checks to make sure the
        /// server returned a content of type ApiRestActionResult and the ResultCode equals.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        protected bool IsRestResponseValid( IRestResponse response, out Exception exception )
        {
            exception = null;

            // A successful status always counts as valid. The body's content is not inspected
            // here.
            if ( !response.IsSuccessful )
            {
                if ( response.ErrorException != null )
                {
                    exception = response.ErrorException;
                }
                else if ( response.ErrorMessage != null )
                {
                    exception = new Exception( response.ErrorMessage );
                }
                else
                {
                    // Older servers return an error body with a "Message" field, and that message
                    // is raised as ApiException. An unparseable body or one without "Message"
                    // falls back to a generic exception.
                    var errorResult = response.Content.FromJsonOrNull<Dictionary<string, object>>();

                    if ( errorResult != null && errorResult.ContainsKey( "Message" ) )
                    {
                        exception = new ApiException( errorResult["Message"].ToString() );
                    }
                    else
                    {
                        exception = new Exception( "Unknown error executing block action." );
                    }
                }
            }

            // True when exception is null.
            return exception == null;
        }

        /// <summary>
        /// Gets or generates the value for the given key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="factory">The factory.</param>
        /// <returns></returns>
        public T GetCachedValue<T>( string key, TimeSpan duration, Func<T> factory )
        {
            // Build a key based on page params so values are cached relative to
            // the params used for the page.
            if ( RockPageView.QueryStringParams.Any() )
            {
                // Keys are sorted so the same parameters in any order give the same cache key. For
                // example, {b=2, a=1} becomes "a=1&b=2", and the key "items" becomes
                // "a=1&b=2-items".
                var qsParams = string.Join(
                    "&",
                    RockPageView.QueryStringParams
                        .OrderBy( a => a.Key )
                        .Select( a => a.Key + "=" + a.Value )
                );

                if ( qsParams.IsNotNullOrWhiteSpace() )
                {
                    key = qsParams + "-" + key;
                }
            }

            // Build a key that is unique to this block and use that for
            // state storage across all pages.
            return AppState.Current.Cache.GetOrAdd( $"block-{Block.Guid}-{key}", duration, factory );
        }

        /// <summary>
        /// Gets or generates the value for the given key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="factory">The factory.</param>
        /// <returns></returns>
        public async Task<T> GetCachedValueAsync<T>( string key, TimeSpan duration, Func<Task<T>> factory )
        {
            // Build a key based on page params so values are cached relative to
            // the params used for the page.
            if ( RockPageView.QueryStringParams.Any() )
            {
                // Same key rule as GetCachedValue, so the sync and async versions read and write
                // the same entries for equal inputs.
                var qsParams = string.Join(
                    "&",
                    RockPageView.QueryStringParams
                        .OrderBy( a => a.Key )
                        .Select( a => a.Key + "=" + a.Value )
                );

                if ( qsParams.IsNotNullOrWhiteSpace() )
                {
                    key = qsParams + "-" + key;
                }
            }

            // Build a key that is unique to this block and use that for
            // state storage across all pages.
            return await AppState.Current.Cache.GetOrAddAsync( $"block-{Block.Guid}-{key}", duration, factory );
        }
    }
}
