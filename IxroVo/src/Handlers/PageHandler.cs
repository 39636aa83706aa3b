/*
 * Replaces the MAUI page handler on Android so a page's root view group can pass touches to an
 * AdminOverlayEffect attached to the page. CreatePlatformView looks up the effect once and hands
 * it to a ContentViewGroup subclass, which calls the effect's platform touch hook before normal
 * dispatch. The view group also lets children draw outside its bounds.
 */
using System.Linq;

using Android.Content;
using Android.Views;

using SkiaSharp.Views.Maui.Controls;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

using NoteEditor = IxroVo.UI.Views.NoteEditor;

namespace IxroVo.Handlers
{
    public class PageHandler : Microsoft.Maui.Handlers.PageHandler
    {
        private class PageContentViewGroup : Microsoft.Maui.Platform.ContentViewGroup
        {
            private IxroVo.UI.Effects.AdminOverlayEffect _effect;

            public PageContentViewGroup( Context context ) : base( context )
            {
            }

            public PageContentViewGroup( Context context, IxroVo.UI.Effects.AdminOverlayEffect effect ) : base( context )
            {
                _effect = effect;
            }

            public override bool DispatchTouchEvent( MotionEvent e )
            {
                // The effect sees each event before the page's children and cannot consume it;
                // dispatch continues either way.
                _effect?.PlatformEffect.InvokePlatformTouchEvent( e );
                return base.DispatchTouchEvent( e );
            }
        }

        /// <inheritdoc />
        protected override ContentViewGroup CreatePlatformView()
        {
            if ( VirtualView == null )
            {
                throw new System.InvalidOperationException( $"{nameof( VirtualView )} must be set to create a ContentViewGroup" );
            }

            //
            // Check for an Admin Overlay Effect on the new page and keep track of it.
            //
            IxroVo.UI.Effects.AdminOverlayEffect adminOverlayEffect = null;

            // Only RockPage pages are searched, and the first matching effect wins; any other page
            // gets null, so no events are forwarded.
            if ( VirtualView is IxroVo.Cms.RockPage rockPage )
            {
                adminOverlayEffect = rockPage.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.AdminOverlayEffect ) as IxroVo.UI.Effects.AdminOverlayEffect;
            }

            var viewGroup = new PageContentViewGroup( Context, adminOverlayEffect ) { CrossPlatformLayout = VirtualView };
            // Children may draw beyond this view group's bounds.
            viewGroup.SetClipChildren( false ); // https://github.com/dotnet/maui/pull/7396/

            return viewGroup;
        }
    }
}
