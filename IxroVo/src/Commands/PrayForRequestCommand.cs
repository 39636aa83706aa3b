/*
 * Reports that a prayer request was prayed for by sending a PUT to PrayerRequests/Prayed/{guid}.
 * The request goes through a REST client created lazily from the injected factory, and the
 * response is not inspected.
 */
using IxroVo.Cms;

using RestSharp;

namespace IxroVo.Commands
{
    public class PrayForRequestCommand : AsyncCommand
    {
        #region Fields

        private IRestClient _restClient;
        private readonly Func<IRestClient> _restClientFactory;

        #endregion

        /// <summary>
        /// The factory runs on first access only, and the same client is reused by all later
        /// executions.
        /// </summary>
        protected IRestClient RestClient => _restClient ?? ( _restClient = _restClientFactory.Invoke() );

        public PrayForRequestCommand( Func<IRestClient> restClientFactory )
        {
            _restClientFactory = restClientFactory;
        }

        protected override async Task ExecuteCommandAsync( object parameter )
        {
            RestRequest request;

            // Execute a pray for us command.
            if ( parameter is string guidAsString && guidAsString.AsGuidOrNull().HasValue )
            {
                // A bare Guid string always records an interaction, sent as the query value
                // "True".
                request = new RestRequest( $"PrayerRequests/Prayed/{guidAsString.AsGuid()}", Method.PUT );
                request.AddQueryParameter( "recordInteraction", true.ToString() );
            }
            else if ( parameter is PrayForRequestParameters prayForRequestParameters )
            {
                request = new RestRequest( $"PrayerRequests/Prayed/{prayForRequestParameters.Guid}", Method.PUT );
                request.AddQueryParameter( "recordInteraction", prayForRequestParameters.RecordInteraction.ToString() );

                if ( prayForRequestParameters.WorkflowTypeGuid.HasValue )
                {
                    request.AddQueryParameter( "workflowTypeGuid", $"{prayForRequestParameters.WorkflowTypeGuid.Value}" );
                }
            }
            else
            {
                // Any other parameter, including a string that does not parse as a Guid, sends no
                // request.
                return;
            }

            await RestClient.ExecuteAsync( request );
        }
    }
}
