/*
 * Wraps another IRestClient and forwards every property and almost every method to it unchanged.
 * Only Execute(request) and the two ExecuteAsync overloads that take a request and a cancellation
 * token raise RequestFinished, after the wrapped client returns a response. The sizes it reports
 * are estimates built from string and array lengths plus fixed allowances, not measured traffic.
 * Any failure while sizing or notifying is swallowed, so monitoring can't change the response the
 * caller gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Wraps an existing IRestClient to monitor request/response sizes
    /// </summary>
    public class MonitoredRestClient : IRestClient
    {
        /// <summary>
        /// The wrapped client that every member delegates to; the wrapper keeps no other state
        /// except the RequestFinished subscribers.
        /// </summary>
        private readonly IRestClient _baseClient;

        /// <summary>
        /// Event that fires when a request completes with the size of the request and response
        /// </summary>
        public event EventHandler<RequestFinishedEventArgs> RequestFinished;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoredRestClient"/> class.
        /// </summary>
        /// <param name="baseClient">The base rest client.</param>
        public MonitoredRestClient(IRestClient baseClient)
        {
            // The argument is stored as is; a null baseClient is not caught here, and the first
            // forwarded call throws NullReferenceException.
            _baseClient = baseClient;
        }

        #region Properties

        /// <summary>
        /// Container for client-side Cookies
        /// </summary>
        public CookieContainer CookieContainer
        {
            // Like every property below, this reads and writes the wrapped client directly, so a
            // setting made through either object is seen by both.
            get => _baseClient.CookieContainer;
            set => _baseClient.CookieContainer = value;
        }

        /// <summary>
        /// Enable/Disable automatic GZip/Deflate decompression
        /// </summary>
        public bool AutomaticDecompression
        {
            get => _baseClient.AutomaticDecompression;
            set => _baseClient.AutomaticDecompression = value;
        }

        /// <summary>
        /// The Maximum number of Redirects to follow if FollowRedirects == true
        /// </summary>
        public int? MaxRedirects
        {
            get => _baseClient.MaxRedirects;
            set => _baseClient.MaxRedirects = value;
        }

        /// <summary>
        /// Default user agent to use for each request
        /// </summary>
        public string UserAgent
        {
            get => _baseClient.UserAgent;
            set => _baseClient.UserAgent = value;
        }

        /// <summary>
        /// Default timeout in milliseconds to use for each request
        /// </summary>
        public int Timeout
        {
            get => _baseClient.Timeout;
            set => _baseClient.Timeout = value;
        }

        /// <summary>
        /// The number of milliseconds before the writing or reading times out.
        /// </summary>
        public int ReadWriteTimeout
        {
            get => _baseClient.ReadWriteTimeout;
            set => _baseClient.ReadWriteTimeout = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the synchronization context.
        /// </summary>
        public bool UseSynchronizationContext
        {
            get => _baseClient.UseSynchronizationContext;
            set => _baseClient.UseSynchronizationContext = value;
        }

        public RestSharp.Authenticators.IAuthenticator Authenticator
        {
            get => _baseClient.Authenticator;
            set => _baseClient.Authenticator = value;
        }

        public Uri BaseUrl
        {
            get => _baseClient.BaseUrl;
            set => _baseClient.BaseUrl = value;
        }

        public Encoding Encoding
        {
            get => _baseClient.Encoding;
            set => _baseClient.Encoding = value;
        }

        public bool ThrowOnDeserializationError
        {
            get => _baseClient.ThrowOnDeserializationError;
            set => _baseClient.ThrowOnDeserializationError = value;
        }

        public bool FailOnDeserializationError
        {
            get => _baseClient.FailOnDeserializationError;
            set => _baseClient.FailOnDeserializationError = value;
        }

        public bool ThrowOnAnyError
        {
            get => _baseClient.ThrowOnAnyError;
            set => _baseClient.ThrowOnAnyError = value;
        }

        public string ConnectionGroupName
        {
            get => _baseClient.ConnectionGroupName;
            set => _baseClient.ConnectionGroupName = value;
        }

        public bool PreAuthenticate
        {
            get => _baseClient.PreAuthenticate;
            set => _baseClient.PreAuthenticate = value;
        }

        public bool UnsafeAuthenticatedConnectionSharing
        {
            get => _baseClient.UnsafeAuthenticatedConnectionSharing;
            set => _baseClient.UnsafeAuthenticatedConnectionSharing = value;
        }

        /// <summary>
        /// Exposes whatever list the wrapped client returns; this wrapper keeps no parameter list
        /// of its own.
        /// </summary>
        public IList<Parameter> DefaultParameters => _baseClient.DefaultParameters;
        public string BaseHost
        {
            get => _baseClient.BaseHost;
            set => _baseClient.BaseHost = value;
        }

        public bool AllowMultipleDefaultParametersWithSameName
        {
            get => _baseClient.AllowMultipleDefaultParametersWithSameName;
            set => _baseClient.AllowMultipleDefaultParametersWithSameName = value;
        }

        public System.Security.Cryptography.X509Certificates.X509CertificateCollection ClientCertificates
        {
            get => _baseClient.ClientCertificates;
            set => _baseClient.ClientCertificates = value;
        }

        public IWebProxy Proxy
        {
            get => _baseClient.Proxy;
            set => _baseClient.Proxy = value;
        }

        public RequestCachePolicy CachePolicy
        {
            get => _baseClient.CachePolicy;
            set => _baseClient.CachePolicy = value;
        }

        public bool Pipelined
        {
            get => _baseClient.Pipelined;
            set => _baseClient.Pipelined = value;
        }

        public bool FollowRedirects
        {
            get => _baseClient.FollowRedirects;
            set => _baseClient.FollowRedirects = value;
        }

        public System.Net.Security.RemoteCertificateValidationCallback RemoteCertificateValidationCallback
        {
            get => _baseClient.RemoteCertificateValidationCallback;
            set => _baseClient.RemoteCertificateValidationCallback = value;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Deserializer handlers are registered on the wrapped client, so they affect every
        /// response it produces, monitored or not.
        /// </summary>
        public void AddHandler(string contentType, Func<RestSharp.Deserializers.IDeserializer> deserializerFactory)
        {
            _baseClient.AddHandler( contentType, deserializerFactory );
        }

        /// <summary>
        /// Marked obsolete, so callers get a compiler warning, but it still forwards to the wrapped
        /// client.
        /// </summary>
        [Obsolete]
        public void AddHandler(string contentType, RestSharp.Deserializers.IDeserializer deserializer)
        {
            _baseClient.AddHandler( contentType, deserializer );
        }

        public Uri BuildUri(IRestRequest request)
        {
            return _baseClient.BuildUri( request );
        }

        public string BuildUriWithoutQueryParameters(IRestRequest request)
        {
            return _baseClient.BuildUriWithoutQueryParameters( request );
        }

        public void ClearHandlers()
        {
            _baseClient.ClearHandlers();
        }

        public void ConfigureWebRequest(Action<HttpWebRequest> configurator)
        {
            _baseClient.ConfigureWebRequest( configurator );
        }

        public IRestResponse<T> Deserialize<T>(IRestResponse response)
        {
            return _baseClient.Deserialize<T>( response );
        }

        public byte[] DownloadData(IRestRequest request)
        {
            return _baseClient.DownloadData( request );
        }

        [Obsolete]
        public byte[] DownloadData(IRestRequest request, bool throwOnError)
        {
            return _baseClient.DownloadData( request, throwOnError );
        }

        /// <summary>
        /// Passing an explicit method goes straight to the wrapped client and raises no
        /// RequestFinished event; only the overloads in the IRestClient Members region report
        /// sizes.
        /// </summary>
        public IRestResponse Execute(IRestRequest request, Method httpMethod)
        {
            return _baseClient.Execute( request, httpMethod );
        }

        /// <summary>
        /// The generic synchronous Execute is not monitored either; only the non-generic
        /// Execute(request) raises the event.
        /// </summary>
        public IRestResponse<T> Execute<T>(IRestRequest request)
        {
            return _baseClient.Execute<T>( request );
        }

        public IRestResponse<T> Execute<T>(IRestRequest request, Method httpMethod)
        {
            return _baseClient.Execute<T>( request, httpMethod );
        }

        public IRestResponse ExecuteAsGet(IRestRequest request, string httpMethod)
        {
            return _baseClient.ExecuteAsGet( request, httpMethod );
        }

        public IRestResponse<T> ExecuteAsGet<T>(IRestRequest request, string httpMethod)
        {
            return _baseClient.ExecuteAsGet<T>( request, httpMethod );
        }

        public IRestResponse ExecuteAsPost(IRestRequest request, string httpMethod)
        {
            return _baseClient.ExecuteAsPost( request, httpMethod );
        }

        public IRestResponse<T> ExecuteAsPost<T>(IRestRequest request, string httpMethod)
        {
            return _baseClient.ExecuteAsPost<T>( request, httpMethod );
        }

        /// <summary>
        /// Overloads that take an httpMethod bypass monitoring, unlike ExecuteAsync(request,
        /// cancellationToken).
        /// </summary>
        public Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request, Method httpMethod, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecuteAsync<T>( request, httpMethod, cancellationToken );
        }

        public Task<IRestResponse> ExecuteAsync(IRestRequest request, Method httpMethod, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecuteAsync( request, httpMethod, cancellationToken );
        }

        /// <summary>
        /// Callback-based execution is forwarded unchanged, so requests sent this way are never
        /// counted.
        /// </summary>
        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback)
        {
            return _baseClient.ExecuteAsync( request, callback );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback)
        {
            return _baseClient.ExecuteAsync<T>( request, callback );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, Method httpMethod)
        {
            return _baseClient.ExecuteAsync( request, callback, httpMethod );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, Method httpMethod)
        {
            return _baseClient.ExecuteAsync<T>( request, callback, httpMethod );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsyncGet(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, string httpMethod)
        {
            return _baseClient.ExecuteAsyncGet( request, callback, httpMethod );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsyncGet<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, string httpMethod)
        {
            return _baseClient.ExecuteAsyncGet<T>( request, callback, httpMethod );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsyncPost(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, string httpMethod)
        {
            return _baseClient.ExecuteAsyncPost( request, callback, httpMethod );
        }

        [Obsolete]
        public RestRequestAsyncHandle ExecuteAsyncPost<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, string httpMethod)
        {
            return _baseClient.ExecuteAsyncPost<T>( request, callback, httpMethod );
        }

        /// <summary>
        /// The GET and POST convenience methods here and below forward directly and raise no event.
        /// </summary>
        [Obsolete]
        public Task<IRestResponse<T>> ExecuteGetAsync<T>(IRestRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecuteGetAsync<T>( request, cancellationToken );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteGetAsync(IRestRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecuteGetAsync( request, cancellationToken );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecuteGetTaskAsync<T>(IRestRequest request)
        {
            return _baseClient.ExecuteGetTaskAsync<T>( request );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecuteGetTaskAsync<T>(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecuteGetTaskAsync<T>( request, token );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteGetTaskAsync(IRestRequest request)
        {
            return _baseClient.ExecuteGetTaskAsync( request );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteGetTaskAsync(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecuteGetTaskAsync( request, token );
        }

        /// <summary>
        /// A POST sent through this method is not reported to RequestFinished subscribers.
        /// </summary>
        public Task<IRestResponse<T>> ExecutePostAsync<T>(IRestRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecutePostAsync<T>( request, cancellationToken );
        }

        public Task<IRestResponse> ExecutePostAsync(IRestRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return _baseClient.ExecutePostAsync( request, cancellationToken );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecutePostTaskAsync<T>(IRestRequest request)
        {
            return _baseClient.ExecutePostTaskAsync<T>( request );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecutePostTaskAsync<T>(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecutePostTaskAsync<T>( request, token );
        }

        [Obsolete]
        public Task<IRestResponse> ExecutePostTaskAsync(IRestRequest request)
        {
            return _baseClient.ExecutePostTaskAsync( request );
        }

        [Obsolete]
        public Task<IRestResponse> ExecutePostTaskAsync(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecutePostTaskAsync( request, token );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request)
        {
            return _baseClient.ExecuteTaskAsync<T>( request );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecuteTaskAsync<T>( request, token );
        }

        [Obsolete]
        public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request, Method httpMethod)
        {
            return _baseClient.ExecuteTaskAsync<T>( request, httpMethod );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request, CancellationToken token)
        {
            return _baseClient.ExecuteTaskAsync( request, token );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request, CancellationToken token, Method httpMethod)
        {
            return _baseClient.ExecuteTaskAsync( request, token, httpMethod );
        }

        [Obsolete]
        public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request)
        {
            return _baseClient.ExecuteTaskAsync( request );
        }

        public void RemoveHandler(string contentType)
        {
            _baseClient.RemoveHandler( contentType );
        }

        /// <summary>
        /// Returns the wrapped client, not this wrapper, so calls chained on the result go straight
        /// to it and raise no RequestFinished event.
        /// </summary>
        public IRestClient UseQueryEncoder(Func<string, Encoding, string> queryEncoder)
        {
            return _baseClient.UseQueryEncoder( queryEncoder );
        }

        /// <summary>
        /// Same as above: the returned client is the wrapped one.
        /// </summary>
        public IRestClient UseSerializer(Func<RestSharp.Serialization.IRestSerializer> serializerFactory)
        {
            return _baseClient.UseSerializer( serializerFactory );
        }

        public IRestClient UseSerializer<T>() where T : RestSharp.Serialization.IRestSerializer, new()
        {
            return _baseClient.UseSerializer<T>();
        }

        [Obsolete]
        public IRestClient UseSerializer(RestSharp.Serialization.IRestSerializer serializer)
        {
            return _baseClient.UseSerializer( serializer );
        }

        public IRestClient UseUrlEncoder(Func<string, string> encoder)
        {
            return _baseClient.UseUrlEncoder( encoder );
        }

        /// <summary>
        /// The null-conditional call skips the invoke, and the args allocation, when nobody has
        /// subscribed; the sizes passed in are computed by the callers regardless.
        /// </summary>
        private void OnRequestFinished(int bytesSent, int bytesReceived)
        {
            RequestFinished?.Invoke( this, new RequestFinishedEventArgs( bytesSent, bytesReceived ) );
        }

        /// <summary>
        /// Estimates request size by adding character counts of the resource, non-body parameters
        /// and body to fixed amounts; string lengths count characters, not encoded bytes, so
        /// non-ASCII text is underestimated.
        /// </summary>
        private int GetRequestSize(IRestRequest request)
        {
            try
            {
                // Worked example: resource "api/people" (10 chars) gives 4 + 10 + 10 = 24; a null
                // Resource throws here and the whole estimate becomes 0.
                int size = 4 + request.Resource.Length + 10;

                // Body-type parameters are skipped so that the body is counted once, through
                // request.Body below.
                foreach ( var param in request.Parameters )
                {
                    if ( param.Type != ParameterType.RequestBody )
                    {
                        // Each parameter adds its name length plus 1, and a null name counts as 0;
                        // a parameter "id" with value "5" adds 2 + 1 + 1 = 4.
                        size += ( param.Name?.Length ?? 0 ) + 1;
                        // Non-string values (numbers, objects) add nothing beyond their name.
                        if ( param.Value is string strValue )
                            size += strValue.Length;
                    }
                }

                // A string body adds its character count and a byte array its length; any other
                // body type adds nothing.
                if ( request.Body != null )
                {
                    if ( request.Body.Value is string bodyString )
                        size += bodyString.Length;
                    else if ( request.Body.Value is byte[] bodyBytes )
                        size += bodyBytes.Length;
                }

                // Continuing the example with a 50-char string body: 24 + 4 + 50 + 200 = 278.
                size += 200;
                return size;
            }
            catch
            {
                // Any exception makes the whole estimate 0 rather than a partial sum.
                return 0;
            }
        }

        /// <summary>
        /// Estimates response size from ContentLength, header text and status line; like the
        /// request estimate, it returns 0 if any step throws.
        /// </summary>
        private int GetResponseSize(IRestResponse response)
        {
            try
            {
                // ContentLength is a long; the cast keeps only the low 32 bits, so very large
                // values wrap instead of failing.
                int size = (int)response.ContentLength + 2;

                if ( response.Headers != null )
                {
                    // Each header adds name length + value text length + 4; a header with a null
                    // Value throws, which turns the whole result into 0.
                    size += response.Headers.Sum( a => a.Name.Length + a.Value.ToString().Length + 4 );
                }

                // When StatusDescription is null, 15 + null is null and ?? yields 0, so the 15 is
                // added only when there is a description: "OK" adds 17.
                size += ( 15 + response.StatusDescription?.Length ) ?? 0;
                return size;
            }
            catch
            {
                // Returning 0 keeps a sizing failure from reaching the caller of Execute.
                return 0;
            }
        }
        #endregion Methods

        #region IRestClient Members
        /// <summary>
        /// Monitored synchronous path: the event fires only after the wrapped client returns; an
        /// exception from the wrapped Execute propagates and no event is raised.
        /// </summary>
        public IRestResponse Execute( IRestRequest request )
        {
            var response = _baseClient.Execute( request );
            // The empty catch also swallows exceptions thrown by RequestFinished handlers, so a
            // faulty subscriber can't replace the response with an error.
            try
            {
                OnRequestFinished( GetRequestSize( request ), GetResponseSize( response ) );
            }
            catch
            {
            }
            return response;
        }

        /// <summary>
        /// The event runs after the await resumes, on whatever context the await continues on, and
        /// before the response reaches the caller.
        /// </summary>
        public async Task<IRestResponse<T>> ExecuteAsync<T>( IRestRequest request, CancellationToken cancellationToken = default(CancellationToken) )
        {
            var response = await _baseClient.ExecuteAsync<T>( request, cancellationToken );
            try
            {
                OnRequestFinished( GetRequestSize( request ), GetResponseSize( response ) );
            }
            catch
            {
            }
            return response;
        }

        /// <summary>
        /// Same flow as the generic overload: await the wrapped client, report sizes, ignore any
        /// reporting failure, return the response unchanged.
        /// </summary>
        public async Task<IRestResponse> ExecuteAsync( IRestRequest request, CancellationToken cancellationToken = default(CancellationToken) )
        {
            var response = await _baseClient.ExecuteAsync( request, cancellationToken );
            try
            {
                OnRequestFinished( GetRequestSize( request ), GetResponseSize( response ) );
            }
            catch
            {
            }
            return response;
        }
        #endregion IRestClient Members
    }

    /// <summary>
    /// Event args for RequestFinished event
    /// </summary>
    public class RequestFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Both counts are the estimates described above, with 0 meaning the estimate failed rather
        /// than that nothing was sent or received.
        /// </summary>
        public int BytesSent { get; }
        public int BytesReceived { get; }

        /// <summary>
        /// Values are set once here and exposed read-only, so handlers can't alter what other
        /// subscribers see.
        /// </summary>
        public RequestFinishedEventArgs(int bytesSent, int bytesReceived)
        {
            BytesSent = bytesSent;
            BytesReceived = bytesReceived;
        }
    }
}
