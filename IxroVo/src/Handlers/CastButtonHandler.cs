/*
 * Supplies a Cast route button for MediaCastButton. CreatePlatformView builds a
 * TintableMediaRouteButton, tints its icon white and registers it through CastButtonFactory. The
 * nested button remembers its tint color and reapplies it to every remote indicator drawable it
 * receives, so the icon keeps its tint when the drawable is replaced.
 */
using Android.Content;
using Android.Gms.Cast.Framework;
using Android.Graphics.Drawables;

using AndroidX.MediaRouter.App;

using Microsoft.Maui;
using Microsoft.Maui.Handlers;

using IxroVo.Cms;

namespace IxroVo.Handlers
{
    public class CastButtonHandler : ViewHandler<MediaCastButton, MediaRouteButton>
    {
        protected MediaRouteButton GetPlatformView()
        {
            var button = new TintableMediaRouteButton(Context);
            button.SetPadding(0, 0, 0, 0);
            button.SetTint(Android.Graphics.Color.White);
            // Registration comes after tinting; the stored tint is reapplied to any drawable the
            // button is given later.
            CastButtonFactory.SetUpMediaRouteButton(Context, button);

            return button;
        }

        public CastButtonHandler() : base(Mapper)
        {
        }

        protected override MediaRouteButton CreatePlatformView()
        {
            return GetPlatformView();
        }

        public static PropertyMapper<MediaCastButton, CastButtonHandler> Mapper = new PropertyMapper<MediaCastButton, CastButtonHandler>(ViewHandler.ViewMapper);

        public class TintableMediaRouteButton : MediaRouteButton
        {
            private Drawable _remoteIndicatorDrawable;

            private Android.Graphics.Color _tintColor;

            public TintableMediaRouteButton(Context context) : base(context)
            {
                // Reads the remote indicator drawable from the MediaRouteButton styled attributes,
                // then recycles the attribute array once the drawable has been taken.
                var attributes = Context.ObtainStyledAttributes(null, _Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.MediaRouteButton, 2130969430, 0);
                var drawable = attributes.GetDrawable(2);
                attributes.Recycle();

                drawable.SetState(GetDrawableState());
                SetRemoteIndicatorDrawable(drawable);
            }

            public override void SetRemoteIndicatorDrawable(Drawable drawable)
            {
                _remoteIndicatorDrawable = drawable;

                // A default color, with all channels zero, counts as no tint. The constructor's
                // drawable is therefore left untinted until SetTint runs.
                if (_tintColor != default(Android.Graphics.Color))
                {
                    _remoteIndicatorDrawable.SetTint(_tintColor.ToArgb());
                }

                base.SetRemoteIndicatorDrawable(drawable);
            }

            public void SetTint(Android.Graphics.Color color)
            {
                _tintColor = color;
                _remoteIndicatorDrawable?.SetTint(color.ToArgb());
            }
        }
    }
}
