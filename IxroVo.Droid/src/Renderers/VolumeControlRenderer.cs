/*
 * Renders VolumeControl as a speaker icon button that opens a small popup with a vertical slider
 * for the device volume. Each open builds a fresh popup, slider and AudioVolumeObserver. The
 * slider and the observer update each other, and observer updates are ignored while the user
 * drags. Dismissing disposes the observer, tells any enclosing FullscreenVideoPlayer that the
 * control is hidden, and records the time so a tap landing right after is ignored.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxroVo.Cms;
using IxroVo.Droid.Widgets;
using System;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Renderers
{
    public class VolumeControlRenderer : ViewRenderer<VolumeControl, View>
    {
        /// <summary>
        /// MinValue means the first tap is never blocked by the 250 ms check in ImageButton_Click.
        /// </summary>
        private DateTimeOffset _dismissAt = DateTimeOffset.MinValue;
        /// <summary>
        /// Set from the start to the stop of a slider drag, so observer updates don't move the
        /// thumb under the finger.
        /// </summary>
        private bool _isTrackingTouch;
        private SeekBar _seekBar;
        /// <summary>
        /// Exists only while the popup is open: it is created on each tap and disposed on dismiss.
        /// </summary>
        private AudioVolumeObserver _volumeObserver;

        public VolumeControlRenderer( Context context ) : base( context )
        {
        }

        protected override void OnElementChanged( ElementChangedEventArgs<VolumeControl> e )
        {
            base.OnElementChanged( e );

            // The Control check means the native button is created only once for this renderer.
            if ( e.NewElement != null && Control == null )
            {
                SetNativeControl( CreateNativeControl() );
            }
        }

        protected override View CreateNativeControl()
        {
            var imageButton = new ImageButton( Context );

            imageButton.SetScaleType( ImageView.ScaleType.CenterInside );
            imageButton.Click += ImageButton_Click;

            imageButton.SetBackground( null );
            imageButton.SetPadding( 0, 0, 0, 0 );

            // The icon is an embedded resource in the shared App assembly; the stream is disposed
            // once the drawable is built from it.
            using ( var stream = typeof( App ).Assembly.GetManifestResourceStream( "IxroVo.Resources.speaker-icon.png" ) )
            {
                Drawable image = Drawable.CreateFromStream( stream, null );
                imageButton.SetImageDrawable( image );
            }

            return imageButton;
        }

        /// <summary>
        /// Walks up the parent chain from this renderer and returns the nearest
        /// FullscreenVideoPlayer, or null when the button is not inside one.
        /// </summary>
        private FullscreenVideoPlayer GetContainingFullscreenVideoPlayer()
        {
            for ( var viewParent = this as IViewParent; viewParent != null; viewParent = viewParent.Parent )
            {
                if ( viewParent is FullscreenVideoPlayer fullscreenVideoPlayer )
                {
                    return fullscreenVideoPlayer;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new popup on every call and replaces _seekBar with its slider. A colour list
        /// with one empty state set applies its colour in every state. The 0 to 10000 range gives
        /// the slider fine steps, so a volume of 0.37 maps to progress 3700.
        /// </summary>
        private PopupWindow ConfigurePopupWindow()
        {
            var contentLayout = new LinearLayout( Context )
            {
                Orientation = Android.Widget.Orientation.Vertical
            };
            contentLayout.SetPadding( 8, 8, 8, 8 );

            _seekBar = new VerticalSeekBar( Context )
            {
                ProgressBackgroundTintList = new ColorStateList(
                    new[] { new int[0] },
                    new[] { new Color( 127, 127, 127, 255 ).ToArgb() }
                ),
                ProgressTintList = new ColorStateList(
                    new[] { new int[0] },
                    new[] { Color.White.ToArgb() }
                ),
                ThumbTintList = new ColorStateList(
                    new[] { new int[0] },
                    new[] { Color.White.ToArgb() }
                ),
                Max = 10000,
                Min = 0
            };

            _seekBar.StartTrackingTouch += SeekBar_StartTrackingTouch;
            _seekBar.ProgressChanged += SeekBar_ProgressChanged;
            _seekBar.StopTrackingTouch += SeekBar_StopTrackingTouch;

            var seekBarLayoutParams = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent )
            {
                Gravity = GravityFlags.CenterHorizontal
            };

            contentLayout.AddView( _seekBar, seekBarLayoutParams );

            var popupWindow = new PopupWindow( Context )
            {
                ContentView = contentLayout,
                OutsideTouchable = true,
                Width = (int) Context.ToPixels( 30 ),
                Height = (int) Context.ToPixels( 200 )
            };

            // All eight radii are equal, so every corner is rounded by 8 dp and there is no inner
            // cutout.
            var radius = Context.ToPixels( 8 );

            var shape = new RoundRectShape(
                new[] { radius, radius, radius, radius, radius, radius, radius, radius },
                null,
                null );

            var backgroundDrawable = new ShapeDrawable( shape );
            backgroundDrawable.Paint.Color = new Color( 25, 25, 25, 191 );

            popupWindow.SetBackgroundDrawable( backgroundDrawable );
            popupWindow.DismissEvent += Popup_DismissEvent;

            return popupWindow;
        }

        private void ImageButton_Click( object sender, EventArgs e )
        {
            // HACK: There's a bug where if you tap on the mute toggle button to close it, it will immediately open back up afterwards,
            // because this event was already queued and received as a result of the toggle button being closed.
            // We work around it by blocking the popup from opening if it was just closed a moment ago.
            if ( DateTimeOffset.Now.Subtract( _dismissAt ).TotalMilliseconds < 250 )
            {
                return;
            }

            var popupWindow = ConfigurePopupWindow();

            // The observer must exist before Progress is set, because setting it fires
            // ProgressChanged, which writes through _volumeObserver.
            _volumeObserver = new AudioVolumeObserver( Context );
            _seekBar.Progress = ( int ) ( _seekBar.Max * _volumeObserver.Volume );
            _volumeObserver.VolumeChanged += VolumeObserver_VolumeChanged;

            GetContainingFullscreenVideoPlayer()?.VolumeControlShown();

            // A drop-down sits below its anchor by default. Shifting it up by the popup height
            // plus the button height puts it above the button, aligned to the button's end edge.
            // For example, a 400 px popup over a 96 px button gives an offset of -496.
            popupWindow.ShowAsDropDown( Control, 0, -popupWindow.Height - Height, GravityFlags.End );
        }

        private void SeekBar_StartTrackingTouch( object sender, SeekBar.StartTrackingTouchEventArgs e )
        {
            _isTrackingTouch = true;
        }

        private void SeekBar_ProgressChanged( object sender, SeekBar.ProgressChangedEventArgs e )
        {
            // Converts progress to a 0 to 1 fraction; for example, 2500 of 10000 gives 0.25. It
            // also runs when the observer moves the thumb.
            _volumeObserver.Volume = ( float ) _seekBar.Progress / ( float ) _seekBar.Max;
        }

        private void SeekBar_StopTrackingTouch( object sender, SeekBar.StopTrackingTouchEventArgs e )
        {
            _isTrackingTouch = false;
        }

        private void VolumeObserver_VolumeChanged( object sender, EventArgs e )
        {
            if ( !_isTrackingTouch )
            {
                // Skipped during a drag so the thumb doesn't jump between the finger and the
                // reported volume.
                _seekBar.Progress = ( int ) ( _seekBar.Max * _volumeObserver.Volume );
            }
        }

        /// <summary>
        /// Releases the observer so no VolumeChanged updates reach a closed popup, then tells the
        /// player the control is hidden. The timestamp arms the 250 ms guard.
        /// </summary>
        private void Popup_DismissEvent( object sender, EventArgs e )
        {
            _volumeObserver?.Dispose();
            _volumeObserver = null;
            GetContainingFullscreenVideoPlayer()?.VolumeControlHidden();
            _dismissAt = DateTimeOffset.Now;
        }
    }
}
