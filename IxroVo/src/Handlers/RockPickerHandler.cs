using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;

using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using static Android.Views.ViewGroup;
using static Microsoft.Maui.Controls.Platform.Compatibility.ShellFlyoutTemplatedContentRenderer;

namespace IxroVo.Handlers
{
    /// <summary>
    /// Borderless picker with ability to render downward arrow at the end of content.
    /// </summary>
    public class RockPickerHandler : BorderlessPickerHandler
    {
        #region Properties

        /// <summary>
        /// Width of the drawable for the arrow when displaying picker options.
        /// </summary>
        private double _arrowDrawableWidth;

        /// <summary>
        /// Our custom property mapper.
        /// </summary>
        public static PropertyMapper<IPicker, IPickerHandler> RockPickerMapper = new PropertyMapper<IPicker, IPickerHandler>( BorderlessPickerMapper )
        {

        };

        #endregion

        #region PickerHandler

        /// <summary>
        /// Create our platform specific view.
        /// </summary>
        /// <returns>MauiPicker.</returns>
        protected override MauiPicker CreatePlatformView()
        {
            return base.CreatePlatformView();
        }

        /// <summary>
        /// Called when the control needs to be connected to our platform view.
        /// </summary>
        /// <param name="platformView">The platform view to be used.</param>
        protected override void ConnectHandler( MauiPicker platformView )
        {
            base.ConnectHandler( platformView );
        }

        /// <summary>
        /// Updates the background for our platform view.
        /// </summary>
        private void PlatformMapRockBackground()
        {
            // Setting Background replaces whatever background was mapped with the arrow drawable.
            PlatformView.Background = GetArrowDrawable();
            UpdatePadding();
        }

        /// <summary>
        /// Updates the text color for our platform view.
        /// </summary>
        private void PlatformMapRockTextColor()
        {
            // The base text color is applied first so PlatformView.CurrentTextColor is current
            // when the arrow color is derived from it.
            PickerHandler.MapTextColor( this, VirtualView );
            // The arrow is rebuilt on text color changes so its tint follows the new color.
            PlatformView.Background = GetArrowDrawable();
            // The cast requires the virtual view to be a Cms.Picker; the null check covers only a
            // null VirtualView.
            PlatformView.UpdatePlaceholderColor( ( ( Cms.Picker ) VirtualView )?.TitleColor );
            UpdatePadding();
        }

        /// <summary>
        /// Updates the internal padding on the inner content.
        /// </summary>
        private void UpdatePadding()
        {
            var left = PlatformView.PaddingLeft;
            var top = PlatformView.PaddingTop;
            var bottom = PlatformView.PaddingBottom;

            // Only the right edge changes, keeping existing left, top and bottom padding; with a
            // 24 pixel arrow the right padding is 40.
            PlatformView.SetPadding( left, top, ( int ) ( _arrowDrawableWidth + 16 ), bottom );
        }

        /// <summary>
        /// Gets the downward arrow drawable used on our inner content.
        /// </summary>
        /// <returns></returns>
        private Android.Graphics.Drawables.Drawable GetArrowDrawable()
        {
            var textColor = VirtualView.TextColor == null ? new Android.Graphics.Color( PlatformView.CurrentTextColor ) : VirtualView.TextColor.ToPlatform();
            var drawable = new Android.Graphics.Drawables.BitmapDrawable( Context.Resources, Droid.PickerArrow.GetArrowBitmap( textColor ) )
            {
                Gravity = GravityFlags.Right | GravityFlags.CenterVertical
            };
            // The arrow width is saved here for UpdatePadding, which must run after this call.
            _arrowDrawableWidth = drawable.IntrinsicWidth;

            return drawable;
        }
        
        #endregion

        #region Property Mappers

        /// <summary>
        /// Maps our background property.
        /// </summary>
        /// <param name="handler">The handler associated with this control.</param>
        /// <param name="picker">The view.</param>
        private static void MapRockBackground( IViewHandler handler, IPicker picker )
        {
            // These mappings are installed on the shared PickerHandler mapper, so other picker
            // handlers reach here too and get the default background.
            if ( handler is not RockPickerHandler pickerHandler )
            {
                if ( handler is IPickerHandler defaultHandler )
                {
                    PickerHandler.MapBackground( defaultHandler, picker );
                }

                return;
            }

            pickerHandler.PlatformMapRockBackground();
        }

        /// <summary>
        /// Maps our text color property.
        /// </summary>
        /// <param name="handler">The handler associated with this control.</param>
        /// <param name="picker">The view.</param>
        private static void MapRockTextColor( IViewHandler handler, IPicker picker )
        {
            if ( handler is not RockPickerHandler pickerHandler )
            {
                if ( handler is IPickerHandler defaultHandler )
                {
                    PickerHandler.MapTextColor( defaultHandler, picker );
                }

                return;
            }

            pickerHandler.PlatformMapRockTextColor();
        }

        /// <summary>
        /// Replaces the default Picker handler mappings with our Rock customized mappings.
        /// </summary>
        public static void Remap()
        {
            // ReplaceMapping swaps out the global Background and TextColor mappings for all
            // pickers, so this should run once before pickers are created.
            PickerHandler.Mapper.ReplaceMapping<IPicker, IPickerHandler>( nameof( IPicker.Background ), MapRockBackground );
            PickerHandler.Mapper.ReplaceMapping<IPicker, IPickerHandler>( nameof( ITextStyle.TextColor ), MapRockTextColor );
        }

        #endregion
    }
}
