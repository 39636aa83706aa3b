// Stands in for the maker's Rock.RealTime.Client library (not served here): the engine on an
// ASP.NET Core SignalR hub, through the served Microsoft.AspNetCore.SignalR.Client.
// Wire protocol (this stand-in's own; the server stand-in offers the hub):
//   hub at "{server}/realtime";
//   client calls JoinTopic(topicIdentifier) and InvokeTopic(topicIdentifier, methodName, object[] args);
//   server sends TopicMessage(topicIdentifier, messageName, object[] args) to the topic's members.

using System.Text.Json;

using Microsoft.AspNetCore.SignalR.Client;

namespace Rock.RealTime.Client.Engines
{
    /// <summary>
    /// A real-time engine on the server's SignalR hub.
    /// </summary>
    public class AspNetEngine : Engine
    {
        /// <summary>
        /// The hub's path on the server.
        /// </summary>
        public const string HubPath = "/realtime";

        /// <summary>
        /// The hub connection, once <see cref="ConnectAsync"/> has run.
        /// </summary>
        private HubConnection _connection;

        /// <summary>
        /// Whether <see cref="DisconnectAsync"/> closed the connection.
        /// </summary>
        private bool _closing;

        /// <summary>
        /// Connects to the hub of the server at <paramref name="url"/>, sending
        /// <see cref="Engine.CookieContainer"/>'s cookies.
        /// </summary>
        /// <param name="url">The server's address.</param>
        /// <param name="cancellationToken">Stops waiting for the connection.</param>
        public async Task ConnectAsync( Uri url, CancellationToken cancellationToken )
        {
            _connection = new HubConnectionBuilder()
                .WithUrl( new Uri( url, HubPath ), options => options.Cookies = CookieContainer )
                .Build();

            _connection.On<string, string, JsonElement[]>( "TopicMessage", ReceiveMessage );
            _connection.Closed += error =>
            {
                ConnectionClosed( !_closing );
                return Task.CompletedTask;
            };

            await _connection.StartAsync( cancellationToken );
        }

        /// <inheritdoc/>
        public override async Task DisconnectAsync( CancellationToken cancellationToken )
        {
            _closing = true;
            await _connection.StopAsync( cancellationToken );
            await _connection.DisposeAsync();
        }

        /// <inheritdoc/>
        protected override Task JoinCoreAsync( string topicIdentifier, CancellationToken cancellationToken )
        {
            return _connection.InvokeAsync( "JoinTopic", topicIdentifier, cancellationToken );
        }

        /// <inheritdoc/>
        protected internal override Task InvokeCoreAsync( string topicIdentifier, string methodName, object[] args )
        {
            return _connection.InvokeAsync( "InvokeTopic", topicIdentifier, methodName, args );
        }
    }
}
