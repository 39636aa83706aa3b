/*
 * Clips an Android view to a rounded rectangle whose radius comes from the element's attached
 * corner radius. Attaching saves the view's current outline provider and clip flag, installs its
 * own provider and turns clipping on. Detaching puts the saved values back. A change to the corner
 * radius invalidates the outline so it is worked out again.
 */
using System;
using System.ComponentModel;

using Android.Graphics;
using Android.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;
using Microsoft.Extensions.DependencyInjection;

using IxroVo.Cms;
using IxroVo.UI.Effects;

using Android.Runtime;

namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// Platform specific effect for rounded corners on Android. Clips the view to an
    /// outline matching the specified corner radius.
    /// </summary>
    public class PlatformRoundedCornerEffect : PlatformEffect
    {
        private RoundedOutlineProvider _outlineProvider;
        private ViewOutlineProvider _originalOutlineProvider;
        private bool _originalClipToOutline;

        /// <summary>
        /// Uses the native control, or the container when there is no control.
        /// </summary>
        protected View View => Control != null ? Control : Container;

        protected override void OnAttached()
        {
            if ( View != null )
            {
                _originalOutlineProvider = View.OutlineProvider;
                _originalClipToOutline = View.ClipToOutline;

                View.OutlineProvider = _outlineProvider = new RoundedOutlineProvider( Element );

                View.ClipToOutline = true;
            }
        }

        protected override void OnDetached()
        {
            if ( View != null )
            {
                View.OutlineProvider = _originalOutlineProvider;
                View.ClipToOutline = _originalClipToOutline;
            }

            // The saved state is cleared even when no view was there to restore.
            _originalClipToOutline = false;
            _originalOutlineProvider = null;
        }

        protected override void OnElementPropertyChanged( PropertyChangedEventArgs args )
        {
            base.OnElementPropertyChanged( args );

            if ( args.PropertyName == SimpleRoundedCornerEffect.CornerRadiusProperty.PropertyName && _outlineProvider != null )
            {
                // Only asks for a new outline. The provider reads the radius from the element on
                // every GetOutline call, so it does not need replacing.
                View.InvalidateOutline();
            }
        }

        private class RoundedOutlineProvider : ViewOutlineProvider
        {
            readonly Element _element;

            public RoundedOutlineProvider( Element element )
            {
                _element = element;
            }

            public override void GetOutline( View view, Outline outline )
            {
                // Converts the corner radius from device-independent units to pixels for this
                // view's context.
                var radius = view.Context.ToPixels( SimpleRoundedCornerEffect.GetCornerRadius( _element ) );
                // Caps the radius at half the shorter side. For example, a 200×80 px view with a
                // 60 px radius gets 40 px, which gives a pill shape.
                radius = Math.Min(
                    Math.Min( view.Width / 2f, view.Height / 2f ),
                    radius
                );

                outline.SetRoundRect( 0, 0, view.Width, view.Height, radius );
            }
        }
    }
}
