/*
 * Follows or unfollows an item for the signed-in person by sending a POST or DELETE to the
 * Followings endpoint, and reports results as ShowToastCommand toasts. ExecuteCommandAsync checks
 * for a current person and a FollowParameters argument before FollowAsync sends the request. On
 * success it can play haptic feedback and then shows a notification.
 */
using System.Threading.Tasks;

using IxroVo.Cms;
using IxroVo.RestServices;
using IxroVo.Utilities;

using RestSharp;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that triggers the processing of following an item.
    /// </summary>
    /// <seealso cref="IxroVo.Commands.AsyncCommand" />
    public class FollowCommand : AsyncCommand
    {
        #region Commands

        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            if ( AppState.Current.CurrentPerson == null )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters { Text = "You must be logged in to follow this item." } );
                return;
            }

            if ( parameter is FollowParameters followingParameters )
            {
                await FollowAsync( followingParameters );
            }
            else
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters { Text = "Unable to process your request." } );
            }
        }

        /// <summary>
        /// Follows or unfollows an item.
        /// </summary>
        /// <param name="followParameters">The follow parameters.</param>
        private async Task FollowAsync( FollowParameters followParameters )
        {
            var client = ApplicationApi.GetClient();

            var isFollow = followParameters.IsFollow;
            var followingModeStr = ( isFollow ) ? "followed" : "unfollowed";
            // IsFollow picks both the HTTP verb and the default wording. For example, false gives
            // DELETE and "unfollowed".
            var method = isFollow ? Method.POST : Method.DELETE;

            var request = new RestSharp.RestRequest( $"Followings/{followParameters.EntityTypeId}/{followParameters.EntityId}", method );

            // A null PurposeKey is sent as an empty query value rather than left out.
            request?.AddParameter( "PurposeKey", followParameters.PurposeKey ?? string.Empty, ParameterType.QueryString );

            var response = await client.ExecuteAsync( request );

            if ( !response.IsSuccessful )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters { Text = "Unable to process your request." } );
                return;
            }

            // Haptic feedback runs only after a successful response, because failures have already
            // returned above with the generic toast.
            if ( followParameters.UseHapticFeedback )
            {
                await new PerformHapticFeedbackCommand().ExecuteAsync( null );
            }

            // Ensure a notification has been provided before displaying.
            if ( followParameters.NotificationText == string.Empty )
            {
                // Only an exactly empty string suppresses the toast. A null NotificationText falls
                // through to the default text, for example "The item has been followed."
                return;
            }

            // Notify the user of the result.
            await new ShowToastCommand().ExecuteAsync( new ShowToastParameters { Text = followParameters.NotificationText ?? "The item has been " + followingModeStr + "." } );
        }
        #endregion
    }
}
