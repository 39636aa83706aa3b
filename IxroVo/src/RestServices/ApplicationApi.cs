using System.IO.Compression;
using System.Net;
using System.Net.Security;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

using Newtonsoft.Json;

using Rock.Common.Mobile;
using IxroVo.Cms;
using IxroVo.Models;
using IxroVo.Utilities;

using RestSharp;
using Parameter = RestSharp.Parameter;
using RestSharp.Serialization;
using RestSharp.Serializers;

namespace IxroVo.RestServices
{
	// IMPORTANT NOTE: This is not intentionally an api rest call to Application/Application, this is intended to
	// be a central location to store non-page/block REST calls that are specific to the Mobile App. For example,
	// check the in app version and request an updated app. Do not add general core rock calls here.
	public static class ApplicationApi
	{
		public class InteractionRestResponseData
		{
			public List<int> PostedInteractionIds { get; set; }

			public IRestResponse Response { get; set; }
		}

		public static async Task<LaunchPacket> GetLaunchPacket()
		{
			Profiler.Mark( "Load API Client [Start]" );
			var client = GetClient();
			Profiler.Mark( "Load API Client [End]" );

			// Both flags are unboxed directly, so a missing or non-bool value throws before the
			// request is built.
			var notificationsEnabled = ( bool ) AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] && ( bool ) AppState.Current.AppValues["core_NotificationsAreEnabled"];
			var request = new RestRequest( "mobile/GetLaunchPacket" );
			request.AddHeader( "Content-Type", "application/json" );
			request.AddQueryParameter( "DeviceIdentifier", PlatformUtils.Current.DeviceIdentifier );
			request.AddQueryParameter( "NotificationsEnabled", notificationsEnabled.ToString() );

			Profiler.Mark( "Launch Packet Download [Start]" );

			try
			{
				var response = await client.ExecuteAsync<LaunchPacket>( request );
				var launchPacket = response.Data;

				// Update the ApiUrl if we got redirected.
				try
				{
					var launchPacketUri = new UriBuilder( AppState.Current.ApiUrl );
					
					// Only the host is carried over from the final response URI; scheme, port and
					// path of the stored API URL stay as they were.
					if ( launchPacketUri.Host != response.ResponseUri.Host )
					{
						launchPacketUri.Host = response.ResponseUri.Host;
						AppState.Current.UpdateApiUrl( launchPacketUri.ToString() );
					}
				}
				catch { }

				return launchPacket;
			}
			catch ( Exception )
			{
				// Any failure, including network errors, becomes a null packet, so callers must
				// handle null.
				return null;
			}
			finally
			{
				Profiler.Mark( "Launch Packet Download [End]" );
			}
		}

		public static async Task<UpdatePackage> GetUpdatePackage( string latestVersionSettingsUrl )
		{
			var client = new RestClient();

			try
			{
				var request = new RestRequest( latestVersionSettingsUrl );
				var response = await client.ExecuteAsync( request ).ConfigureAwait( false );

				if ( !response.IsSuccessful )
				{
					return null;
				}

				// Check for GZip magic bytes (1F 8B)
				if ( response.RawBytes.Length > 10 &&
					response.RawBytes[0] == 0x1F &&
					response.RawBytes[1] == 0x8B )
				{
					// Decompress GZip content
					using ( var decompressedStream = new MemoryStream() )
					using ( var gzipStream = new GZipStream( new MemoryStream( response.RawBytes ), CompressionMode.Decompress ) )
					{
						gzipStream.CopyTo( decompressedStream );
						decompressedStream.Position = 0;

						using ( var reader = new StreamReader( decompressedStream ) )
						{
							var decompressedJson = reader.ReadToEnd();
							return decompressedJson.FromJsonOrNull<UpdatePackage>();
						}
					}
				}
				else
				{
					// Content is already decompressed by RestSharp
					return response.Content.FromJsonOrNull<UpdatePackage>();
				}
			}
			catch ( Exception )
			{
				return null;
			}
		}

		public static async Task UploadPastInteractions()
		{
			// Delete any interactions that are too old.
			var tooOldDateTime = RockDateTime.Now.AddDays( -30 );
			LocalInteractionService.Delete( a => a.DateTime < tooOldDateTime );

			var interactions = LocalInteractionService.All();

			if ( !interactions.Any() )
			{
				return;
			}

			var postUploadResult = await PostInteractions( interactions );

			// Local rows are deleted only after the server reports success, so a failed post
			// leaves them for the next run.
			if ( postUploadResult?.Response != null && postUploadResult.Response.IsSuccessful )
			{
				LocalInteractionService.Delete( i => postUploadResult.PostedInteractionIds.Contains( i.Id ) );
			}
		}

		/// <summary>
		/// Builds one chunk grouped by session and returns the IDs it covers so only those are
		/// deleted. The check runs after adding, so a chunk holds up to 101 interactions.
		/// </summary>
		public static async Task<InteractionRestResponseData> PostInteractions( IEnumerable<LocalInteraction> interactions )
		{
			// Make sure we only send one chunk at a time.
			var mobileInteractionSessions = new List<MobileInteractionSession>();
			var postedInteractionIds = new List<int>();
			var currentNumberOfInteractionsInChunk = 0;

			foreach ( var interactionGroup in interactions
				.GroupBy( i => i.SessionGuid ) )
			{
				var session = new MobileInteractionSession
				{
					Guid = interactionGroup.Key,
					Application = $"{AppInfo.Name} {AppInfo.VersionString}",
					OperatingSystem = $"{DeviceInfo.Platform} {DeviceInfo.Version}"
				};

				mobileInteractionSessions.Add( session );

				foreach ( var interaction in interactionGroup )
				{
					var mobileInteraction = new MobileInteraction
					{
						Guid = interaction.Guid,
						AppId = interaction.AppId,
						PageGuid = interaction.PageGuid,
						ChannelGuid = interaction.ChannelGuid,
						ChannelId = interaction.ChannelId,
						ComponentName = interaction.ComponentName,
						ComponentEntityId = interaction.ComponentEntityId,
						ComponentId = interaction.ComponentId,
						EntityId = interaction.EntityId,
						DateTime = interaction.DateTime, // DateTime converts implicitly to DateTimeOffset.
						Operation = interaction.Operation,
						Summary = interaction.Summary,
						Data = interaction.Data,
						RelatedEntityTypeId = interaction.RelatedEntityTypeId,
						RelatedEntityId = interaction.RelatedEntityId,
						ChannelCustom1 = interaction.ChannelCustom1,
						ChannelCustom2 = interaction.ChannelCustom2,
						ChannelCustomIndexed1 = interaction.ChannelCustomIndexed1
					};

					session.Interactions.Add( mobileInteraction );
					postedInteractionIds.Add( interaction.Id );

					currentNumberOfInteractionsInChunk++;

					// Adding the 101st interaction pushes the count past 100 and ends the chunk;
					// the outer check then stops further sessions.
					if ( currentNumberOfInteractionsInChunk > 100 )
					{
						break;
					}
				}

				if ( currentNumberOfInteractionsInChunk > 100 )
				{
					break;
				}
			}

			var postToServerResult = await ExecutePostInteractionSessions( mobileInteractionSessions );

			return new InteractionRestResponseData
			{
				Response = postToServerResult,
				PostedInteractionIds = postedInteractionIds
			};
		}

		private static SemaphoreSlim _pushTokenSemaphore = new SemaphoreSlim( 1 );
		private static (DateTime Timestamp, bool IsNotificationEnabled, string Token)? _pushTokenCache = null;

		public static async Task UpdatePushNotificationToken()
		{
			// Serializes token updates so that concurrent startup calls cannot send duplicate
			// requests.
			await _pushTokenSemaphore.WaitAsync();

			try
			{
				var token = Preferences.Get( "CurrentPushToken", string.Empty, "RockShell" );

				if ( !AppState.Current.PersonalDeviceGuid.HasValue || token.IsNullOrWhiteSpace() )
				{
					return;
				}

				var isNotificationEnabled = ( bool ) AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] && ( bool ) AppState.Current.AppValues["core_NotificationsAreEnabled"];

				// We cache the values and try to prevent spamming the server with the same
				// update over and over. This is in case it gets sent many times during the
				// start up process and before we have updated the NextPushTokenUpdate value.
				// We also don't want to spam the server.
				if ( _pushTokenCache.HasValue )
				{
					// The same token and notification state sent within the last 5 minutes is
					// skipped.
					if ( _pushTokenCache.Value.Timestamp.AddMinutes( 5 ) > DateTime.Now
						&& _pushTokenCache.Value.Token == token
						&& _pushTokenCache.Value.IsNotificationEnabled == isNotificationEnabled )
					{
						return;
					}
				}

				// Communicate with the server and update the registration token.
				var nextPushTokenUpdate = DateTime.Now.AddDays( 7 );

				// Update the next time we need to update the token. This is done
				// before the request to prevent too many calls at once before it
				// finishes and updates.
				Preferences.Set( "NextPushTokenUpdate", nextPushTokenUpdate, "RockShell" );

				var client = GetClient();
				var request = new RestRequest( $"Mobile/UpdateDeviceRegistrationByGuid/{AppState.Current.PersonalDeviceGuid}", Method.PUT );
				request.AddQueryParameter( "registration", token );
				request.AddQueryParameter( "notificationsEnabled", isNotificationEnabled.ToString() );

				await client.ExecuteAsync( request );

				// The cache is written even when the request failed, which also holds back retries
				// for 5 minutes.
				_pushTokenCache = (DateTime.Now, isNotificationEnabled, token);
			}
			finally
			{
				_pushTokenSemaphore.Release();
			}
		}

		public static async Task<string> GetPersonImpersonationToken( DateTimeOffset? expireDateTime = null, int? usageLimit = 1, int? pageId = null )
		{
			// If no expireDateTime is specified then set it for 30 minutes from now.
			if ( expireDateTime == null )
			{
				// With the defaults, the token expires 30 minutes from now and can be used once.
				expireDateTime = DateTimeOffset.Now.AddMinutes( 30 );
			}

			var client = GetClient();

			var request = new RestRequest( "People/GetCurrentPersonImpersonationToken", Method.GET );
			request.AddParameter( "expireDateTime", expireDateTime, ParameterType.QueryString );
			if ( usageLimit != null )
			{
				request.AddParameter( "usageLimit", usageLimit, ParameterType.QueryString );
			}
			if ( pageId != null )
			{
				request.AddParameter( "pageId", pageId, ParameterType.QueryString );
			}

			var response = await client.ExecuteAsync( request );

			// The GetCurrentPersonImpersonationToken ApiMethod supports Swagger by returning a more formal
			// "content" structure which includes quotation marks around the impersonation token. These will
			// need to be stripped. The mechanism needed to do so will vary by platform.
			return response.IsSuccessful ? response.Content.Trim( '"' ) : string.Empty;
		}

		internal static IRestClient GetGenericClient( string baseUrl )
		{
			var client = new RestClient( baseUrl )
			{
				Timeout = AppConfig.ApiTimeout
			}
			.UseSerializer( () => new JsonNetSerializer() );

			return client;
		}

		private static IRestClient GetGenericRockClient( string baseUrl )
		{
			var client = GetGenericClient( baseUrl );

			if( AppState.Current.CurrentPerson?.AuthToken != null )
			{
				// The auth token travels as the ".ROCK" cookie, scoped to the client's host.
				client.CookieContainer = new CookieContainer();

				var cookie = new Cookie( ".ROCK", AppState.Current.CurrentPerson.AuthToken, "/", client.BaseUrl.Host );
				client.CookieContainer.Add( cookie );
			}

			client.ConfigureWebRequest( request =>
			{
				var appState = AppState.Current;
				// Device data is escaped to ASCII because header values must not hold non-ASCII
				// characters.
				var serializerSettings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
				var jsonDeviceData = JsonConvert.SerializeObject( appState.DeviceData, serializerSettings );

				request.Headers.Add( "X-IxroVo-Api-Key", appState.ApiKey );
				request.Headers.Add( "X-Rock-App-Id", appState.AppId.ToString() );
				request.Headers.Add( "X-Rock-DeviceData", jsonDeviceData );

				// Each current context adds its own header named after the context.
				foreach ( var context in appState.CurrentContexts )
				{
					request.Headers.Add( "X-EntityContext-" + context.Name, context.Guid.ToString() );
				}
			} );

			return client;
		}

		internal static IRestClient GetRockClient()
		{
			return GetGenericRockClient( AppState.Current.BaseUrl );
		}

		internal static IRestClient GetClient()
		{
			return GetGenericRockClient( AppState.Current.ApiUrl );
		}

		private static async Task<IRestResponse> ExecutePostInteractionSessions( List<MobileInteractionSession> sessions )
		{
			var client = GetClient();
			var request = new RestRequest( "mobile/Interactions", Method.POST );

			// The device GUID is sent only when known, so interactions may post without a device.
			if ( AppState.Current.PersonalDeviceGuid.HasValue )
			{
				request.AddQueryParameter( "PersonalDeviceGuid", AppState.Current.PersonalDeviceGuid.Value.ToString() );
			}

			request.AddJsonBody( sessions );

			var response = await client.ExecuteAsync( request );

			return response;
		}

		#region Serializers

		/// <summary>
		/// Default JsonSerializer uses System.Text.Json, which does not support ignoring PropertyAccess.Write properties.
		/// We'll use Newtonsoft.Json instead
		/// https://github.com/restsharp/RestSharp/issues/1581
		/// https://github.com/restsharp/RestSharp/wiki/Using-Serializers
		/// </summary>
		class JsonNetSerializer : IRestSerializer
		{
			public string Serialize( object obj ) =>
				JsonConvert.SerializeObject( obj );

			public string Serialize( Parameter parameter ) =>
				JsonConvert.SerializeObject( parameter.Value );

			public T Deserialize<T>( IRestResponse response ) =>
				JsonConvert.DeserializeObject<T>( response.Content );

			public string[] SupportedContentTypes { get; } =
			{
				"application/json", "text/json", "text/x-json", "text/javascript", "*+json"
			};

			public string ContentType { get; set; } = "application/json";

			public DataFormat DataFormat { get; } = DataFormat.Json;
		}

		#endregion Serializers
	}
}
