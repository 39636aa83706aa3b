/*
 * Shows a RockMediaPlayer element through a native FullscreenVideoPlayer and keeps the two in step
 * in both directions. Player events write readiness, duration, fullscreen state and position back
 * into the element through SetValueFromRenderer. Element property changes set the source,
 * background, overlay and controls views, or seek the player. The element calls Play, Pause and
 * SetFullscreen on this renderer, which it holds as NativeRenderer. Title and artist are read from
 * the source on a background task and handed to the element on the main thread.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Widget;
using IxroVo.Droid.Widgets;
using AView = Android.Views.View;
using AndroidApp = Android.App.Application;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using RockMediaPlayer = IxroVo.UI.Views.RockMediaPlayer;

namespace IxroVo.Droid.Renderers
{
    public class RockMediaPlayerRenderer : VisualElementRenderer<RockMediaPlayer>, RockMediaPlayer.IRockMediaPlayerRenderer, IViewRenderer
    {
        /// <summary>
        /// Null until OnElementChanged receives an element; OnLayout and the measuring methods
        /// check for that.
        /// </summary>
        protected FullscreenVideoPlayer Control { get; set; }
        /// <summary>
        /// True only while a player position change is being written into the element. This lets
        /// OnElementPropertyChanged tell it apart from a seek requested by the app.
        /// </summary>
        private bool _isRendererUpdatingPosition = false;

        public RockMediaPlayerRenderer( Context context ) : base( context )
        {
        }

        /// <summary>
        /// Builds the player only when a new element arrives. Autoplay is read once here, and a
        /// default background colour becomes black.
        /// </summary>
        protected override void OnElementChanged( ElementChangedEventArgs<RockMediaPlayer> e )
        {
            base.OnElementChanged( e );

            if ( e.NewElement != null )
            {
                var app = Xamarin.Forms.Application.Current as App;

                var fullscreenVideoPlayer = new FullscreenVideoPlayer( Context )
                {
                    ShouldAutoplay = Element.AutoPlay
                };
                fullscreenVideoPlayer.SetBackgroundColor( Element.BackgroundColor.IsDefault ? Android.Graphics.Color.Black : Element.BackgroundColor.ToAndroid() );

                // The spinner colour is overridden only when the app's appearance settings provide
                // a non-blank colour.
                if ( AppState.Current.AppearanceSettings.ActivityIndicatorColor.IsNotNullOrWhiteSpace() )
                {
                    fullscreenVideoPlayer.ActivityColor = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault().ToAndroid();
                }

                Control = fullscreenVideoPlayer;

                AddView( fullscreenVideoPlayer, -1 );

                // Gives the element this renderer, so its calls to Play, Pause and SetFullscreen
                // reach the player.
                Element.NativeRenderer = this;
                UpdateOverlayContent();
                UpdateControlsContent();

                Control.Prepared += ( s2, e2 ) =>
                {
                    // The size is reset to 0 by 0 on prepare, and real dimensions are forwarded
                    // only through the VideoSizeChanged handler hooked up here.
                    Element.OnVideoSizeChanged( 0, 0 );

                    Element.SetValueFromRenderer( RockMediaPlayer.HasVideoPropertyKey, Control.HasVideo );
                    // Duration arrives in milliseconds and is stored in seconds; for example,
                    // 95500 becomes 95.5.
                    Element.SetValueFromRenderer( RockMediaPlayer.DurationPropertyKey, Control.Duration.Value / 1000d );
                    Control.VideoSizeChanged += ( s3, e3 ) =>
                    {
                        Element.OnVideoSizeChanged( Control.VideoWidth.Value, Control.VideoHeight.Value );
                    };
                };
                Control.StateChanged += ( s2, e2 ) =>
                {
                    Element.OnPlayerStateChanged( Control.CurrentState );
                };
                Control.FullScreenChanged += ( s2, e2 ) =>
                {
                    Element.SetValueFromRenderer( RockMediaPlayer.IsFullscreenPropertyKey, Control.IsFullscreen );
                };
                Control.PositionChanged += ( s2, e2 ) =>
                {
                    // The flag is raised around the write so the resulting Position change does
                    // not seek the player back to where it already is. For example, 12345 ms is
                    // stored as 12.345 seconds.
                    _isRendererUpdatingPosition = true;
                    Element.SetValueFromRenderer( RockMediaPlayer.PositionProperty, Control.CurrentPosition / 1000d );
                    _isRendererUpdatingPosition = false;
                };

                if ( Element.Source.IsNotNullOrWhiteSpace() )
                {
                    Control.SetVideoUri( Android.Net.Uri.Parse( Element.Source ) );

                    // Metadata is fetched off the UI thread and not awaited, so the video can
                    // start loading without waiting for it.
                    Task.Run( async () => await GetMetadataAsync( Element.Source ) );
                }
            }
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if ( e.PropertyName == nameof( RockMediaPlayer.Source ) )
            {
                // As in OnElementChanged, an empty or whitespace source sets no URI and fetches no
                // metadata.
                if ( Element.Source.IsNotNullOrWhiteSpace() )
                {
                    Control.SetVideoUri( Android.Net.Uri.Parse( Element.Source ) );

                    Task.Run( async () => await GetMetadataAsync( Element.Source ) );
                }
            }
            else if ( e.PropertyName == nameof( RockMediaPlayer.BackgroundColor ) )
            {
                Control.SetBackgroundColor( Element.BackgroundColor.IsDefault ? Android.Graphics.Color.Black : Element.BackgroundColor.ToAndroid() );
            }
            else if ( e.PropertyName == nameof( RockMediaPlayer.OverlayContent ) )
            {
                UpdateOverlayContent();
            }
            else if ( e.PropertyName == nameof( RockMediaPlayer.ControlsContent ) )
            {
                UpdateControlsContent();
            }
            else if ( e.PropertyName == nameof( RockMediaPlayer.Position ) )
            {
                // Only changes made by the app cause a seek. Seconds become whole milliseconds, so
                // 12.5 seeks to 12500 and any fraction of a millisecond is dropped.
                if ( !_isRendererUpdatingPosition )
                {
                    Control.SeekTo( ( int ) ( Element.Position * 1000d ) );
                }
            }
        }

        /// <summary>
        /// Reads title and artist with an empty set of request headers. If retrieval throws, the
        /// element never gets OnMetadataReady for that source. The element is checked again on the
        /// main thread because it can be gone by the time the fetch finishes.
        /// </summary>
        private async Task GetMetadataAsync( string source )
        {
            try
            {
                using var retriever = new MediaMetadataRetriever();

                // This can occasionally be slow or throw an exception for an unclear reason. Run it in the background and ignore failures.
                await retriever.SetDataSourceAsync( source, new System.Collections.Generic.Dictionary<string, string>() );

                var title = retriever.ExtractMetadata( MetadataKey.Title );
                var artist = retriever.ExtractMetadata( MetadataKey.Artist );
                var metadata = new RockMediaPlayer.SourceMetadata
                {
                    Title = title,
                    Artist = artist
                };

                MainThread.BeginInvokeOnMainThread( () => Element?.OnMetadataReady( metadata ) );
            }
            catch
            {
            }
        }

        public void Play()
        {
            Control.Start();
        }

        public void Pause()
        {
            Control.Pause();
        }

        public void SetFullscreen( bool isFullscreen, bool animated = false )
        {
            Control.SetFullscreen( isFullscreen );
        }

        /// <summary>
        /// In fullscreen the player keeps whatever size it has; otherwise it is made to fill this
        /// renderer exactly. Adding MeasureSpecMode.Exactly to the pixel size forms an exact
        /// measure spec, so a 1080 by 608 slot measures the player at exactly 1080 by 608. The
        /// player is then laid out from 0,0 in this view's own coordinates.
        /// </summary>
        protected override void OnLayout( bool changed, int l, int t, int r, int b )
        {
            base.OnLayout( changed, l, t, r, b );
            if ( Control == null || Control.IsFullscreen )
            {
                return;
            }

            Control.Measure( r - l + ( int ) Android.Views.MeasureSpecMode.Exactly, b - t + ( int ) Android.Views.MeasureSpecMode.Exactly );
            Control.Layout( 0, 0, r - l, b - t );
        }

        /// <summary>
        /// Wraps the Forms controls view so it fills the player; a null view removes it.
        /// </summary>
        private void UpdateControlsContent()
        {
            if ( Element.ControlsContent != null )
            {
                Control.ControlsView = new ContainerView( Context, Element.ControlsContent )
                {
                    MatchWidth = true,
                    MatchHeight = true
                };
            }
            else
            {
                Control.ControlsView = null;
            }
        }

        /// <summary>
        /// Works like UpdateControlsContent, but for the overlay layer.
        /// </summary>
        private void UpdateOverlayContent()
        {
            if ( Element.OverlayContent != null )
            {
                Control.OverlayView = new ContainerView( Context, Element.OverlayContent )
                {
                    MatchWidth = true,
                    MatchHeight = true
                };
            }
            else
            {
                Control.OverlayView = null;
            }
        }

        #region IViewRenderer

        /// <summary>
        /// Re-measures the player at the element's current size in exact pixels, and does nothing
        /// until layout has given the element a positive width and height. A 200 dp width on a
        /// density 2 device becomes an exact spec of 400 pixels.
        /// </summary>
        void IViewRenderer.MeasureExactly()
        {
            if ( Control == null || Element == null )
            {
                return;
            }

            var width = Element.Width;
            var height = Element.Height;

            if ( width <= 0 || height <= 0 )
            {
                return;
            }

            var deviceWidth = Context.ToPixels( width );
            var deviceHeight = Context.ToPixels( height );

            var widthSpec = ( int ) deviceWidth + ( int ) Android.Views.MeasureSpecMode.Exactly;
            var heightSpec = ( int ) deviceHeight + ( int ) Android.Views.MeasureSpecMode.Exactly;

            Control.Measure( widthSpec, heightSpec );
        }

        /// <summary>
        /// Passes the Forms constraints straight through as measure specs and reports the player's
        /// measured pixel size, with the default minimum size.
        /// </summary>
        public override Xamarin.Forms.SizeRequest GetDesiredSize( int widthConstraint, int heightConstraint )
        {
            if ( Control == null )
            {
                return base.GetDesiredSize( widthConstraint, heightConstraint );
            }

            Control.Measure( widthConstraint, heightConstraint );
            return new Xamarin.Forms.SizeRequest( new Xamarin.Forms.Size( Control.MeasuredWidth, Control.MeasuredHeight ), MinimumSize() );
        }

        #endregion
    }
}
