/*
 * Renders a ContextMenuButton by building a cross-platform StyledBorderView that holds an ellipsis
 * Icon and converting it to a native view. The border is kept in _realVirtualView, and the tint
 * and background color mappers write to it rather than to the native view. Because the border is
 * created in CreatePlatformView, those mappers depend on it having run first. Each measure also
 * reshapes the border into a pill.
 */
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using IxroVo.Cms;
using IxroVo.UI.Views;

namespace IxroVo.Handlers
{
    public class ContextMenuButtonHandler : ViewHandler<UI.Views.ContextMenuButton, Android.Views.View>
    {
        /// <summary>
        /// Set in GetPlatformView; this is the cross-platform border that mapped properties are
        /// written to.
        /// </summary>
        private StyledBorderView _realVirtualView;

        protected override Android.Views.View CreatePlatformView()
        {
            return GetPlatformView();
        }

        public static PropertyMapper<UI.Views.ContextMenuButton, ContextMenuButtonHandler> Mapper = new PropertyMapper<UI.Views.ContextMenuButton, ContextMenuButtonHandler>(ViewHandler.ViewMapper)
        {
            [ContextMenuButton.TintColorProperty.PropertyName] = MapTintColorProperty,
            [ContextMenuButton.BackgroundColorProperty.PropertyName] = MapBackgroundColorProperty
        };

        public static void MapBackgroundColorProperty(ContextMenuButtonHandler handler, UI.Views.ContextMenuButton view)
        {
            handler._realVirtualView.BackgroundColor = view.BackgroundColor;
        }


        // Maps the handler property name to this method
        public static void MapTintColorProperty(ContextMenuButtonHandler handler, UI.Views.ContextMenuButton view)
        {
            handler.PlatformMapTintColor();
        }

        private void PlatformMapTintColor()
        {
            // The tint is applied only when the content is an Icon; other content is left
            // unchanged.
            if (_realVirtualView.Content is Icon icon)
            {
                icon.TextColor = this.VirtualView.TintColor;
            }
        }

        public override Microsoft.Maui.Graphics.Size GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            var size = base.GetDesiredSize(widthConstraint, heightConstraint);

            // A corner radius of half the measured height fully rounds both ends, e.g. a height of
            // 36 gives a radius of 18. A zero height leaves the current shape in place.
            if (size.Height > 0)
            {
                _realVirtualView.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle()
                {
                    CornerRadius = new Microsoft.Maui.CornerRadius(size.Height / 2)
                };
            }

            return size;
        }

        private Android.Views.View GetPlatformView()
        {
            var border = new StyledBorderView();

            var icon = new Icon
            {
                IconClass = "fa fa-ellipsis-h",
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center
            };

            border.Content = icon;

            _realVirtualView = border;

            // ToPlatform uses the handler's MauiContext to create the native view for the border
            // and its icon.
            return border.ToPlatform(MauiContext);
        }

        public ContextMenuButtonHandler() : base(Mapper)
        {
        }
    }
}
