using System;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Cast.Framework;
using IxroVo.Cms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.MediaRouter.App;
using static Android.Widget.ImageView.ScaleType;
using Resource = IxroVo.Droid.Resource;
using Color = Android.Graphics.Color;

namespace IxroVo.Droid.Renderers
{
    public class CastButtonRenderer : ViewRenderer<MediaCastButton, MediaRouteButton>
    {
        #region Constructor

        public CastButtonRenderer( Context context ) : base( context ) { }

        #endregion

        #region ViewRenderer Overrides

        protected override void OnElementChanged( ElementChangedEventArgs<MediaCastButton> e )
        {
            base.OnElementChanged( e );

            // The button is created only once, for the first element attached.
            if ( e.NewElement != null && Control == null )
            {
                SetNativeControl( CreateNativeControl() );
                UpdateTintColor();
            }
        }

        protected override void OnElementPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );
        }

        protected override MediaRouteButton CreateNativeControl()
        {
            var mediaRouteButton = new TintableMediaRouteButton( Context );
            mediaRouteButton.SetPadding( 0, 0, 0, 0 );
            // The tint is set before SetUpMediaRouteButton so the icon is white from its first
            // drawing.
            mediaRouteButton.SetTint( Color.White );
            
            CastButtonFactory.SetUpMediaRouteButton( Context, mediaRouteButton );
            return mediaRouteButton;
        }

        public override SizeRequest GetDesiredSize( int widthConstraint, int heightConstraint )
        {
            // Always asks for 30×30 units converted to pixels, whatever the constraints; the
            // minimum size is zero.
            return new SizeRequest( new Size( Context.ToPixels( 30 ), Context.ToPixels( 30 ) ), new Size( 0, 0 ) );
        }

        #endregion

        public void UpdateTintColor()
        {
        }
    }

    /// <summary>
    /// To let us actually set the tint this black magic is in place.
    /// https://stackoverflow.com/a/63354347
    /// </summary>
    public class TintableMediaRouteButton : MediaRouteButton
    {
        /// <summary>
        /// Access to mRemoteIndicatorDrawable from MediaRouteButton
        /// </summary>
        private Drawable _remoteIndicatorDrawable;

        /// <summary>
        /// Custom tint color
        /// </summary>
        private Color _tintColor;

        public TintableMediaRouteButton( Context context ) : base( context )
        {
            // Reads the same styled drawable the base button would use, so that this code holds a
            // reference to it.
            Context context2 = Context;
            //Get the current instance of the mRemoteIndicatorDrawable drawable from MediaRouteButton
            TypedArray a = context2.ObtainStyledAttributes( null, Resource.Styleable.MediaRouteButton, Resource.Attribute.mediaRouteButtonStyle, 0 );
            Drawable remoteIndicatorDrawable = a.GetDrawable( Resource.Styleable.MediaRouteButton_externalRouteEnabledDrawable );
            a.Recycle();

            //To fix the case the remote indicator drawable wont change when selecting a new device.
            remoteIndicatorDrawable.SetState( GetDrawableState() );

            //Calling setRemoteIndicatorDrawable so we get access to mRemoteIndicatorDrawable from MediaRouteButton
            SetRemoteIndicatorDrawable( remoteIndicatorDrawable );
        }

        /// <summary>
        /// Here we are storing the state of mRemoteIndicatorDrawable and if a custom tint is present, apply the tint.
        /// </summary>
        /// <param name="drawable"></param>
        public override void SetRemoteIndicatorDrawable( Drawable drawable )
        {
            _remoteIndicatorDrawable = drawable;

            //TintColor will always be different to the default so will force it to apply tint first time.
            if ( _tintColor != default( Color ) )
            {
                _remoteIndicatorDrawable.SetTint( _tintColor.ToArgb() );
            }

            base.SetRemoteIndicatorDrawable( drawable );
        }

        /// <summary>
        /// If the user selects a custom tint, save it and apply the tint.
        /// </summary>
        /// <param name="color">The color to apply to the icon</param>
        public void SetTint( Color color )
        {
            _tintColor = color;
            // Null-conditional because the base constructor may call in before the drawable
            // exists.
            _remoteIndicatorDrawable?.SetTint( color.ToArgb() );
        }
    }
}
