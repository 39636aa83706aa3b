/*
 * Extends the fast button renderer so the button's enabled state is mirrored into "enabled" and
 * "disabled" CSS classes. These classes are refreshed when the renderer attaches and again
 * whenever IsEnabled changes. Reading Alpha returns the element's Opacity rather than the native
 * view's alpha. When the running application is an AppSwitcherApp, the native alpha is also set
 * from Opacity.
 */
using Android.Content;
using Android.Graphics;

using Android.Views;
using AndroidX.Core.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using pal = IxroVo.PlatformSpecific.Android;
using App = Xamarin.Forms.Application;
using NotSupportedException = System.NotSupportedException;

namespace IxroVo.Droid.Renderers
{
    public class ButtonRenderer : Xamarin.Forms.Platform.Android.FastRenderers.ButtonRenderer
    {
        #region Constructor

        public ButtonRenderer( Context context ) : base( context ) { }

        #endregion
        /// <summary>
        /// The getter always returns the Forms element's Opacity, even if the native alpha was set
        /// to something else. The setter goes straight to the native view.
        /// </summary>
        public override float Alpha
        {
            get => (float)Element.Opacity;

            set => base.Alpha = value;
        }

        #region ButtonRenderer Overrides

        protected override void OnElementChanged( ElementChangedEventArgs<Button> e )
        {
            base.OnElementChanged( e );

            if ( Control == null || Element == null )
            {
                return;
            }

            UpdateTransparency();
        }

        protected override void OnElementPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            // IsEnabled is matched by its property name string.
            if ( e.PropertyName == "IsEnabled" )
            {
                UpdateTransparency();
            }
        }

        #endregion

        private void UpdateTransparency()
        {
            // A NotSupportedException from the class update or the alpha assignment is swallowed,
            // leaving the button as it was.
            try
            {
                if ( !Element.IsEnabled )
                {
                    Element.AddCssClass( "disabled" ).RemoveCssClass( "enabled" );
                }
                else
                {
                    Element.AddCssClass( "enabled" ).RemoveCssClass( "disabled" );
                }

                // The native alpha is forced to match Opacity only under AppSwitcherApp.
                if ( App.Current is AppSwitcherApp )
                {
                    Alpha = (float)Element.Opacity;
                }
            }
            catch ( NotSupportedException )
            {

            }
        }
    }
}
