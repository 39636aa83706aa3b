using System.ComponentModel;

using Android.Content;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Renderers
{
    /// <summary>
    /// Provides box rendering for the stock BoxRenderer.
    /// </summary>
    public class BoxRenderer : Xamarin.Forms.Platform.Android.BoxRenderer
    {
        public BoxRenderer( Context context )
            :base( context )
        {

        }

        protected override void OnElementChanged( ElementChangedEventArgs<BoxView> e )
        {
            base.OnElementChanged( e );

            FixAlpha();
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            //
            // In addition to the height and width causing the box to change, we also have to respond
            // when the CornerRadius changes. Since the drawable is internal, we'll just notify the base
            // renderer that the color changed which will force an update.
            //
            if ( e.PropertyName == BoxView.CornerRadiusProperty.PropertyName )
            {
                // Forwards a fake Color change so the base renderer rebuilds its drawable with the
                // new corner radius.
                base.OnElementPropertyChanged( sender, new PropertyChangedEventArgs( BoxView.ColorProperty.PropertyName ) );
            }

            if ( e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName ||
                 e.PropertyName == VisualElement.BackgroundProperty.PropertyName ||
                 e.PropertyName == BoxView.ColorProperty.PropertyName )
            {
                FixAlpha();
            }
        }

        /// <summary>
        /// Applies the colour's alpha to the drawable as a whole; this is skipped when a brush
        /// background is set or no drawable exists.
        /// </summary>
        private void FixAlpha()
        {
            if ( !Brush.IsNullOrEmpty( Element.Background ) || Background == null )
            {
                return;
            }

            Color backgroundColor = Element.Color;
            // Color takes priority, with BackgroundColor as the fallback; when both are Default
            // nothing changes.
            if ( backgroundColor == Color.Default )
            {
                backgroundColor = Element.BackgroundColor;
            }

            if ( backgroundColor == Color.Default )
            {
                return;
            }

            if ( Background is GradientStrokeDrawable drawable )
            {
                // Alpha 0..1 maps to 0..255; for example, 0.5 gives 127.
                int alpha = (int)( 255 * backgroundColor.A );
                drawable.SetAlpha( alpha );
            }
        }
    }
}
