/*
 * Rounds a native Android view's corners by replacing its outline provider with one that reports a
 * rounded rectangle, and by turning on clipping to that outline. OnAttached saves the view's
 * previous provider and clip flag, and OnDetached puts them back. When the element's corner radius
 * property changes, the outline is invalidated so the provider is asked for it again.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxroVo.Droid;
using IxroVo.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof( IxroVo.Droid.Effects.PlatformRoundedCornerEffect ), "SimpleRoundedCornerEffect")]
namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// Rounded corner effect
    /// </summary>
    public class PlatformRoundedCornerEffect : PlatformEffect
    {
        /// <summary>
        /// Set only when OnAttached found a view, so property changes do nothing when no provider
        /// was installed.
        /// </summary>
        private RoundedOutlineProvider _outlineProvider;
        private ViewOutlineProvider _originalOutlineProvider;
        private bool _originalClipToOutline;

        protected Android.Views.View View => Control ?? Container;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            if ( View != null )
            {
                _originalOutlineProvider = View.OutlineProvider;
                _originalClipToOutline = View.ClipToOutline;
                // The provider reads the radius from Element each time the outline is built, so a
                // radius change needs only an invalidate.
                View.OutlineProvider = _outlineProvider = new RoundedOutlineProvider( Element );
                View.ClipToOutline = true;
            }
        }

        /// <inheritdoc />
        protected override void OnDetached()
        {
            if ( View != null )
            {
                View.OutlineProvider = _originalOutlineProvider;
                View.ClipToOutline = _originalClipToOutline;
            }

            // Cleared so a later attach starts from freshly saved values.
            _originalClipToOutline = false;
            _originalOutlineProvider = null;
        }

        /// <inheritdoc />
        protected override void OnElementPropertyChanged( System.ComponentModel.PropertyChangedEventArgs args )
        {
            base.OnElementPropertyChanged( args );

            if ( args.PropertyName == SimpleRoundedCornerEffect.CornerRadiusProperty.PropertyName && _outlineProvider != null )
            {
                View.InvalidateOutline();
            }
        }

        private class RoundedOutlineProvider : ViewOutlineProvider
        {
            private readonly Element _element;

            public RoundedOutlineProvider( Element element )
            {
                _element = element;
            }

            /// <inheritdoc />
            public override void GetOutline( Android.Views.View view, Outline outline )
            {
                // The radius is converted to pixels, then capped at half the smaller side. A 100
                // by 40 pixel view asking for 30 gets 20, which gives fully round ends.
                var radius = view.Context.ToPixels( SimpleRoundedCornerEffect.GetCornerRadius( _element ) );

                // Ensure it's never too big.
                radius = (float)Math.Min( Math.Min( view.Width / 2f, view.Height / 2f ), radius );

                outline.SetRoundRect( 0, 0, view.Width, view.Height, radius );
            }
        }
    }
}
