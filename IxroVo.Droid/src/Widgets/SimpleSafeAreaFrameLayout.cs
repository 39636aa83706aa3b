/*
 * Keeps a FrameLayout's children clear of system-window areas by setting each child's margins to
 * the window insets. It asks for a fresh inset pass whenever its own layout bounds change.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Simple safe area frame layout.
    /// </summary>
    public class SimpleSafeAreaFrameLayout : FrameLayout
    {
        #region Constructor

        public SimpleSafeAreaFrameLayout( Context context )
            : base( context )
        {
        }

        #endregion

        #region FrameLayout

        protected override void OnLayout( bool changed, int left, int top, int right, int bottom )
        {
            base.OnLayout( changed, left, top, right, bottom );

            // Insets are requested again only when this layout's bounds change, for example after
            // a rotation.
            if ( changed )
            {
                RequestApplyInsets();
            }
        }

        public override WindowInsets OnApplyWindowInsets( WindowInsets insets )
        {
            for ( int i = 0; i < ChildCount; i++ )
            {
                View child = GetChildAt( i );
                // Children without FrameLayout params are left untouched. The insets are returned
                // unconsumed, so they can still reach other views.
                var lp = child.LayoutParameters as FrameLayout.LayoutParams;
                if ( lp != null )
                {
                    // For example, insets of 0, 63, 0, 126 give the child a 63-pixel top margin
                    // and a 126-pixel bottom margin.
                    lp.SetMargins( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );
                    child.LayoutParameters = lp;
                }
            }

            return insets;
        }

        #endregion
    }
}
