/*
 * Calls a Bible REST API to read passages, list books and build audio URLs. The base address is
 * read from an environment variable on every access, with a built-in fallback. The RestSharp
 * client comes from a view model when one is given, else from the plain generic client. Each
 * instance sends its own random Guid as the Authorization header. The book list is cached in
 * static state shared by all instances for the life of the process.
 */
using System.Collections.Concurrent;

using org.velvovik.Bible.Common.Rest;

using IxroVo.ViewModels;

using RestSharp;

namespace IxroVo.RestServices
{
	public class BibleApi
	{
		/// <summary>
		/// Shared by every instance and never cleared; only the "books" key is written, always with
		/// a List&lt;BookDetail&gt;.
		/// </summary>
		private static readonly ConcurrentDictionary<string, object> _cache = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// The Bible API's address: IXROVO_BIBLE_API_URL when it is set (a server on this machine), else the API's own host.
		/// </summary>
		private static string BibleApiUrl => Environment.GetEnvironmentVariable( "IXROVO_BIBLE_API_URL" ) ?? "https://bibleapi.example/";

		private readonly IRestClient _restClient;

		/// <summary>
		/// A fresh random value per instance, so two BibleApi objects send different Authorization
		/// values.
		/// </summary>
		private Guid _bibleApiToken = Guid.NewGuid();

		public BibleApi()
			: this( viewModel: null )
		{
		}

		/// <summary>
		/// A null view model falls back to ApplicationApi.GetGenericClient, which sets a timeout
		/// and a JSON serializer but adds no cookies or Rock headers.
		/// </summary>
		public BibleApi( BaseViewModel viewModel )
		{
			if ( viewModel != null )
			{
				_restClient = viewModel.GetRestClient( BibleApiUrl );
			}
			else
			{
				_restClient = ApplicationApi.GetGenericClient( BibleApiUrl );
			}
		}

		public async Task<Reading> GetBibleReading( string references, CancellationToken cancellationToken )
		{
			var request = new RestRequest( "api/Bible/Read", Method.GET );
			request.AddQueryParameter( "references", references );
			request.AddHeader( "Authorization", _bibleApiToken.ToString() );

			var response = await _restClient.ExecuteAsync<Reading>( request, cancellationToken );

			// Throws OperationCanceledException after the call returns, so a cancelled request
			// surfaces as cancellation instead of as a null reading.
			cancellationToken.ThrowIfCancellationRequested();

			// A failed response yields null rather than an exception.
			return response.IsSuccessful ? response.Data : null;
		}

		public async Task<IReadOnlyList<BookDetail>> GetBooksAsync( CancellationToken cancellationToken )
		{
			// Determine if we have a cached list of books.
			if ( _cache.TryGetValue( "books", out var cachedBooks ) )
			{
				return ( List<BookDetail> ) cachedBooks;
			}

			var request = new RestRequest( "api/Bible/Books", Method.GET );
			request.AddHeader( "Authorization", _bibleApiToken.ToString() );

			var response = await _restClient.ExecuteAsync<List<BookDetail>>( request, cancellationToken );

			if ( response.IsSuccessful )
			{
				// Only successful results are cached, so a failure is retried on the next call. If
				// two calls both miss the cache, TryAdd keeps the first list, and the second call
				// still returns its own copy.
				_cache.TryAdd( "books", response.Data );
				return response.Data;
			}

			return null;
		}

		public Uri GetUriForAudio( string references )
		{
			// Colons become dots: "John 3:16" becomes "John 3.16". The base URL is concatenated
			// directly, so it must end with a slash.
			string dotBasedReference = references.Replace( ':', '.' );

			return new Uri( $"{BibleApiUrl}api/Bible/listen/{dotBasedReference}" );
		}

		/// <summary>
		/// Builds the same address as GetUriForAudio but returns it as a string, without Uri
		/// parsing.
		/// </summary>
		public string GetUrlForAudio( string references )
		{
			string dotBasedReference = references.Replace( ':', '.' );

			return $"{BibleApiUrl}api/Bible/listen/{dotBasedReference}";
		}
	}
}
