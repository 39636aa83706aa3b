/*
 * Gives the rendered view a camera distance scaled by screen density, which controls the
 * perspective used when the view is rotated in 3D.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;

namespace IxroVo.Droid.Renderers
{
    public class FlipViewRenderer : ViewRenderer
    {
        public FlipViewRenderer(Context context)
            : base(context)
        {

        }

        protected override void SetContentDescription()
        {
            base.SetContentDescription();

            // At density 3, the distance passed is 3 × 2600 = 7800.
            int cameraDistance = 2600;

            ((IVisualElementRenderer)this).View.SetCameraDistance(Context.Resources.DisplayMetrics.Density * cameraDistance);

        }

    }
}
