/*
 * Adds a view to an AbsoluteLayout and sets its layout bounds in one call, either from a rectangle
 * with optional flags or from a point with auto-sized width and height.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace IxroVo.ExtensionMethods
{
    public static class AbsoluteLayoutExtensions
    {
        public static void Add( this AbsoluteLayout absoluteLayout, IView view, Rect bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None )
        {
            if ( view == null )
            {
                throw new ArgumentNullException( nameof( view ) );
            }
            // A rectangle equal to Rect.Zero is rejected, so a zero-sized view at the origin
            // cannot be added through this overload.
            if ( bounds == Rect.Zero )
            {
                throw new ArgumentNullException( nameof( bounds ) );
            }

            absoluteLayout.Add( view );
            absoluteLayout.SetLayoutBounds( view, bounds );
            absoluteLayout.SetLayoutFlags( view, flags );
        }

        public static void Add( this AbsoluteLayout absoluteLayout, IView view, Point position )
        {
            if ( view == null )
            {
                throw new ArgumentNullException( nameof( view ) );
            }
            // A point at (0,0) counts as empty and is rejected. Flags are not set by this
            // overload.
            if ( position.IsEmpty )
            {
                throw new ArgumentNullException( nameof( position ) );
            }

            absoluteLayout.Add( view );
            absoluteLayout.SetLayoutBounds( view, new Rect( position.X, position.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
        }
    }
}
