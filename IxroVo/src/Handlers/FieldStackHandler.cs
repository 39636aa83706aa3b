/*
 * Draws a FieldStack layout's border, corner radius and background color with one GradientDrawable
 * set as the native background. Each of the five mapped properties calls UpdateDrawable, which
 * creates the drawable on first use and then reapplies every value from the view, so the order of
 * mappings does not matter. After DisconnectHandler has run, _disposed turns UpdateDrawable and
 * any further disconnects into no-ops.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using IxroVo.UI.Views;

using View = global::Android.Views.View;

namespace IxroVo.Handlers
{
    public class FieldStackHandler : LayoutHandler
    {
        /// <summary>
        /// Set on the first disconnect and never reset.
        /// </summary>
        bool _disposed;

        private global::Android.Graphics.Drawables.GradientDrawable _backgroundDrawable;

        protected override void DisconnectHandler(LayoutViewGroup platformView)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            // Disposing releases the native drawable, and nulling the field keeps later calls away
            // from the disposed object.
            if (_backgroundDrawable != null)
            {
                _backgroundDrawable.Dispose();
                _backgroundDrawable = null;
            }

            base.DisconnectHandler(platformView);
        }

        public FieldStack FieldStack => VirtualView as FieldStack;

        public FieldStackHandler() : base(FieldStackMapper)
        {
        }

        public static void MapBorderColor(FieldStackHandler handler, FieldStack fieldStack) { handler.PlatformMapBorderColor(); }
        public static void MapBorderWidth(FieldStackHandler handler, FieldStack fieldStack) { handler.PlatformMapBorderWidth(); }
        public static void MapCornerRadius(FieldStackHandler handler, FieldStack fieldStack) { handler.PlatformMapCornerRadius(); }
        public static void MapBackgroundColor(FieldStackHandler handler, FieldStack fieldStack) { handler.PlatformMapBackgroundColor(); }
        public static void MapRockBackground(FieldStackHandler handler, FieldStack fieldStack) { handler.PlatformMapBackground(); }

        /// <summary>
        /// Background maps to the same redraw as BackgroundColor; the drawable's fill comes only
        /// from BackgroundColor.
        /// </summary>
        public static IPropertyMapper<FieldStack, FieldStackHandler> FieldStackMapper = new PropertyMapper<FieldStack, FieldStackHandler>(LayoutHandler.Mapper)
        {
            ["BorderColor"] = MapBorderColor,
            ["BorderWidth"] = MapBorderWidth,
            ["CornerRadius"] = MapCornerRadius,
            ["BackgroundColor"] = MapBackgroundColor,
            ["Background"] = MapRockBackground,
        };

        private void PlatformMapBackground()
        {
            UpdateDrawable();
        }

        private void PlatformMapBackgroundColor()
        {
            UpdateDrawable();
        }

        private void PlatformMapCornerRadius()
        {
            UpdateDrawable();
        }

        private void PlatformMapBorderWidth()
        {
            UpdateDrawable();
        }

        private void PlatformMapBorderColor()
        {
            UpdateDrawable();
        }

        public void UpdateDrawable()
        {
            if (_disposed)
            {
                return;
            }

            // Created lazily on the first mapping, once PlatformView exists, and reused
            // afterwards.
            if (_backgroundDrawable == null)
            {
                _backgroundDrawable = new global::Android.Graphics.Drawables.GradientDrawable();
                PlatformView.Background = _backgroundDrawable;
            }

            // BorderWidth and CornerRadius are converted from device-independent units to pixels.
            // The width is truncated to an int, e.g. 1.5 at density 2 gives 3, and 1 at density
            // 2.75 gives 2.
            _backgroundDrawable.SetStroke((int)Context.ToPixels(FieldStack.BorderWidth), FieldStack.BorderColor.ToPlatform());
            _backgroundDrawable.SetCornerRadius(Context.ToPixels(FieldStack.CornerRadius));

            // With a null or default BackgroundColor the fill is not set, so the drawable keeps
            // whatever fill it already had.
            if (FieldStack.BackgroundColor != null && FieldStack.BackgroundColor.IsNotDefault())
                _backgroundDrawable.SetColor(FieldStack.BackgroundColor.ToPlatform());
        }
    }
}
