using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using SkiaSharp;
using SkiaSharp.Extended.Svg;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Cache;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Coordinates two worker threads, one that fetches source images and one that produces resized
    /// variants, sharing two caches and a watcher table under one lock. Creating an instance starts
    /// both threads, so Dispose must be called to stop them.
    /// </summary>
    public class ImageLoader : IDisposable
    {
        #region Subclasses

        public delegate void CompletionDelegate( SKImage image );

        public delegate void CompletionDataDelegate( byte[] imageData );

        /// <summary>
        /// One cache entry. An entry created with only a URL has no Data, so both Image and Bitmap
        /// stay null; that is how failed fetches, decodes and expired resizes are recorded.
        /// </summary>
        private class CachedImage
        {
            public string Url { get; set; }

            public bool IsBitmap { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }

            /// <summary>
            /// The decoded bitmap and image are excluded from JSON, so an entry read back from the
            /// persisted cache rebuilds them lazily from Data on first access.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public SKBitmap Bitmap
            {
                get
                {
                    // Decoding is attempted again on every access while the result is null, so a
                    // payload that cannot be decoded is re-decoded each time it is read.
                    if ( _bitmap == null && this.Data != null )
                    {
                        try
                        {
                            using ( var streamData = SKData.CreateCopy( this.Data ) )
                            using ( var codec = SKCodec.Create( streamData ) )
                            {
                                var bitmap = SKBitmap.Decode( codec );
                                // Applies the encoded orientation (such as EXIF rotation) so the
                                // pixels come out upright, the same way CompleteDownload does for
                                // fresh downloads.
                                bitmap = bitmap.BitmapWithEncodedOrientation( codec.EncodedOrigin ); // https://github.com/google/skia/blob/main/include/codec/SkCodec.h#L256
                                _bitmap = bitmap;
                            }
                        }
                        catch
                        {
                            _bitmap = null;
                        }                        
                    }
                    
                    return _bitmap;
                }
            }
            private SKBitmap _bitmap;

            [Newtonsoft.Json.JsonIgnore]
            public SKImage Image
            {
                get
                {
                    // For vector data, Width and Height must already hold the target size, because
                    // the picture is rasterized at exactly that size.
                    if ( _image == null && this.Data != null )
                    {
                        try
                        {
                            // A deserialized entry relies on the persisted IsBitmap flag to choose
                            // the bitmap or the SVG path.
                            if ( IsBitmap )
                            {
                                _image = SKImage.FromBitmap( Bitmap );
                            }
                            else
                            {
                                var svg = new SKSvg();
                                using ( var svgStream = new MemoryStream( this.Data ) )
                                {
                                    svg.Load( svgStream );
                                }

                                _image = SKImage.FromPicture( svg.Picture, new SKSizeI( Width, Height ) );
                            }
                        }
                        catch
                        {
                            _image = null;
                        }
                    }

                    return _image;
                }
            }
            private SKImage _image;
            
            public byte[] Data { get; set; }

            public CachedImage()
            {
            }

            /// <summary>
            /// Records a failure. IsBitmap is true but Data is null, so consumers see a null image
            /// rather than waiting forever.
            /// </summary>
            public CachedImage( string url )
            {
                this.Url = url;
                this.IsBitmap = true;
            }

            public CachedImage( string url, SKBitmap bitmap, byte[] bitmapData )
            {
                this.Url = url;
                this._bitmap = bitmap;
                this.Data = bitmapData;

                this.IsBitmap = true;
                this.Width = _bitmap.Width;
                this.Height = _bitmap.Height;
            }

            public CachedImage( string url, SKSvg svg, byte[] svgData )
                : this( url, svg, ( int ) Math.Ceiling( svg.CanvasSize.Width ), ( int ) Math.Ceiling(svg.CanvasSize.Height), svgData )
            {
            }

            public CachedImage( string url, SKSvg svg, int width, int height, byte[] svgData )
            {
                // Fit-inside scale factor. For example, a 200x100 canvas requested at 50x50 gives
                // min(0.25, 0.5) = 0.25, which yields a 50x25 image.
                var aspect = Math.Min( width / svg.CanvasSize.Width, height / svg.CanvasSize.Height );

                this.Url = url;
                this.Data = svgData;
                this.Width = ( int ) Math.Ceiling( svg.CanvasSize.Width * aspect );
                this.Height = ( int ) Math.Ceiling( svg.CanvasSize.Height * aspect );

                var scale = SKMatrix.CreateScale( aspect, aspect );

                _image = SKImage.FromPicture( svg.Picture, new SKSizeI( this.Width, this.Height ), scale );
            }

            public CachedImage( string url, bool isBitmap, byte[] data )
            {
                this.Url = url;
                this.IsBitmap = isBitmap;
                this.Data = data;
            }
        }

        /// <summary>
        /// A single fetch of a source URL. It is matched by URL in _downloadRequests, so concurrent
        /// callers share one download.
        /// </summary>
        private class DownloadRequest
        {
            public string Url { get; private set; }

            public DownloadRequest( string url )
            {
                this.Url = url;
            }
        }

        /// <summary>
        /// A pending resize. It expires 10 seconds after creation, and ResizeThread then stores a
        /// failure entry under its key.
        /// </summary>
        public class ResizeRequest
        {
            public string Url { get; private set; }

            public int Width { get; private set; }

            public int Height { get; private set; }

            public Aspect Aspect { get; private set; }

            public DateTime ExpireDateTime { get; private set; }

            public ResizeRequest( string url, int width, int height, Aspect aspect )
            {
                this.Url = url;
                this.Width = width;
                this.Height = height;
                this.Aspect = aspect;
                this.ExpireDateTime = DateTime.Now.AddSeconds( 10 );
            }
        }

        /// <summary>
        /// Collects every callback waiting on one cache key. Invoke is called after the watcher has
        /// been removed from the table, so each callback fires at most once.
        /// </summary>
        private class ImageWatcher
        {
            public void AddCallback( CompletionDelegate callback )
            {
                _callbacks.Add( callback );
            }

            public void AddDataCallback( CompletionDataDelegate dataCallback )
            {
                _dataCallbacks.Add( dataCallback );
            }

            public void Invoke( CachedImage cachedImage )
            {
                foreach ( var callback in _callbacks )
                {
                    // Runs on whichever worker thread completed the work, not on the UI thread.
                    callback.Invoke( cachedImage.Image );
                }

                foreach ( var dataCallback in _dataCallbacks )
                {
                    dataCallback.Invoke( cachedImage.Data );
                }
            }

            private readonly List<CompletionDelegate> _callbacks = new List<CompletionDelegate>();

            private readonly List<CompletionDataDelegate> _dataCallbacks = new List<CompletionDataDelegate>();
        }

        #endregion

        #region Properties

        private Thread _downloadThread = null;
        private Thread _resizeThread = null;

        /// <summary>
        /// Read on every pass of the download loop. A value of zero or less would make that loop
        /// spin forever without starting any task.
        /// </summary>
        public int ConcurrentDownloads { get; set; } = 3;

        private HttpClient _httpClient = new HttpClient();

        #endregion

        #region Fields

        private readonly object _lockObject = new object();

        /// <summary>
        /// The watchers that are waiting to be called, keyed by cache key.
        /// </summary>
        private readonly Dictionary<string, ImageWatcher> _imageWatchers = new Dictionary<string, ImageWatcher>();

        /// <summary>
        /// The memory cache of images.
        /// </summary>
        private ICache _memoryCache = new MemoryCache();

        /// <summary>
        /// The persisted cache of images.
        /// </summary>
        private ICache _persistedCache = new PersistedCache( "Images" );

        /// <summary>
        /// A list of all the requests that are active or pending.
        /// </summary>
        private readonly List<DownloadRequest> _downloadRequests = new List<DownloadRequest> ();

        /// <summary>
        /// A thread-safe queue of pending download requests.
        /// </summary>
        private readonly ConcurrentQueue<DownloadRequest> _downloadQueue = new ConcurrentQueue<DownloadRequest>();

        /// <summary>
        /// A list of pending resize requests from the client.
        /// </summary>
        private readonly List<ResizeRequest> _resizeRequests = new List<ResizeRequest>();

        /// <summary>
        /// The wait handle that is used to signal the worker threads to stop.
        /// </summary>
        private ManualResetEvent _eventStop = new ManualResetEvent( false );

        /// <summary>
        /// The wait handle that is used to signal the download thread to wake and check for work.
        /// </summary>
        private AutoResetEvent _eventDownloadQueue = new AutoResetEvent( false );

        /// <summary>
        /// The wait handle that is used to signal the resize thread to wake and check for work.
        /// </summary>
        private AutoResetEvent _eventResizeQueue = new AutoResetEvent( false );

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageLoader"/> class.
        /// </summary>
        public ImageLoader()
        {
            StartDownloadThread();
            StartResizeThread();
        }

        #endregion

        #region Download Methods

        /// <summary>
        /// Thread entry method for downloading images.
        /// </summary>
        private void DownloadThread()
        {
            // Stop is listed first, so if both events are signalled, WaitAny reports index 0 and
            // shutdown takes priority.
            var waitHandles = new WaitHandle[] { _eventStop, _eventDownloadQueue };

            var downloadTasks = new List<Task> ();

            while ( true )
            {
                try
                {
                    // Wait for something to happen.
                    var eventNumber = WaitHandle.WaitAny( waitHandles );

                    // Hitting slot 0 means a stop was requested, so shut down.
                    if ( eventNumber == 0 )
                    {
                        break;
                    }

                    // This must mean a thread queue event happened, so lets check it out.
                    while ( true )
                    {
                        // Drains the whole queue on each wake-up, because the auto-reset event may
                        // have been set several times while only one wake-up was observed.
                        if ( _downloadQueue.TryDequeue( out DownloadRequest downloadRequest ) == false )
                        {
                            break;
                        }

                        // Wait on our tasks until we have room to start more.
                        while ( downloadTasks.Count >= this.ConcurrentDownloads )
                        {
                            // Polls every 25 ms. Task.WaitAny returns -1 on timeout; otherwise it
                            // returns the index of a finished task, which is then removed to free
                            // a slot.
                            var finishingTask = Task.WaitAny( downloadTasks.ToArray(), 25 );

                            if ( finishingTask >= 0 )
                            {
                                downloadTasks.RemoveAt( finishingTask );
                            }
                        }

                        downloadTasks.Add( DownloadImage( downloadRequest ) );
                    }
                }
                catch ( Exception ex )
                {
                    LogError("DownloadThread", "Unexpected download thread error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Downloads the image.
        /// </summary>
        /// <param name="request">The request.</param>
        private async Task DownloadImage( DownloadRequest request )
        {
            try
            {
                var url = request.Url;

                // Determine if this item already exists in our cache. If so, we just end here.
                var cacheKey = GetCacheKey( url );
                var cachedImage = GetCachedImage( cacheKey );

                // An entry whose Image is null counts as a miss, so an earlier recorded failure is
                // fetched again.
                if ( cachedImage != null && cachedImage.Image != null )
                {
                    NotifyImageReady( cacheKey );
                    CompleteDownloadRequest( request );
                    return;
                }

                // Check for embedded resource URIs
                if ( request.Url.StartsWith( "resource://" ) )
                {
                    // The text after the scheme is used as a manifest resource name in this
                    // assembly. An unknown name gives a null stream, which is stored as a failure.
                    using ( var resourceStream = this.GetType().Assembly.GetManifestResourceStream( request.Url.Substring( "resource://".Length ) ) )
                    {
                        CompleteDownload( request, resourceStream );
                    }

                    return;
                }

                // Check for system artwork
                if ( request.Url.StartsWith( "artwork://" ) )
                {
                    if ( Uri.TryCreate( request.Url, UriKind.Absolute, out Uri result ) )
                    {
                        // The query must include src. position is a thumbnail offset in seconds
                        // and defaults to 2 when missing or not an integer.
                        var parms = result.Query.QuerystringToParms();

                        if ( parms.ContainsKey( "src" ) )
                        {
                            var src = parms["src"];
                            var position = 2;

                            if ( parms.ContainsKey( "position" ) )
                            {
                                position = parms["position"].AsIntegerOrNull() ?? 2;
                            }

                            var stream = await PlatformUtils.Current.GenerateThumbnailImageAsync( src, TimeSpan.FromSeconds( position ) );

                            CompleteDownload( request, stream );

                            return;
                        }
                    }

                    LogError( request.Url, "Invalid artwork URI." );
                    CompleteDownload( request, null );
                    return;
                }

                // Check for base64 encoded data
                if ( request.Url.StartsWith( "data:" ) )
                {
                    // Only the text after the single comma is decoded, and it is always treated as
                    // base64 regardless of the header. A payload containing a second comma is
                    // rejected.
                    var parts = request.Url.Split( ',' );

                    if ( parts.Length == 2 )
                    {
                        var data = Convert.FromBase64String( parts[1] );

                        CompleteDownload( request, new MemoryStream( data ) );
                    }
                    else
                    {
                        // Logs at most 100 characters because data URIs can be very long.
                        LogError( request.Url.Substring( 0, Math.Min( 100, request.Url.Length ) ), "Invalid data URI." );
                        CompleteDownload( request, null );
                    }

                    return;
                }

                var response = await _httpClient.GetAsync( request.Url );

                if ( response == null )
                {
                    LogError( request.Url, $"Response was null." );
                    CompleteDownload( request, null );
                    return;
                }

                if ( response.Content == null )
                {
                    LogError( request.Url, $"Response Content was null." );
                    CompleteDownload( request, null );
                    return;
                }

                if ( response.IsSuccessStatusCode )
                {
                    using ( var stream = await response.Content.ReadAsStreamAsync() )
                    {
                        CompleteDownload( request, stream );
                        return;
                    }
                }
                else
                {
                    LogError( request.Url, $"Failed to download image, status code: {response.StatusCode}" );
                }

                CompleteDownload( request, null );
            }
            catch ( TaskCanceledException ex )
            {
                LogError( request.Url, "Download timed out. Inner: " + (ex.InnerException?.Message ?? "none" ) );
                CompleteDownload( request, null );
            }
            catch ( Exception ex )
            {
                LogError( request.Url, "Unexpected error downloading image [" + ex.GetType().Name + "]: " + ex.Message );
                CompleteDownload( request, null );
            }
        }

        /// <summary>
        /// Always records an entry, successful or failed, then notifies watchers and releases the
        /// request. This guarantees every watcher on the key is called back.
        /// </summary>
        private void CompleteDownload( DownloadRequest request, Stream stream )
        {
            var cacheKey = GetCacheKey( request.Url );
            CachedImage decoded;

            if ( stream != null )
            {
                try
                {
                    // Detect if it is an SVG or bitmap image.
                    using ( var streamData = SKData.Create( stream ) )
                    {
                        try
                        {
                            if ( IsSvg( streamData ) )
                            {
                                var svg = new SKSvg();
                                stream.Seek( 0, SeekOrigin.Begin );
                                svg.Load( stream );

                                decoded = new CachedImage( request.Url, svg, streamData.ToArray() );
                            }
                            else
                            {
                                using ( var codec = SKCodec.Create( streamData ) )
                                {
                                    var bitmap = SKBitmap.Decode( codec );

                                    bitmap = bitmap.BitmapWithEncodedOrientation( codec.EncodedOrigin ); // https://github.com/google/skia/blob/main/include/codec/SkCodec.h#L256

                                    decoded = new CachedImage( request.Url, bitmap, streamData.ToArray() );
                                }
                            }
                        }
                        catch ( Exception ex )
                        {
                            LogError( request.Url, $"Failed to decode image of {streamData.Size} bytes: {ex.Message}" );
                            decoded = new CachedImage( request.Url );
                        }
                    }
                }
                catch ( Exception ex )
                {
                    LogError( request.Url, "Failed to decode image: " + ex.Message );
                    decoded = new CachedImage( request.Url );
                }
            }
            else
            {
                decoded = new CachedImage( request.Url );
            }

            lock ( _lockObject )
            {
                AddOrUpdateCachedImage( cacheKey, decoded );
            }

            // Notify those watching
            NotifyImageReady( cacheKey );
            CompleteDownloadRequest( request );
        }

        /// <summary>
        /// Marks the image download request as complete
        /// </summary>
        /// <param name="request">The request that was completed.</param>
        private void CompleteDownloadRequest( DownloadRequest request )
        {
            lock ( _lockObject )
            {
                _downloadRequests.Remove( request );
            }

            // Kick off anything waiting on a resize.
            _eventResizeQueue.Set();
        }

        #endregion

        #region Resize Methods

        /// <summary>
        /// Thread entry method for resizing images.
        /// </summary>
        private void ResizeThread()
        {
            var waitHandles = new WaitHandle[] { _eventStop, _eventResizeQueue };

            while ( true )
            {
                try
                {
                    // Wait for something to happen.
                    var eventNumber = WaitHandle.WaitAny( waitHandles );

                    // Hitting slot 0 means a stop was requested, so shut down.
                    if ( eventNumber == 0 )
                    {
                        break;
                    }

                    // A single timestamp is used for the whole pass, so expiry is judged
                    // consistently across all requests.
                    var now = DateTime.Now;
                    var completedRequests = new List<Tuple<ResizeRequest, CachedImage>>();
                    var expiredRequests = new List<ResizeRequest>();

                    // Building a list of requests to action
                    lock ( _lockObject )
                    {
                        foreach ( var request in _resizeRequests )
                        {
                            // If the request has expired (probably because it was cancelled), remove it now.
                            if ( now > request.ExpireDateTime )
                            {
                                expiredRequests.Add( request );
                                continue;
                            }

                            var cacheKey = GetCacheKey( request.Url );
                            var cachedImage = GetCachedImage( cacheKey );

                            // Any cached entry counts as ready, including a failure entry;
                            // ResizeImage then records a failed resize for it.
                            if ( cachedImage != null )
                            {
                                completedRequests.Add( new Tuple<ResizeRequest, CachedImage>( request, cachedImage ) );
                            }
                        }

                        // Cleanup the expired requests
                        foreach ( var request in expiredRequests )
                        {
                            var cacheKey = GetCacheKey( request.Url, request.Width, request.Height, request.Aspect );

                            _resizeRequests.Remove( request );

                            // Stores a failure under the resized key so the notify below delivers
                            // a null image instead of leaving the watcher waiting.
                            AddOrUpdateCachedImage( cacheKey, new CachedImage( request.Url ) );
                        }
                    }

                    // Notify folks their dead requests have ... well ... died.
                    foreach ( var request in expiredRequests )
                    {
                        var cacheKey = GetCacheKey( request.Url, request.Width, request.Height, request.Aspect );

                        NotifyImageReady( cacheKey );
                    }

                    // Resize the requests outside the lock so we don't block.
                    foreach ( var requestPair in completedRequests )
                    {
                        // The resize runs outside the lock, so new requests can still be added
                        // while it executes. The request is removed only when it finishes.
                        ResizeImage( requestPair.Item1, requestPair.Item2 );
                    }
                }
                catch ( Exception ex )
                {
                    LogError( "ResizeThread", "Unexpected error in resize thread: " + ex.Message );
                }
            }
        }

        /// <summary>
        /// Resizes the image.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="fullSizeCachedImage">The full size cached image.</param>
        private void ResizeImage( ResizeRequest request, CachedImage fullSizeCachedImage )
        {
            var cacheKey = GetCacheKey( request.Url, request.Width, request.Height, request.Aspect );

            CachedImage decoded;

            if ( fullSizeCachedImage.IsBitmap && fullSizeCachedImage.Bitmap != null )
            {
                try
                {
                    var bitmap = fullSizeCachedImage.Bitmap;

                    // Scale the aspect ratio based on the requested aspect.
                    SKImageInfo resizeInfo;
                    // Fill stretches the image to exactly the requested size. AspectFill scales it
                    // to cover the requested box, so one side may be larger. Any other aspect
                    // scales it to fit inside the box.
                    if ( request.Aspect == Aspect.Fill )
                    {
                        resizeInfo = bitmap.Info.WithSize( request.Width, request.Height );
                    }
                    else if ( request.Aspect == Aspect.AspectFill )
                    {
                        // Example: an 800x400 image requested at 100x100 gives max(0.125, 0.25) =
                        // 0.25, which yields 200x100.
                        var aspect = Math.Max( request.Width / ( float ) bitmap.Width, request.Height / ( float ) bitmap.Height );

                        resizeInfo = bitmap.Info.WithSize( ( int ) Math.Round( bitmap.Width * aspect ), ( int ) Math.Round( bitmap.Height * aspect ) );
                    }
                    else
                    {
                        var aspect = Math.Min( request.Width / ( float ) bitmap.Width, request.Height / ( float ) bitmap.Height );

                        resizeInfo = bitmap.Info.WithSize( ( int ) Math.Round( bitmap.Width * aspect ), ( int ) Math.Round( bitmap.Height * aspect ) );
                    }

                    var resizedBitmap = bitmap.Resize( resizeInfo, SKFilterQuality.High );

                    using ( var ms = new MemoryStream() )
                    using ( var wstream = new SKManagedWStream( ms ) )
                    {
                        // Opaque images are stored as JPEG at quality 80; images with alpha are
                        // stored as lossless PNG so transparency is kept.
                        if ( resizedBitmap.AlphaType == SKAlphaType.Opaque )
                        {
                            resizedBitmap.Encode( wstream, SKEncodedImageFormat.Jpeg, 80 );
                        }
                        else
                        {
                            resizedBitmap.Encode( wstream, SKEncodedImageFormat.Png, 100 );
                        }

                        var resizedBitmapData = ms.ToArray();

                        decoded = new CachedImage( request.Url, resizedBitmap, resizedBitmapData );
                    }
                }
                catch ( Exception ex )
                {
                    LogError( request.Url, "Failed to resize image: " + ex.Message );
                    decoded = new CachedImage( request.Url );
                }
            }
            else if ( fullSizeCachedImage.Data != null )
            {
                var resizedSvg = new SKSvg();
                using ( var ms = new MemoryStream( fullSizeCachedImage.Data ) )
                {
                    resizedSvg.Load( ms );

                    // The original SVG bytes are kept, and only the rasterized size changes.
                    decoded = new CachedImage( request.Url, resizedSvg, request.Width, request.Height, fullSizeCachedImage.Data );
                }
            }
            else
            {
                LogError( request.Url, "Cannot to resize null image." );
                decoded = new CachedImage( request.Url );
            }

            lock ( _lockObject )
            {
                AddOrUpdateCachedImage( cacheKey, decoded );
            }

            NotifyImageReady( cacheKey );

            // Mark request as complete
            CompleteResizeRequest( request );
        }

        /// <summary>
        /// Removes the resize request from the list of active requests
        /// </summary>
        /// <param name="request">The request.</param>
        private void CompleteResizeRequest( ResizeRequest request )
        {
            lock ( _lockObject )
            {
                _resizeRequests.Remove( request );
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Starts the download thread.
        /// </summary>
        private void StartDownloadThread()
        {
            _downloadThread = new Thread( DownloadThread );
            _downloadThread.Start();
        }

        /// <summary>
        /// Starts the resize thread.
        /// </summary>
        private void StartResizeThread()
        {
            _resizeThread = new Thread( ResizeThread );
            _resizeThread.Start();
        }

        /// <summary>
        /// Get the image cache key for the requested image.
        /// </summary>
        /// <param name="url">The URL the image was requested from.</param>
        /// <param name="width">The width of the resized image or <c>null</c> if not resized.</param>
        /// <param name="height">The height of the resized image or <c>null</c> if not resized.</param>
        /// <param name="aspect">The <see cref="Aspect"/> the image was resized to or <c>null</c> if not resized.</param>
        /// <returns>A unique cache key.</returns>
        private string GetCacheKey( string url, int? width = null, int? height = null, Aspect? aspect = null )
        {
            // Both dimensions are needed to form a resized key. Otherwise the bare URL is the key,
            // shared with the full-size entry.
            if ( width != null && height != null)
            {
                return $"{url}|{width}|{height}|{aspect}";
            }

            return url;
        }

        /// <summary>
        /// Gets the cached image for the specified cache key.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="fastCacheOnly">if set to <c>true</c> [fast cache only].</param>
        /// <returns></returns>
        private CachedImage GetCachedImage( string cacheKey, bool fastCacheOnly = false )
        {
            lock ( _lockObject )
            {
                // Check memory cache first.
                if ( _memoryCache.TryGet<CachedImage>( cacheKey, null, out var cachedImage ) )
                {
                    return cachedImage;
                }

                if ( !fastCacheOnly )
                {
                    // Now check the persisted cache.
                    if ( _persistedCache.TryGet<CachedImage>( cacheKey, null, out cachedImage ) )
                    {
                        // Add it to the memory cache for next time.
                        _memoryCache.AddOrUpdate( cacheKey, null, cachedImage );

                        return cachedImage;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the or update cached image.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="cachedImage">The cached image.</param>
        private void AddOrUpdateCachedImage( string cacheKey, CachedImage cachedImage )
        {
            lock ( _lockObject )
            {
                _memoryCache.AddOrUpdate( cacheKey, null, cachedImage );
                _persistedCache.AddOrUpdate( cacheKey, null, cachedImage );
            }
        }

        /// <summary>
        /// Determines whether the data holds an SVG image.
        /// </summary>
        /// <param name="data">The Skia-based image data.</param>
        /// <returns>
        ///   <c>true</c> if the data is an SVG file; <c>false</c> for all other cases.
        /// </returns>
        private static bool IsSvg( SKData data )
        {
            if ( data.Size < 16 )
            {
                return false;
            }

            // Only the first 16 bytes are checked. SVG data that starts with a byte order mark,
            // whitespace or a comment is treated as a bitmap.
            var headerBytes = data.Subset( 0, 16 ).ToArray();
            var headerText = Encoding.UTF8.GetString( headerBytes );

            return headerText.StartsWith( "<?xml" ) || headerText.StartsWith( "<svg" );
        }

        /// <summary>
        /// Notifies the image is ready.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        private void NotifyImageReady( string cacheKey )
        {
            ImageWatcher watcher = null;
            CachedImage cachedImage = null;
            
            lock ( _lockObject )
            {
                // The watcher is removed under the lock but invoked outside it, so callbacks can
                // issue new requests without deadlocking.
                if ( _imageWatchers.ContainsKey( cacheKey ) )
                {
                    watcher = _imageWatchers[cacheKey];
                    _imageWatchers.Remove( cacheKey );
                }

                cachedImage = GetCachedImage( cacheKey );
            }

            watcher?.Invoke( cachedImage );
        }

        /// <summary>
        /// Adds the watcher to the correct list of the specified callback type.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="dataCallback">The data callback.</param>
        private void AddWatcher( string cacheKey, CompletionDelegate callback, CompletionDataDelegate dataCallback )
        {
            lock ( _lockObject )
            {
                ImageWatcher watcher = null;

                if ( _imageWatchers.ContainsKey( cacheKey ) )
                {
                    watcher = _imageWatchers[cacheKey];
                }
                else
                {
                    watcher = new ImageWatcher();
                    _imageWatchers.Add( cacheKey, watcher );
                }

                if ( callback != null )
                {
                    watcher.AddCallback( callback );
                }

                if ( dataCallback != null )
                {
                    watcher.AddDataCallback( dataCallback );
                }
            }
        }

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="url">The URL of the request that caused the error.</param>
        /// <param name="message">The message.</param>
        private void LogError( string url, string message )
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Requests the specific image.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="maxWidth">The maximum width.</param>
        /// <param name="maxHeight">The maximum height.</param>
        /// <param name="aspect">The aspect resizing type to use.</param>
        /// <param name="callback">The callback.</param>
        private void RequestImageInternal( string url, int maxWidth, int maxHeight, Aspect aspect, CompletionDelegate callback, CompletionDataDelegate dataCallback )
        {
            // Check if the image is available in the cache. If so, just let the caller know and be done.
            var fullSizedCacheKey = GetCacheKey( url );
            string resizedCacheKey = null;
            CachedImage fullSizedCachedImage = null;
            CachedImage resizedCachedImage = null;
            CachedImage cachedImage = null;

            // A resize is used only when both bounds are positive; otherwise the full-size image
            // is returned.
            if ( maxWidth > 0 && maxHeight > 0 )
            {
                resizedCacheKey = GetCacheKey( url, maxWidth, maxHeight, aspect );
            }

            lock ( _lockObject )
            {
                // Only the memory cache is consulted here, so this lookup stays fast on the
                // calling thread. Persisted entries are found later by the download thread.
                if ( resizedCacheKey != null )
                {
                    resizedCachedImage = GetCachedImage( resizedCacheKey, true );
                }

                if ( resizedCachedImage == null )
                {
                    fullSizedCachedImage = GetCachedImage( fullSizedCacheKey, true );
                }

                // When a resize is requested, only the resized entry counts as a hit here; a
                // cached full-size image instead triggers a resize.
                cachedImage = resizedCacheKey != null ? resizedCachedImage : fullSizedCachedImage;
            }

            // If the image was found in the cache, return it now
            if ( cachedImage != null && cachedImage.Image != null )
            {
                callback?.Invoke(cachedImage.Image);
                dataCallback?.Invoke(cachedImage.Data);
                return;
            }

            // Need to retrieve the image, so let start by getting our watchers setup now.
            lock ( _lockObject )
            {
                // Check if we have a resize already happening.
                if ( resizedCacheKey == null )
                {
                    AddWatcher( fullSizedCacheKey, callback, dataCallback );
                }
                else
                {
                    AddWatcher( resizedCacheKey, callback, dataCallback );

                    // Check if we have a resize request pending
                    var resizeRequest = _resizeRequests.FirstOrDefault( a => a.Url == url && a.Width == maxWidth && a.Height == maxHeight && a.Aspect == aspect );

                    if ( resizeRequest == null )
                    {
                        resizeRequest = new ResizeRequest( url, maxWidth, maxHeight, aspect );

                        _resizeRequests.Add( resizeRequest );

                        // If the full size is cached, queue it up right now.
                        if ( fullSizedCachedImage != null )
                        {
                            // With no cached full-size image, the resize waits for the wake-up
                            // that CompleteDownloadRequest sends after the download.
                            _eventResizeQueue.Set();
                        }
                    }
                }

                // No need to download again, we have it cached.
                if ( fullSizedCachedImage == null || fullSizedCachedImage.Image == null )
                {
                    // Check if we have a download already started/queued.
                    var downloadRequest = _downloadRequests.FirstOrDefault( a => a.Url == url );

                    // If we don't see one pending, request it now.
                    if ( downloadRequest == null )
                    {
                        downloadRequest = new DownloadRequest( url );

                        _downloadRequests.Add( downloadRequest );
                        _downloadQueue.Enqueue( downloadRequest );

                        _eventDownloadQueue.Set();
                    }
                }

            }

        }

        public void RequestImage( string url, CompletionDelegate callback, CompletionDataDelegate dataCallback = null )
        {
            RequestImageInternal( url, 0, 0, Aspect.Fill, callback, dataCallback );
        }

        /// <summary>
        /// Requests the image data for the requested URL. This is useful for vector images that may not
        /// have a single image representation.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="dataCallback">The data callback.</param>
        public void RequestImageData( string url, CompletionDataDelegate dataCallback = null )
        {
            RequestImageInternal( url, 0, 0, Aspect.Fill, null, dataCallback );
        }

        /// <summary>
        /// Requests the specific image.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="maxWidth">The maximum width.</param>
        /// <param name="maxHeight">The maximum height.</param>
        /// <param name="aspect">The aspect.</param>
        /// <param name="callback">The callback.</param>
        public void RequestImage( string url, int maxWidth, int maxHeight, Aspect aspect, CompletionDelegate callback )
        {
            RequestImageInternal( url, maxWidth, maxHeight, aspect, callback, null );
        }

        /// <summary>
        /// Empty out both the memory and the persisted cache.
        /// </summary>
        public void EmptyCache()
        {
            _memoryCache.Empty();
            _persistedCache.Empty();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // Stop must be signalled before the joins; otherwise both threads keep waiting and
            // Join never returns.
            _eventStop?.Set();

            _downloadThread.Join();
            _resizeThread.Join();

            if ( _eventStop != null )
            {
                _eventStop.Dispose();
                _eventStop = null;
            }

            if ( _eventDownloadQueue != null )
            {
                _eventDownloadQueue.Dispose();
                _eventDownloadQueue = null;
            }

            if ( _eventResizeQueue != null )
            {
                _eventResizeQueue.Dispose();
                _eventResizeQueue = null;
            }

            if ( _httpClient != null )
            {
                _httpClient.Dispose();
                _httpClient = null;
            }

            if ( _persistedCache != null )
            {
                _persistedCache.Dispose();
                _persistedCache = null;
            }

            if ( _memoryCache != null )
            {
                _memoryCache.Dispose();
                _memoryCache = null;
            }
        }

        #endregion

    }
}
