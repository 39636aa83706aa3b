using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxroVo.Cms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect( typeof( IxroVo.Droid.Effects.SafeAreaPaddingEffect ), "SafeAreaPaddingEffect" )]
namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// Safe area padding effect.
    /// </summary>
    public class SafeAreaPaddingEffect : PlatformEffect
    {
        #region Fields

        private Cms.SafeAreaPaddingEffect.SafeAreaEdge _edges;

        private ApplyWindowInsetsListener _windowInsetsListener;

        #endregion

        /// <summary>
        /// Gets the layout element.
        /// </summary>
        /// <value>
        /// The layout element.
        /// </value>
        protected Xamarin.Forms.Layout LayoutElement => ( Xamarin.Forms.Layout ) Element;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            // Ensure the Element is an Xamarin.Forms.Layout.
            if ( !( Element is Xamarin.Forms.Layout ) )
            {
                return;
            }

            // The edges are copied once here; later changes to the Forms effect's Edges are not
            // applied.
            var effect = ( Cms.SafeAreaPaddingEffect ) Element.Effects.First( a => a is Cms.SafeAreaPaddingEffect );
            _edges = effect.Edges;

            _windowInsetsListener = new ApplyWindowInsetsListener( this );
            // Replaces any insets listener already set on the container.
            Container.SetOnApplyWindowInsetsListener( _windowInsetsListener );

            // Any layout change requests insets again so the padding follows moves and resizes.
            Container.LayoutChange += Container_LayoutChange;
        }

        /// <inheritdoc />
        protected override void OnDetached()
        {
            Container.LayoutChange -= Container_LayoutChange;
            Container.SetOnApplyWindowInsetsListener( null );
            // Disposed only after it is unregistered from the container.
            _windowInsetsListener?.Dispose();
        }

        #region Methods

        // Only treat the insets as changed when an edge differs by at least one unit,
        // so slightly varying reported insets don't cause repeated layout updates.
        private bool HasInsetsChangedEnough( Xamarin.Forms.Thickness currentInsets, Xamarin.Forms.Thickness newInsets )
        {
            return Math.Abs( currentInsets.Left - newInsets.Left ) >= 1
                || Math.Abs( currentInsets.Top - newInsets.Top ) >= 1
                || Math.Abs( currentInsets.Right - newInsets.Right ) >= 1
                || Math.Abs( currentInsets.Bottom - newInsets.Bottom ) >= 1;
        }

        /// <summary>
        /// Applies the window insets and update safe area padding settings.
        /// </summary>
        /// <param name="insets">The insets.</param>
        /// <returns></returns>
        private WindowInsets ApplyWindowInsets( WindowInsets insets )
        {
            var containerLocation = new int[2] { 0, 0 };
            var activity = Container.Context.GetActivity();
            var window = activity.Window;

            // A hidden container keeps its padding, and the insets pass through untouched.
            if ( !Container.IsShown )
            {
                // Do nothing if the container isn't shown.
                return insets;
            }

            // Get absolute coordinates of the container.
            Container.GetLocationInWindow( containerLocation );

            var overlayTranslationY = 0f;
            var overlayTranslationX = 0f;

            // GetLocationInWindow includes the translations of the view and its ancestors.
            // Removing them gives the untranslated position, so animating a translation doesn't
            // change the padding.
            var command = Container;
            // Traverse upwards through the parents, adding their translation values.
            while ( command != null )
            {
                overlayTranslationY += command.TranslationY;
                overlayTranslationX += command.TranslationX;

                // The walk ends at the first parent that isn't a View.
                command = command.Parent as View;
            }

            // Compensate the container's absolute coordinates with the value of its parent's translation values.
            var containerX = containerLocation[0] - (int)overlayTranslationX;
            var containerY = containerLocation[1] - (int)overlayTranslationY;

            var width = window.DecorView.Width;
            // Space between the container's right edge and the decor view's right edge, e.g. width
            // 1080, x 0 and container width 1000 give 80.
            var containerRightSpace = width - ( containerX + Container.Width );

            var height = window.DecorView.Height;
            var containerBottomSpace = height - ( containerY + Container.Height );

            // Get the safe area from the window insets.
            var safeArea = ( Container.RootWindowInsets ?? insets ).GetMinimumSafeDistance();

            // Thickness is a struct, so this is a copy. Edges not in _edges keep their current
            // padding.
            var insetPaddings = LayoutElement.Padding;

            if ( _edges.HasFlag( Cms.SafeAreaPaddingEffect.SafeAreaEdge.Left ) )
            {
                // Substract the absolute X-coordinate of the container from the safe area's left insets.
                insetPaddings.Left = Math.Max( 0, Container.Context.FromPixels( safeArea.Left - containerX ) );
            }

            // Example: a 90 px top inset with the container at y = 30 px gives 60 px of padding,
            // converted to Forms units. At y = 120 px the negative result is clamped to 0.
            if ( _edges.HasFlag( Cms.SafeAreaPaddingEffect.SafeAreaEdge.Top ) )
            {
                // Substract the absolute Y-coordinate of the container from the safe area's top insets.
                insetPaddings.Top = Math.Max( 0, Container.Context.FromPixels( safeArea.Top - containerY ) );
            }

            if ( _edges.HasFlag( Cms.SafeAreaPaddingEffect.SafeAreaEdge.Right ) )
            {
                // Substract the right space of the container from the safe area's right insets.
                insetPaddings.Right = Math.Max( 0, Container.Context.FromPixels( safeArea.Right - containerRightSpace ) );
            }

            if ( _edges.HasFlag( Cms.SafeAreaPaddingEffect.SafeAreaEdge.Bottom ) )
            {
                // Substract the bottom space of the container from the safe area's bottom insets.
                insetPaddings.Bottom = Math.Max( 0, Container.Context.FromPixels( safeArea.Bottom - containerBottomSpace ) );
            }

            // Setting Padding lays the container out again, which fires LayoutChange and requests
            // insets again. Skipping sub-unit changes keeps that cycle from repeating.
            if ( HasInsetsChangedEnough( LayoutElement.Padding, insetPaddings ) )
            {
                LayoutElement.Padding = insetPaddings;
            }

            // The insets are returned unconsumed, so child views still receive them.
            return insets;
        }

        #endregion
        #region Events

        /// <summary>
        /// Handles the LayoutChange event of the Container control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Android.Views.View.LayoutChangeEventArgs" /> instance containing the event data.</param>
        private void Container_LayoutChange( object sender, Android.Views.View.LayoutChangeEventArgs e )
        {
            // Container view must request insets.
            // Otherwise, setting safe area padding will have no effect.
            Container.RequestApplyInsets();
        }

        #endregion

        /// <summary>
        /// Provides a mechanism to listen to the ApplyWindowInsets event for Android Views.
        /// </summary>
        private class ApplyWindowInsetsListener : Java.Lang.Object, Android.Views.View.IOnApplyWindowInsetsListener
        {
            #region Fields

            /// <summary>
            /// The safe area padding effect
            /// </summary>
            private SafeAreaPaddingEffect _effect;

            #endregion

            /// <summary>
            /// Initializes a new instance of the <see cref="ApplyWindowInsetsListener"/> class.
            /// </summary>
            /// <param name="effect">The safe area padding effect.</param>
            public ApplyWindowInsetsListener( SafeAreaPaddingEffect effect )
            {
                _effect = effect;
            }

            #region Methods

            /// <inheritdoc />
            protected override void Dispose( bool disposing )
            {
                // After disposal a late callback throws inside the try below and the insets pass
                // through unchanged.
                _effect = null;
                base.Dispose( disposing );
            }

            /// <inheritdoc />
            public WindowInsets OnApplyWindowInsets( Android.Views.View v, WindowInsets insets )
            {
                try
                {
                    insets = _effect.ApplyWindowInsets( insets );
                }
                // Catch any exception here so it doesn't crash the app.
                catch { }

                return insets;
            }

            #endregion
        }
    }
}
