/*
 * A preview variant that adds nothing of its own. Its templated content, elevation and outline all
 * come from ContextMenuPreview, with no bitmap background or custom measuring.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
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
    class ContextMenuTemplatedPreview : ContextMenuPreview
    {
        public ContextMenuTemplatedPreview(Context context, Preview preview) : base(context, preview)
        {
        }
    }
}
