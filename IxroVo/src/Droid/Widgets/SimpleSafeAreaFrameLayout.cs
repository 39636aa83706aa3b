using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// A simple FameLayout that contains the proper code to insure the safe area is respected.
    /// Code in the FrameLayout is overridden to actually do this, because normally it does
    /// not for whatever reason...because that's what Android does.
    /// </summary>
    public class SimpleSafeAreaFrameLayout : FrameLayout
    {
        public SimpleSafeAreaFrameLayout( Context context ) : base( context )
        {
        }

        protected override void OnLayout( bool changed, int left, int top, int right, int bottom )
        {
            base.OnLayout( changed, left, top, right, bottom );

            // Insets are asked for again only when the bounds change, which avoids a loop of
            // layout, margin change, and layout.
            if ( changed )
            {
                RequestApplyInsets();
            }
        }

        public override Android.Views.WindowInsets OnApplyWindowInsets( Android.Views.WindowInsets insets )
        {
            for ( int i = 0; i < ChildCount; i++ )
            {
                var child = GetChildAt(i);
                var childLayoutParams = child.LayoutParameters as LayoutParams;

                if ( childLayoutParams != null )
                {
                    // Every direct child gets the full system window insets as its margins,
                    // replacing any margins it had; children whose params are not FrameLayout
                    // params are left untouched.
                    childLayoutParams.SetMargins( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop,
                        insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );
                    child.LayoutParameters = childLayoutParams;
                }
            }

            // The insets are returned unconsumed, so other views still receive them.
            return insets;
        }
    }
}
