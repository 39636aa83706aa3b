/*
 * Gives the Android picker a transparent background and no padding when it is created. It also
 * replaces the Background mapping, so any Background set on the view produces a transparent
 * drawable and tint instead.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

using Microsoft.Maui;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Handlers;

namespace IxroVo.Handlers
{
    public class BorderlessPickerHandler : PickerHandler
    {
        protected override Microsoft.Maui.Platform.MauiPicker CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();
            platformView.SetBackgroundColor(Color.Transparent);
            platformView.SetPadding(0, 0, 0, 0);

            return platformView;
        }

        private void PlatformMapEmptyBackground()
        {
            using (var backgroundDrawable = new GradientDrawable())
            {
                backgroundDrawable.SetColor(Android.Graphics.Color.Transparent);

                PlatformView.Background = backgroundDrawable;
                // A transparent tint list is set as well, so a background tint cannot color the
                // new drawable.
                PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Microsoft.Maui.Graphics.Colors.Transparent.ToAndroid());
            }
        }

        private static void MapEmptyBackground(BorderlessPickerHandler handler, UI.Views.BorderlessPicker picker)
        {
            // RockPickerHandler instances skip the transparent background and keep whatever
            // background they already have.
            if (handler is RockPickerHandler)
            {
                return;
            }

            handler.PlatformMapEmptyBackground();
        }

        /// <summary>
        /// Built on PickerHandler.Mapper, so all standard picker mappings stay and only Background
        /// is redirected.
        /// </summary>
        public static PropertyMapper<UI.Views.BorderlessPicker, BorderlessPickerHandler> BorderlessPickerMapper = new PropertyMapper<UI.Views.BorderlessPicker, BorderlessPickerHandler>(PickerHandler.Mapper)
        {
            [nameof(Microsoft.Maui.Controls.VisualElement.Background)] = MapEmptyBackground
        };

        public BorderlessPickerHandler() : base(BorderlessPickerMapper)
        {
        }
    }
}
