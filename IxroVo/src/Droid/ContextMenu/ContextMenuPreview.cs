/*
 * Shows a context-menu preview as an elevated Android frame. It builds the preview's template into
 * a native child view that fills the frame. It clips itself to an outline and consumes every touch
 * it receives.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using IxroVo.Cms;
using static Android.Graphics.Paint;

using Math = System.Math;

namespace IxroVo.Droid.ContextMenu
{
    class ContextMenuPreview : FrameLayout
    {
        private Context _context;
        private Preview _preview;

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The outline provider keeps the size it was given, so a new one is made on each
                // size change to keep the clip and shadow matching the bounds. Below Lollipop no
                // outline is set.
                this.OutlineProvider = new CustomOutline(_context, w, h, _preview);
            }
        }

        public ContextMenuPreview(Context context, Preview preview) : base(context)
        {
            _context = context;
            _preview = preview;

            // Set the outline, so a shadow will be visible on some devices
            this.ClipToOutline = true;

            this.Elevation = (float)DpToPx(8);

            if (preview?.PreviewTemplate?.CreateContent() is Microsoft.Maui.Controls.View view)
            {
                view.Parent = Microsoft.Maui.Controls.Application.Current;
                var androidView = view.ToPlatform(Microsoft.Maui.Controls.Application.Current.Handler.MauiContext);

                AddView(androidView, new Android.Widget.FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Returning true marks every touch as handled, so none reach the views beneath the
            // preview.
            return true;
        }

        public static int DpToPx(int dp)
        {
            // Rounds dp times the system display density. For example, 8 dp at density 2.625 gives
            // 21 px.
            return (int)Math.Round(dp * Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }
    }
}
