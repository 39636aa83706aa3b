/*
 * Strips the Android date picker's native background and padding when the view is created and
 * again whenever the Background property is mapped, so the field draws no box or underline of its
 * own.
 */
using global::Android.Graphics.Drawables;

using Microsoft.Maui;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Handlers;

namespace IxroVo.Handlers
{
    public class BorderlessDatePickerHandler : Microsoft.Maui.Handlers.DatePickerHandler
    {
        protected override Microsoft.Maui.Platform.MauiDatePicker CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();
            platformView.Background = (Drawable) null;
            // Zero padding lets the text sit flush with the control's bounds.
            platformView.SetPadding(0, 0, 0, 0);

            return platformView;
        }

        private void PlatformMapBackground()
        {
            PlatformView.Background = (Drawable)null;
            PlatformView.SetPadding(0, 0, 0, 0);
        }

        private static void MapEmptyBackground(IDatePickerHandler handler, Microsoft.Maui.IDatePicker datePicker)
        {
            ((BorderlessDatePickerHandler)handler).PlatformMapBackground();
        }

        /// <summary>
        /// Inherits every MAUI date picker mapping and replaces only Background, so a Background
        /// set on the view is never applied and the native background is cleared instead.
        /// </summary>
        public static IPropertyMapper<Microsoft.Maui.IDatePicker, IDatePickerHandler> BorderlessDatePickerMapper = new Microsoft.Maui.PropertyMapper<Microsoft.Maui.IDatePicker, IDatePickerHandler>(Microsoft.Maui.Handlers.DatePickerHandler.Mapper)
        {
            [nameof(Microsoft.Maui.Controls.VisualElement.Background)] = MapEmptyBackground
        };

        public BorderlessDatePickerHandler() : base(BorderlessDatePickerMapper)
        {
        }
    }
}
