/*
 * Shows a preview as a fixed bitmap. The bitmap becomes the frame's background, and the frame
 * sizes itself to the bitmap's intrinsic pixel size whatever the parent allows.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using IxroVo.Cms;
using static Android.Graphics.Paint;

using Math = System.Math;

using RockColor = Microsoft.Maui.Graphics.Color;

namespace IxroVo.Droid.ContextMenu
{
    class ContextMenuSnapshotPreview : ContextMenuPreview
    {
        public ContextMenuSnapshotPreview(Context context, Bitmap bitmap, Preview preview) :
            base(context, preview)
        {
            this.Background = new BitmapDrawable(context.Resources, bitmap);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Replaces the size chosen by the base pass, so the bitmap is never stretched. The
            // base pass still runs, so any template child gets measured.
            this.SetMeasuredDimension(Background.IntrinsicWidth, Background.IntrinsicHeight);
        }
    }

}
