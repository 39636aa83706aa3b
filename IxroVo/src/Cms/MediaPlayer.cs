using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using RestSharp;

using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.Commands;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using IxroVo.ViewModels;

// Disable warning that our MediaPlayerViewModel properties shadow non-virtual
// properties in MediaPlayer itself. Which is kind of the point.
#pragma warning disable CS0108

namespace IxroVo.Cms
{
    public class MediaPlayer : MediaElement, IAttachedListener
    {
        PeriodCounter _viewedCounter;

        System.Threading.Timer _viewedTimer;

        Guid? _watchInteractionGuid;

        int _lastViewedPosition = -1;

        bool _viewedCounterIsDirty;

        string _pageUrl;

        Guid? _pageGuid;

        bool positionResumed = false;

        bool _thumbnailTapped = false;

        IView _thumbnailView;

        #region Bindable Properties

        public static BindableProperty IsFullScreenProperty = BindableProperty.Create( nameof( IsFullScreen ), typeof( bool ), typeof( MediaPlayer ), false, BindingMode.TwoWay );
        public static BindableProperty AutoPlayProperty = BindableProperty.Create( nameof( AutoPlay ), typeof( bool ), typeof( MediaPlayer ), false, propertyChanged: ( bindable, oldValue, newValue ) =>
        {
            if ( bindable is MediaPlayer player )
            {
                // AutoPlay is forwarded to the MediaElement's ShouldAutoPlay.
                player.ShouldAutoPlay = ( bool ) newValue;
            }
        } );
        public static BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ), typeof( string ), typeof( MediaPlayer ), string.Empty );
        public static BindableProperty SubtitleProperty = BindableProperty.Create( nameof( Subtitle ), typeof( string ), typeof( MediaPlayer ), string.Empty );
        public static BindableProperty IsCastEnabledProperty = BindableProperty.Create( nameof( IsCastEnabled ), typeof( bool ), typeof( MediaPlayer ), true );
        public static BindableProperty ThumbnailSourceProperty = BindableProperty.Create( nameof( ThumbnailSource ), typeof( string ), typeof( MediaPlayer ), string.Empty );
        public static BindableProperty MetadataProperty = BindableProperty.Create( nameof( Metadata ), typeof( SourceMetadata ), typeof( MediaPlayer ) );
        public static readonly BindableProperty WatchMapProperty = BindableProperty.Create( nameof( WatchMap ), typeof( WatchMapParameters ), typeof( MediaPlayer ) );
        static readonly BindableProperty OverlayContentTemplateProperty = BindableProperty.Create( nameof( OverlayContentTemplate ), typeof( DataTemplate ), typeof( MediaPlayer ), propertyChanged: SetMediaPlayerViewModel );
        public static readonly BindableProperty OverlayContentProperty = BindableProperty.Create( nameof( OverlayContent ), typeof( View ), typeof( MediaPlayer ), propertyChanged: SetMediaPlayerViewModel );
        static readonly BindableProperty ControlsContentTemplateProperty = BindableProperty.Create( nameof( ControlsContentTemplate ), typeof( DataTemplate ), typeof( MediaPlayer ), propertyChanged: SetMediaPlayerViewModel );
        public static readonly BindableProperty ControlsContentProperty = BindableProperty.Create( nameof( ControlsContent ), typeof( View ), typeof( MediaPlayer ), propertyChanged: SetMediaPlayerViewModel );
        public static readonly BindableProperty PlaybackCompletedCommandProperty = BindableProperty.Create( nameof( PlaybackCompletedCommand ), typeof( ICommand ), typeof( MediaPlayer ) );
        public static readonly BindableProperty PlaybackCompletedCommandParameterProperty = BindableProperty.Create( nameof( PlaybackCompletedCommandParameter ), typeof( object ), typeof( MediaPlayer ) );
        public static readonly BindableProperty ThumbnailPositionProperty = BindableProperty.Create( nameof( ThumbnailPosition ), typeof( double? ), typeof( MediaPlayer ), 2d );
        public static readonly BindableProperty PlayButtonSourceProperty = BindableProperty.Create( nameof( PlayButtonSource ), typeof( string ), typeof( MediaPlayer ), "resource://IxroVo.Resources.PlayButton.png" );
        public static readonly BindableProperty InitialAspectRatioProperty = BindableProperty.Create( nameof( InitialAspectRatio ), typeof( string ), typeof( MediaPlayer ), "16:9" );
        /// <summary>
        /// Toggling this forces a new measure pass so the aspect-ratio height applies or is
        /// dropped.
        /// </summary>
        public static readonly BindableProperty MeasureWithAspectRatioProperty = BindableProperty.Create( nameof( MeasureWithAspectRatio ), typeof( bool ), typeof( MediaPlayer ), true, propertyChanged: ( b, ov, nv ) => ( b as MediaPlayer ).InvalidateMeasure() );

        public static readonly BindableProperty ShowThumbnailProperty = BindableProperty.Create( nameof( ShowThumbnail ), typeof( bool ), typeof( MediaPlayer ), true );

        #endregion

        #region Bindable Property Accessors

        public double? ThumbnailPosition
        {
            get { return ( double? ) GetValue( ThumbnailPositionProperty ); }
            set { SetValue( ThumbnailPositionProperty, value ); }
        }

        public string ThumbnailSource
        {
            get { return ( string ) GetValue( ThumbnailSourceProperty ); }
            set { SetValue( ThumbnailSourceProperty, value ); }
        }

        public bool IsCastEnabled
        {
            get { return ( bool ) GetValue( IsCastEnabledProperty ); }
            set { SetValue( IsCastEnabledProperty, value ); }
        }

        public string Title
        {
            get { return ( string ) GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        public string Subtitle
        {
            get { return ( string ) GetValue( SubtitleProperty ); }
            set { SetValue( SubtitleProperty, value ); }
        }

        public bool AutoPlay
        {
            get { return ( bool ) GetValue( AutoPlayProperty ); }
            set { SetValue( AutoPlayProperty, value ); }
        }

        public bool IsFullScreen
        {
            get { return ( bool ) GetValue( IsFullScreenProperty ); }
            set { SetValue( IsFullScreenProperty, value ); }
        }

        public SourceMetadata Metadata
        {
            get { return ( SourceMetadata ) GetValue( MetadataProperty ); }
            set { SetValue( MetadataProperty, value ); }
        }

        public WatchMapParameters WatchMap
        {
            get { return ( WatchMapParameters ) GetValue( WatchMapProperty ); }
            set { SetValue( WatchMapProperty, value ); }
        }

        public DataTemplate OverlayContentTemplate
        {
            get { return ( DataTemplate ) GetValue( OverlayContentTemplateProperty ); }
            set { SetValue( OverlayContentTemplateProperty, value ); }
        }

        public View OverlayContent
        {
            get { return ( View ) GetValue( OverlayContentProperty ); }
            set { SetValue( OverlayContentProperty, value ); }
        }

        public DataTemplate ControlsContentTemplate
        {
            get { return ( DataTemplate ) GetValue( ControlsContentTemplateProperty ); }
            set { SetValue( ControlsContentTemplateProperty, value ); }
        }

        public View ControlsContent
        {
            get { return ( View ) GetValue( ControlsContentProperty ); }
            set { SetValue( ControlsContentProperty, value ); }
        }

        public ICommand PlaybackCompletedCommand
        {
            get { return ( ICommand ) GetValue( PlaybackCompletedCommandProperty ); }
            set { SetValue( PlaybackCompletedCommandProperty, value ); }
        }

        public object PlaybackCompletedCommandParameter
        {
            get => GetValue( PlaybackCompletedCommandParameterProperty );
            set => SetValue( PlaybackCompletedCommandParameterProperty, value );
        }

        public string PlayButtonSource
        {
            get { return ( string ) GetValue( PlayButtonSourceProperty ); }
            set { SetValue( PlayButtonSourceProperty, value ); }
        }

        public string InitialAspectRatio
        {
            get { return ( string ) GetValue( InitialAspectRatioProperty ); }
            set { SetValue( InitialAspectRatioProperty, value ); }
        }

        public bool MeasureWithAspectRatio
        {
            get { return ( bool ) GetValue( MeasureWithAspectRatioProperty ); }
            set { SetValue( MeasureWithAspectRatioProperty, value ); }
        }

        public bool ShowThumbnail
        {
            get { return ( bool ) GetValue( ShowThumbnailProperty ); }
            set { SetValue( ShowThumbnailProperty, value ); }
        }

        #endregion

        /// <summary>
        /// The view model that supports our OverlayContent and ControlsContent views.
        /// </summary>
        public MediaPlayerViewModel ViewModel { get; private set; }

        public MediaPlayer()
        {
            Effects.Add( new OnAttachedListenerEffect() );
            InitializeViewModel();
        }

        private static void SetMediaPlayerViewModel( BindableObject bindable, object oldValue, object newValue )
        {
            // Overlay and control views bind to the player's view model so their commands reach
            // this player.
            if ( newValue is View view && bindable is MediaPlayer player )
            {
                view.BindingContext = player.ViewModel;
            }
        }

        protected override void OnHandlerChanged()
        {
            if ( Handler == null )
            {
                // The handler is removed when the platform handler goes away, so no state events
                // reach a torn-down player.
                StateChanged -= MediaPlayer_StateChanged;
            }
            else
            {
                // Recording is set up before the state handler is attached, so the first event
                // already finds a counter.
                SetupInteractionRecording();

                StateChanged += MediaPlayer_StateChanged;
            }

            base.OnHandlerChanged();
        }

        protected override void OnParentChanged()
        {
            base.OnParentChanged();

            var page = this.GetRockPageView();
            if ( Parent != null )
            {
                // Both the player's and the page's Unloaded send the watch map, so leaving the
                // page also posts.
                Unloaded += MediaPlayer_Unloaded;
                if ( page != null )
                {
                    page.Unloaded += MediaPlayer_Unloaded;
                }
            }
            else if ( page != null )
            {
                // On removal only the page subscription is undone.
                page.Unloaded -= MediaPlayer_Unloaded;
            }
        }

        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            var desiredSize = this.ComputeDesiredSize( widthConstraint, heightConstraint );

            // Can't determine if player is initialized yet if using the AttachedPropertyChanged event effect,
            // so let's just consider it initialized if it's in a this phase.
            var isInitialized = CurrentState == MediaElementState.Stopped || CurrentState == MediaElementState.Playing;
            if ( MeasureWithAspectRatio )
            {
                // The height is pinned to the aspect ratio while the thumbnail is shown, or once
                // the player is stopped or playing. Between a tap and readiness, the measured size
                // is left as computed.
                if ( isInitialized || !_thumbnailTapped )
                {
                    var aspectRatio = GetInitialAspectRatioValue();

                    // A zero desired width falls back to the full width constraint, so the height
                    // is not computed as zero.
                    if ( desiredSize.Width == 0.00 )
                    {
                        desiredSize.Width = widthConstraint;
                    }

                    // Make sure in portrait mode because desired size and height request can change dependent upon them.
                    desiredSize = new Size( desiredSize.Width, desiredSize.Width / aspectRatio );

                    // Setting HeightRequest keeps later layout passes at the same aspect-derived
                    // height.
                    HeightRequest = desiredSize.Height;
                }
            }

            // This seems to make things work right. What ensures Maui will honor requested size?
            DesiredSize = desiredSize;

            return DesiredSize;
        }

        private void InitializeViewModel()
        {
            ViewModel = new MediaPlayerViewModel
            {
                PlayCommand = new Command( Play ),
                PauseCommand = new Command( Pause ),
                StopCommand = new Command( Stop ),
                ToggleFullScreenCommand = new Command( () =>
                {
                    IsFullScreen = !IsFullScreen;
                } )
            };
        }

        public void OnPlaybackCompleted()
        {
            // Call OnViewedTimer once more to make sure the last few moments of the video is recorded.
            OnViewedTimer( null );

            // The post runs in the background and is not awaited, so the completion command below
            // does not wait on the network.
            Task.Run( () => WriteWatchedInteraction( WatchMap ) );

            ExecutePlaybackCompletedCommand();
        }

        private void ExecutePlaybackCompletedCommand()
        {
            // The command runs on the main thread, since it is raised from playback callbacks.
            this.Dispatcher.DispatchAsync( async () =>
            {
                if ( PlaybackCompletedCommand != null )
                {
                    // Originally we only executed the command if it's an AsyncCommand,
                    // so we need to check the Command type and do it the old way.
                    if ( PlaybackCompletedCommand is AsyncCommand asyncCommand )
                    {
                        await asyncCommand.ExecuteAsync( PlaybackCompletedCommandParameter );
                    }
                    else
                    {
                        PlaybackCompletedCommand.Execute( PlaybackCompletedCommandParameter );
                    }
                }
            } );
        }

        private async Task WriteWatchedInteraction( WatchMapParameters parameters )
        {
            var mediaElementGuid = parameters?.MediaElementGuid;
            var personGuid = AppState.Current.CurrentPerson?.Guid;

            // Nothing is sent without a media element guid, a signed-in person, and at least one
            // counter slot.
            if ( _viewedCounterIsDirty && ( _viewedCounter?.Length ?? 0 ) > 0 && mediaElementGuid.HasValue && personGuid.HasValue )
            {
                // The flag is cleared before the await, so a second concurrent call, e.g. unload
                // and playback completion together, posts nothing unless new seconds were counted
                // in between.
                _viewedCounterIsDirty = false;

                var viewModel = BindingContext as BaseViewModel;
                // The page's view model supplies the client when the binding context is a
                // BaseViewModel; otherwise the application API client is used.
                var client = viewModel != null ? viewModel.GetRestClient() : RestServices.ApplicationApi.GetClient();

                var data = new MediaElementInteraction
                {
                    InteractionGuid = _watchInteractionGuid,
                    MediaElementGuid = mediaElementGuid.Value,
                    PersonGuid = personGuid,
                    PageGuid = _pageGuid,
                    WatchMap = _viewedCounter.ToSingleDigitRunLengthEncoding(),
                    RelatedEntityTypeId = parameters.RelatedEntityTypeId,
                    RelatedEntityId = parameters.RelatedEntityId,
                    SessionGuid = AppState.Current.SessionGuid,
                    OriginalUrl = _pageUrl,
                    Application = $"{AppInfo.Name} {AppInfo.VersionString}",
                    OperatingSystem = $"{DeviceInfo.Platform} {DeviceInfo.Version}",
                    ClientType = "Mobile"
                };

                var request = new RestRequest( "MediaElements/WatchInteraction", Method.POST );
                request.AddJsonBody( data );
                var response = await client.ExecuteAsync<MediaElementInteraction>( request );

                // Record the interaction guid returned in the response. If the server didn't return one,
                // continue to cache the guid so if we try to update the record again, we don't create another.
                if ( response.IsSuccessful )
                {
                    // Keeping the returned guid makes later posts from this player update the same
                    // interaction record.
                    _watchInteractionGuid = response.Data.InteractionGuid;
                }
            }
        }

        public string GetSource()
        {
            if ( Source is UriMediaSource uriMediaSource )
            {
                return uriMediaSource.Uri.ToString();
            }
            else
            {
                return Source.ToStringSafe();
            }
        }

        private void HandleStateChanged( MediaElementState previousState, MediaElementState newState )
        {
            if ( newState != MediaElementState.Opening && newState != MediaElementState.Buffering && Duration != TimeSpan.Zero )
            {
                // If this is the first time we've received a valid Duration, see if we need to recreate the PeriodCounter
                // to match the same time constraints as the Duration changed. This can happen when OpenGraph is not used
                // to lookup the duration and instead OnMetadataReady is called and provides a more accurate duration.
                int sourceDurationLength = ( int ) Math.Ceiling( Duration.TotalSeconds );
                // Ratio of the real duration to the counter length. For example, a 120.4 s
                // duration rounds up to 121, and against a 120-slot counter gives 1.008, so the
                // counter is kept. An empty counter gives 0 and is always rebuilt. Rebuilding
                // discards any counts parsed from the incoming watch map.
                double percentageOfDuration = _viewedCounter.Length > 0 ? ( ( double ) sourceDurationLength / ( double ) _viewedCounter.Length ) : 0.00;
                if ( percentageOfDuration < 0.99 || percentageOfDuration > 1.01 )
                {
                    // Counts are capped at 9 so that each second's count fits in one digit of the
                    // run-length encoded watch map.
                    _viewedCounter = new PeriodCounter( sourceDurationLength, true ) { MaximumPeriodValue = 9 };
                }
            }

            // Ensure we're playing. If the app goes into the background then pauses, we don't want the timer to keep running.
            if ( newState == MediaElementState.Playing )
            {
                // The timer fires at once and then every 250 ms on a thread-pool thread. Any other
                // state disposes it, so no seconds are counted while paused or backgrounded.
                _viewedTimer = new System.Threading.Timer( OnViewedTimer, null, 0, 250 );
                // Passing false seeks without calling Play, because playback is already under way.
                ResumePlaybackPositionIfRequired( false );
            }
            else if ( _viewedTimer != null )
            {
                _viewedTimer.Dispose();
                _viewedTimer = null;
            }
        }

        private void OnViewedTimer( object state )
        {
            // We record the position counter here as the user is elapsing through the media element.
            int second = ( int ) Math.Floor( Position.TotalSeconds );
            // The timer ticks every 250 ms, but a second is counted only once per change of
            // whole-second position, so a second played straight through gets one increment, not
            // four.
            if ( CurrentState == MediaElementState.Playing && second >= 0 && second != _lastViewedPosition )
            {
                // If the substantially more value in the viewing counter then the one before it, don't record more periods with the same value. This creates
                // an artificial ceiling if someone types something like (9)7.
                if ( second > 0 && second < _viewedCounter.Length )
                {
                    var previousSecondsValue = _viewedCounter[second - 1];
                    var nextSecondsValue = second + 1 < _viewedCounter.Length ? _viewedCounter[second + 1] : 0;

                    // If the neighbours step down by one (e.g. 3 before, 2 after) and this second
                    // already equals the one before (3), incrementing would push it above its
                    // predecessor. It is skipped so replays cannot raise a second beyond the count
                    // of the second before it.
                    if ( nextSecondsValue == previousSecondsValue - 1 )
                    {
                        var currentSecondsValue = _viewedCounter[second];
                        if ( currentSecondsValue == previousSecondsValue )
                        {
                            return;
                        }
                    }
                }

                // The dirty flag is what allows WriteWatchedInteraction to post; without a new
                // increment nothing is sent.
                _viewedCounter.IncrementPeriod( second );
                _lastViewedPosition = second;
                _viewedCounterIsDirty = true;
            }
        }

        /// <summary>
        /// Handle this when the MediaFile object is loaded with the medatadata of the file
        /// </summary>
        /// <param name="metadata">Data about the (audio) file.</param>
        public virtual void OnMetadataReady( SourceMetadata metadata )
        {
            // An explicit Title or Subtitle takes precedence over the file's own metadata.
            var title = Title.IsNotNullOrWhiteSpace() ? Title : metadata.Title;
            var artist = Subtitle.IsNotNullOrWhiteSpace() ? Subtitle : metadata.Artist;

            this.Metadata = new MediaPlayer.SourceMetadata { Title = title, Artist = artist, Album = metadata.Album };
        }

        protected double GetInitialAspectRatioValue()
        {
            // An unparsable or empty InitialAspectRatio falls back to 16:9.
            return InitialAspectRatio.AsAspectRatio() ?? ( 16.0 / 9.0 );
        }

        private void SetupInteractionRecording()
        {
            // The counter is rebuilt from WatchMap every time a handler is attached. An unparsable
            // map falls back to an empty counter below.
            _viewedCounter = null;

            // Setup any viewing map provided to us which will keep track of watched times.
            if ( WatchMap != null && WatchMap.WatchMap.IsNotNullOrWhiteSpace() )
            {
                PeriodCounter.TryParseSingleDigitRunLengthEncoding( WatchMap.WatchMap, true, out _viewedCounter );
            }

            if ( _viewedCounter == null )
            {
                // An empty counter has length 0, which makes HandleStateChanged size it to the
                // duration once one is known.
                _viewedCounter = new PeriodCounter { MaximumPeriodValue = 9 };
            }

            // A guid carried in with the watch map makes the first post update that interaction
            // instead of creating one.
            _watchInteractionGuid = WatchMap?.InteractionGuid;
        }

        private void ResumePlaybackPositionIfRequired( bool play )
        {
            if ( positionResumed )
            {
                if ( play )
                {
                    this.Play();
                }

                return;
            }

            // Find the farthest position we've been in this counter. We then check
            // when we start playback to see if the player needs to be seeked.
            int startPosition = -1;
            // Scans backward for the last second with a nonzero count. If seconds 0 to 44 have
            // counts, playback resumes at 45 s.
            for ( var i = _viewedCounter.Length - 1; i >= 0; i-- )
            {
                if ( _viewedCounter[i] > 0 )
                {
                    startPosition = i + 1;
                    break;
                }
            }

            // When the last watched second is the final slot, startPosition equals Length and no
            // seek happens, so fully watched media starts from the beginning.
            if ( startPosition > 0 && startPosition < _viewedCounter.Length )
            {
                // For some reason manually calling SeekTo() from cold startup does nothing but then works
                // if we have some code called anywhere from onscreen later. To keep this from having to
                // wait for the user, let's just wait a short amount and call it to let it initialize first.
                // It seems you need to call this on the main thread or it throws. Task.Run is not on the main thread.
                this.Dispatcher.Dispatch( async () =>
                {
                    // The seek is dispatched to the main thread, and Play only follows after the
                    // seek completes.
                    await SeekTo( TimeSpan.FromSeconds( startPosition ) );

                    if ( play )
                    {
                        this.Play();
                    }
                } );
            }
            else if ( play )
            {
                this.Play();
            }

            // The flag is set as soon as the seek is queued, so only the first call per player
            // resumes a position. Later Playing states never seek again.
            positionResumed = true;
        }

        /// <summary>
        /// Gets the thumbnail view which is used to replace the media elements view
        /// when no media is playing.
        /// </summary>
        public IView GetThumbnailView()
        {
            if ( !ShowThumbnail )
            {
                // With thumbnails off, an empty view stands in, and _thumbnailTapped is left
                // untouched.
                return new ContentView();
            }

            // A freshly built thumbnail means the user has not tapped yet, so measuring keeps the
            // aspect-ratio height.
            _thumbnailTapped = false;

            var builder = new AbsoluteLayout
            {
                BackgroundColor = Color.FromRgb( 0.1, 0.1, 0.1 ),
                HorizontalOptions = LayoutOptions.Fill
            };

            var imageView = new Image
            {
                Source = ThumbnailSource,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            AbsoluteLayout.SetLayoutFlags( imageView, AbsoluteLayoutFlags.All );
            // The image covers the whole layout proportionally.
            AbsoluteLayout.SetLayoutBounds( imageView, new Rect( 0, 0, 1, 1 ) );

            PrepareThumbnail( imageView );

            builder.Add( imageView );

            var imageViewPlayButton = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 64,
                HeightRequest = 64
            };

            imageViewPlayButton.SetBinding( Image.SourceProperty, new Binding
            {
                Path = nameof( PlayButtonSource ),
                Source = this
            } );

            AbsoluteLayout.SetLayoutFlags( imageViewPlayButton, AbsoluteLayoutFlags.PositionProportional );
            // Centred proportionally; -1 sizes lets the 64x64 request decide the size.
            AbsoluteLayout.SetLayoutBounds( imageViewPlayButton, new Rect( 0.5, 0.5, -1, -1 ) );

            builder.Add( imageViewPlayButton );

            _thumbnailView = builder;

            return builder;
        }

        protected void PrepareThumbnail( Image imageView )
        {
            // With neither a thumbnail nor a media source, the image keeps the source assigned by
            // the caller.
            if ( ThumbnailSource.IsNullOrWhiteSpace() && GetSource().IsNullOrWhiteSpace() )
            {
                return;
            }

            var thumbnailSource = ThumbnailSource;

            if ( thumbnailSource.IsNullOrWhiteSpace() )
            {
                // With no explicit thumbnail, an artwork URI asks for a frame of the media at
                // ThumbnailPosition, which defaults to 2.
                thumbnailSource = $"artwork:///?position={ThumbnailPosition}&src={Uri.EscapeDataString( GetSource() )}";
            }

            if ( imageView != null )
            {
                imageView.Source = thumbnailSource;
            }
        }

        internal void RaiseThumbnailTapped()
        {
            void AutoPlayPlayerStateChanged( object sender, MediaStateChangedEventArgs args )
            {
                var oldState = args.PreviousState;
                var newState = args.NewState;

                // If currently buffering and we're told we're playing, and then ready, start playing.
                // This helps us start video faster.
                if ( oldState == MediaElementState.Buffering || oldState == MediaElementState.Opening )
                {
                    // If the video isn't loading or buffering play it.
                    if ( newState != MediaElementState.Buffering && newState != MediaElementState.Opening )
                    {
                        // Marking the tap here lets measuring stop forcing the thumbnail height.
                        _thumbnailTapped = true;

                        ResumePlaybackPositionIfRequired( true );

                        // We can stop now that the item has started playing.
                        this.StateChanged -= AutoPlayPlayerStateChanged;
                    }
                }
            }

            // If we're not playing or loading then play.
            if ( CurrentState != MediaElementState.Buffering && CurrentState != MediaElementState.Opening )
            {
                _thumbnailTapped = true;

                // Play is only requested when the player is not already playing; the resume seek
                // still applies.
                ResumePlaybackPositionIfRequired( CurrentState != MediaElementState.Playing );
            }
            else
            {
                // While the media is opening or buffering, playback waits for the first state that
                // is neither. The handler then removes itself so it fires only once.
                this.StateChanged += AutoPlayPlayerStateChanged;
            }
        }

        /// <summary>
        /// Write Watched Interaction on MediaPlayer unloaded
        /// </summary>
        private void MediaPlayer_Unloaded( object sender, EventArgs e )
        {
            Task.Run( () => WriteWatchedInteraction( WatchMap ) );
        }

        /// <summary>
        /// Handle the MediaPlayer StateChanged event
        /// </summary>
        private void MediaPlayer_StateChanged( object sender, MediaStateChangedEventArgs e )
        {
            HandleStateChanged( e.PreviousState, e.NewState );
        }

        #region IAttachedListener

        public void OnAttachedToWindow()
        {
            var page = this.GetRockPageView();

            _pageGuid = page?.PageGuid;
            _pageUrl = page?.GetCurrentUrl();
        }

        public void OnDetachedFromWindow()
        {
        }

        #endregion
        /// <summary>
        /// The timer is stopped first so no tick reads Position after the element is disposed.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( _viewedTimer != null )
            {
                _viewedTimer.Dispose();
                _viewedTimer = null;
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// View model to be exposed to overlay and playback controls for commands and media
        /// element state tracking.
        /// </summary>
        public class MediaPlayerViewModel : BindableObject
        {
            /// <summary>
            /// Command that will be invoked to begin or resume playback.
            /// </summary>
            public static readonly BindableProperty PlayCommandProperty = BindableProperty.Create( nameof( PlayCommand ), typeof( ICommand ), typeof( MediaPlayerViewModel ) );

            /// <summary>
            /// Command that will be invoked to pause playback.
            /// </summary>
            public static readonly BindableProperty PauseCommandProperty = BindableProperty.Create( nameof( PauseCommand ), typeof( ICommand ), typeof( MediaPlayerViewModel ) );

            /// <summary>
            /// Command that will be invoked to stop playback.
            /// </summary>
            public static readonly BindableProperty StopCommandProperty = BindableProperty.Create( nameof( StopCommand ), typeof( ICommand ), typeof( MediaPlayerViewModel ) );

            /// <summary>
            /// Command that will be invoked to toggle the full-screen state of the media element/player.
            /// </summary>
            public static readonly BindableProperty ToggleFullScreenCommandProperty = BindableProperty.Create( nameof( ToggleFullScreenCommand ), typeof( ICommand ), typeof( MediaPlayerViewModel ) );

            /// <summary>
            /// Command that will be invoked to begin or resume playback.
            /// </summary>
            public ICommand PlayCommand { get => ( ICommand ) GetValue( PlayCommandProperty ); set => SetValue( PlayCommandProperty, value ); }

            /// <summary>
            /// Command that will be invoked to pause playback.
            /// </summary>
            public ICommand PauseCommand { get => ( ICommand ) GetValue( PauseCommandProperty ); set => SetValue( PauseCommandProperty, value ); }

            /// <summary>
            /// Command that will be invoked to stop playback.
            /// </summary>
            public ICommand StopCommand { get => ( ICommand ) GetValue( StopCommandProperty ); set => SetValue( StopCommandProperty, value ); }

            /// <summary>
            /// Command that will be invoked to toggle the full-screen state of the media element/player.
            /// </summary>
            public ICommand ToggleFullScreenCommand { get => ( ICommand ) GetValue( ToggleFullScreenCommandProperty ); set => SetValue( ToggleFullScreenCommandProperty, value ); }
        }

        /// <summary>
        /// Object that defines MediaElement metadata such as a title or subtitle.
        /// </summary>
        public class SourceMetadata
        {
            public string Title { get; set; }

            public string Artist { get; set; }

            public string Album { get; set; }
        }

        public class MediaElementInteraction
        {
            public Guid MediaElementGuid { get; set; }
            public string WatchMap { get; set; }
            public Guid? InteractionGuid { get; set; }
            public Guid? PersonAliasGuid { get; set; }
            public Guid? PersonGuid { get; set; }
            public int? PageId { get; set; }
            public Guid? PageGuid { get; set; }
            public int? RelatedEntityTypeId { get; set; }
            public int? RelatedEntityId { get; set; }
            public Guid? SessionGuid { get; set; }
            public string OriginalUrl { get; set; }
            public string Application { get; set; }
            public string OperatingSystem { get; set; }
            public string ClientType { get; set; }
        }
    }
}
