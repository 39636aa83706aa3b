/*
 * Builds the Android view for a page so that, when the page is a RockPage carrying an
 * AdminOverlayEffect, each touch dispatched into the page reaches that effect's platform side
 * before normal dispatch. CreatePlatformView looks the effect up once and hands it to the private
 * view group, which keeps it for its lifetime.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Views;

using Microsoft.Maui.Platform;

using IxroVo.Cms;
using IxroVo.UI.Effects;

namespace IxroVo.Droid.Handlers
{
    public class PageHandler : Microsoft.Maui.Handlers.PageHandler
    {
        protected override ContentViewGroup CreatePlatformView()
        {
            if ( VirtualView == null )
            {
                throw new InvalidOperationException( $"{nameof( VirtualView )} must be set to create a {nameof( ContentViewGroup )}" );
            }

            AdminOverlayEffect effect = null;

            if ( VirtualView is RockPage rockPage )
            {
                // The first AdminOverlayEffect in the page's effects, or null when it has none.
                effect = rockPage.Effects.FirstOrDefault( e => e is AdminOverlayEffect ) as AdminOverlayEffect;
            }

            var viewGroup = new PageContentViewGroup( Context, effect )
            {
                CrossPlatformLayout = VirtualView
            };

            // Lets child content draw past the page bounds instead of being cut off at the edge.
            viewGroup.SetClipChildren( false );

            return viewGroup;
        }

        private class PageContentViewGroup : ContentViewGroup
        {
            private AdminOverlayEffect _effect;

            public PageContentViewGroup( Context context ) : base( context )
            {
            }

            public PageContentViewGroup( Context context, AdminOverlayEffect effect ) : base( context )
            {
                _effect = effect;
            }

            public override bool DispatchTouchEvent( MotionEvent e )
            {
                // Runs before base dispatch, so the effect sees events even when a child later
                // consumes them.
                _effect?.PlatformEffect.InvokePlatformTouchEvent( e );

                return base.DispatchTouchEvent( e );
            }
        }
    }
}
