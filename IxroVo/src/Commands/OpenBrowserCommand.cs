/*
 * Builds a URL from the command parameter and opens it through the overridable OpenUrlAsync, which
 * uses the in-app browser here and the external browser in OpenExternalBrowserCommand. The
 * parameter is either an OpenBrowserParameters with a base URL and name/value pairs, or a plain
 * URL string. In both forms, an rckipid parameter with an empty value is filled with a person
 * impersonation token fetched from ApplicationApi. Any other parameter leaves url null, so nothing
 * opens.
 */
using System.Net;
using System.Web;

using IxroVo.Cms;
using IxroVo.RestServices;

namespace IxroVo.Commands
{
    public class OpenBrowserCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            string url = null;

            // parse parameters to url
            if ( parameter is OpenBrowserParameters openBrowserParameters )
            {
                url = openBrowserParameters.Url;
                foreach ( var param in openBrowserParameters.Parameters )
                {
                    var query = string.Empty;
                    if ( param.Name == "rckipid" && param.Value.ToStringSafe() == string.Empty )
                    {
                        // if rckipid is empty, use person impersonation token to open the browser as this person
                        var token = await ApplicationApi.GetPersonImpersonationToken( null );
                        query = $"rckipid={WebUtility.UrlEncode( token )}";
                    }
                    else
                    {
                        query = $"{WebUtility.UrlEncode( param.Name )}={WebUtility.UrlEncode( param.Value.ToStringSafe() )}";
                    }

                    url = url + ( url.Contains( "?" ) ? "&" : "?" ) + query;
                }
            }
            else if ( parameter is string individualUrl )
            {
                var uriBuilder = new UriBuilder( individualUrl );
                if ( uriBuilder.Query.IsNotNullOrWhiteSpace() )
                {
                    var qs = HttpUtility.ParseQueryString( uriBuilder.Query );
                    // Only a key that is present with an empty value is replaced; a missing
                    // rckipid, or one that already has a value, is kept as it is.
                    if ( qs["rckipid"] != null && qs["rckipid"] == string.Empty )
                    {
                        var token = await ApplicationApi.GetPersonImpersonationToken( null );
                        qs["rckipid"] = token;
                    }
                    // Writing the parsed collection back re-encodes every value, including the
                    // inserted token.
                    uriBuilder.Query = qs.ToString();
                }
                url = uriBuilder.Uri.ToString();
            }

            // open the url in a browser
            if ( url.IsNotNullOrWhiteSpace() )
            {
                await OpenUrlAsync( url );
            }
        }

        /// <summary>
        /// Opens the specified URL in a web browser.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        protected virtual async Task OpenUrlAsync( string url )
        {
            await AppState.Current.NavigateToBrowserAsync( url );
        }
    }
}
