using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Make a call to Rock creating the entity set first, then
    /// have that entity set Id available to communicate to the
    /// destination present PageBlock.
    /// </summary>
    /// <seealso cref="IxroVo.Commands.AsyncCommand" />
    public class CreateEntitySetAndNavigateCommand : AsyncCommand
    {
        #region Properties

        /// <summary>
        /// Gets the entity type unique identifier.
        /// </summary>
        protected Guid EntityTypeGuid { get; private set; }

        /// <summary>
        /// Gets the entity item unique identifiers.
        /// </summary>
        protected List<Guid> EntityItemGuids { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateEntitySetAndNavigateCommand"/> class.
        /// </summary>
        /// <param name="entityTypeGuid"></param>
        /// <param name="items"></param>
        public CreateEntitySetAndNavigateCommand( Guid entityTypeGuid, List<Guid> items )
        {
            // The list is stored by reference, not copied.
            EntityTypeGuid = entityTypeGuid;
            EntityItemGuids = items;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateEntitySetAndNavigateCommand"/> class.
        /// </summary>
        public CreateEntitySetAndNavigateCommand()
        {

        }

        #region Command Methods

        /// <summary>
        /// Create EntitySet from Guids in Rock.
        /// </summary>
        /// <returns></returns>
        private async Task CreateEntitySetAndNavigate( int timeToExpire, string queryStringParameterKey, CommandReference navigationCommand )
        {
            #region Communicate with Rock

            var client = ApplicationApi.GetClient();

            // The entity type Guid goes in the path, and the item Guids are sent as the JSON body.
            var request = new RestSharp.RestRequest( $"EntitySets/CreateFromItems/{EntityTypeGuid}", RestSharp.Method.POST );
            request.AddJsonBody( EntityItemGuids );

            // On the CommandReference path this value is always 15.
            request.AddParameter( "TimeToExpire", timeToExpire, RestSharp.ParameterType.QueryString );

            var response = await client.ExecuteAsync( request );

            // On failure a toast is shown and no navigation happens.
            if ( !response.IsSuccessful )
            {
                var errorMessage = "There was an unexpected error generating your entity set.";

                if(response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    errorMessage = "You are not authorized to generate an entity set.";
                }

                // Make toast message.
                await ToastHelper.ShowToastAsync( errorMessage, ToastHelper.ToastDuration.Short );
                return;
            }

            #endregion

            if ( navigationCommand.Command == null )
            {
                return;
            }

            // Whitelist commands.
            Type[] whitelist = { typeof( NavigateToPageCommand ), typeof( OpenBrowserCommand ) };

            // The match is on the exact type, so a subclass of an allowed command is rejected.
            var commandType = navigationCommand.Command.GetType();

            if ( !whitelist.Contains( commandType ) )
            {
                return;
            }

            var commandParameter = navigationCommand.CommandParameter;

            // The response body is parsed as a JSON string that holds the new set's Guid.
            var entitySetGuid = response.Content.FromJsonOrNull<string>();

            // Parameter types not listed here pass through unchanged, without the set Guid.
            switch ( commandParameter )
            {
                case string parameter:
                    commandParameter = parameter.AppendQueryString( queryStringParameterKey, entitySetGuid );
                    break;
                case PushPageParameters parameter:
                    // The parameter object is changed in place, so executing the same reference
                    // again adds another entry.
                    parameter.Parameters.Add( new Parameter { Name = queryStringParameterKey, Value = entitySetGuid } );
                    break;
                case ReplacePageParameters parameter:
                    parameter.Parameters.Add( new Parameter { Name = queryStringParameterKey, Value = entitySetGuid } );
                    break;
                case OpenBrowserParameters parameter:
                    parameter.Url = parameter.Url.AppendQueryString( queryStringParameterKey, entitySetGuid );
                    break;
            }
            // This is invoked through ICommand.Execute, so an async navigation command is not
            // awaited.
            navigationCommand.Command.Execute( commandParameter );
        }

        /// <summary>
        /// Executes the command asynchronously.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Any other parameter type does nothing.
            switch ( parameter )
            {
                case CreateEntitySetAndNavigateParameters parameters:

                    // If a new type specified as a part of parameters, use that instead.
                    if ( parameters.EntityTypeGuid.HasValue )
                    {
                        // Values taken from the parameters overwrite the stored ones and are kept
                        // for later executions.
                        EntityTypeGuid = parameters.EntityTypeGuid.Value;
                    }

                    // An empty list keeps the Guids that were given to the constructor.
                    if ( parameters.EntityItemGuids.Any() )
                    {
                        EntityItemGuids = parameters.EntityItemGuids.AsGuidList();
                    }

                    await CreateEntitySetAndNavigate( parameters.TimeToExpire, parameters.QueryStringParameterKey, parameters.NavigateCommand );

                    break;
                case CommandReference parameters: // Sets default values.
                    // The defaults are a TimeToExpire of 15 and the key "EntitySetGuid".
                    await CreateEntitySetAndNavigate( 15, "EntitySetGuid", parameters );
                    break;
            }
        }

        #endregion
    }
}
