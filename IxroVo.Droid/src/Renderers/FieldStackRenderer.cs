/*
 * Draws a FieldStack's fill, border and rounded corners with a single GradientDrawable, which the
 * renderer creates lazily and installs as its own background. The drawable is reconfigured when
 * the element is attached and when its border colour, border width, corner radius or background
 * colour changes. Dispose releases the drawable once and marks the renderer, so later updates do
 * nothing.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GradientDrawable = Android.Graphics.Drawables.GradientDrawable;
using static Android.Widget.ImageView.ScaleType;
using IxroVo.UI.Views;

namespace IxroVo.Droid.Renderers
{
    public class FieldStackRenderer : VisualElementRenderer<FieldStack>
    {
        #region Fields

        /// <summary>
        /// Set on the first Dispose call. It blocks a second disposal and stops UpdateDrawable from
        /// recreating the drawable afterwards.
        /// </summary>
        private bool _disposed;
        private GradientDrawable _backgroundDrawable;

        #endregion

        #region Constructors

        public FieldStackRenderer( Context context )
            : base( context )
        {
        }

        #endregion

        protected override void Dispose( bool disposing )
        {
            if ( _disposed ) return;
            _disposed = true;

            if ( disposing && _backgroundDrawable != null )
            {
                _backgroundDrawable.Dispose();
                _backgroundDrawable = null;
            }

            base.Dispose( disposing );
        }

        protected override void OnElementChanged( ElementChangedEventArgs<FieldStack> e )
        {
            base.OnElementChanged( e );

            if ( Element != null )
            {
                UpdateDrawable();
            }
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );
            // Only these four properties affect the drawable; every other change is left to the
            // base renderer.
            if ( e.PropertyName == nameof( Element.BorderColor )
                 || e.PropertyName == nameof( Element.BorderWidth )
                 || e.PropertyName == nameof( Element.CornerRadius )
                 || e.PropertyName == nameof( Element.BackgroundColor ) )
            {
                UpdateDrawable();
            }
        }

        private void UpdateDrawable()
        {
            if ( _disposed ) return;

            // The drawable is created on first use and then reused, so later updates only change
            // its settings instead of replacing the background.
            if ( _backgroundDrawable == null )
            {
                _backgroundDrawable = new GradientDrawable();
                Background = _backgroundDrawable;
            }

            _backgroundDrawable.SetColor( (int)Element.BackgroundColor.ToAndroid() );
            // Border width and corner radius are converted from device-independent units to
            // pixels. For example, at density 2 a BorderWidth of 1.5 becomes 3 pixels; any
            // fraction left over is truncated by the int cast.
            _backgroundDrawable.SetStroke( (int)Context.ToPixels( Element.BorderWidth ), Element.BorderColor.ToAndroid() );
            _backgroundDrawable.SetCornerRadius( Context.ToPixels( Element.CornerRadius ) );
        }
    }
}
