using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A view to draw N circles (N = count) to identify a group/stack of elements
    /// with a <see cref="DotsIndicatorAdapter"/>
    /// </summary>
    public class DotsView : SKCanvasView
    {
        #region Properties

        /// <summary>
        /// A list of colors for each dot. Generated from <see cref="DotsIndicatorAdapter"/>
        /// </summary>
        public List<Color> Dots { get; set; }

        /// <summary>
        /// Computed number of dots that can fit inside the view
        /// </summary>
        protected int MaxDots { get; set; }

        /// <summary>
        /// The orientation of the elements for <see cref="DotsIndicatorAdapter"/>
        /// </summary>
        public ItemsLayoutOrientation Orientation { get; set; } = ItemsLayoutOrientation.Horizontal;

        /// <summary>
        /// The alignment of the cluster of dots in the view
        /// </summary>
        public LayoutAlignment DotAlignment { get; set; } = LayoutAlignment.Center;

        #endregion

        #region View Methods

        /// <inheritdoc/>
        protected override void OnSizeAllocated( double width, double height )
        {
            // The fit calculation works in device pixels (size times density) so it matches the
            // pixel sizes seen in OnPaintSurface.
            base.OnSizeAllocated( width, height );

            // Compute how many dots can fit inside the allocated size
            // Uses same padding as the dots (1/4 of the size)

            float viewWidth = ( float ) ( width * AppState.Current.DeviceData.Density );
            float viewHeight = ( float ) ( height * AppState.Current.DeviceData.Density );

            // Each dot's diameter is the view's cross-axis size, and the gap between dots is a
            // quarter of that.
            var diameter = ( Orientation == ItemsLayoutOrientation.Horizontal ) ? viewHeight : viewWidth;
            float availableLength, padding;

            if ( Orientation == ItemsLayoutOrientation.Vertical )
            {
                availableLength = viewHeight;
                padding = viewWidth / 4f;
            }
            else
            {
                availableLength = viewWidth;
                padding = viewHeight / 4f;
            }

            var position = 0f;
            var count = 0;

            // The loop stops on the first dot that passes the end, and the decrement after it
            // drops that dot. For example, a length of 100 with diameter 20 and padding 5 ends at
            // position 120 with count 5, which leaves 4 dots.
            while ( position < availableLength )
            {
                // Add padding if this is not the first (relies on count for check)
                position += ( count > 0 ? padding : 0 ) + diameter;
                count++;
            }
            // A length of zero leaves count at -1, which the MaxDots > 0 check while painting
            // treats as "draw nothing".
            count--;

            MaxDots = count;
        }

        /// <inheritdoc/>
        protected override void OnPaintSurface( SKPaintSurfaceEventArgs e )
        {
            SKCanvas canvas = e.Surface.Canvas;
            base.OnPaintSurface( e );

            float viewDiameter;
            float viewRadius;
            if ( Orientation == ItemsLayoutOrientation.Horizontal )
            {
                viewDiameter = e.Info.Height;
            }
            else
            {
                viewDiameter = e.Info.Width;
            }
            viewRadius = viewDiameter / 2f;
            float padding = viewDiameter / 4f;

            canvas.Clear();

            // Nothing is drawn until a size has been allocated and Dots is set.
            if ( Dots != null && Dots.Count > 0 && MaxDots > 0 )
            {
                bool needsElipses = Dots.Count > MaxDots;

                int numberOfDotsToDraw = Math.Min( Dots.Count, MaxDots );

                // The length covers every slot, including the one the chevron will use, so
                // alignment stays the same whether or not it appears.
                float totalLength = numberOfDotsToDraw * viewDiameter + ( numberOfDotsToDraw - 1 ) * padding;

                float left, top;
                if ( Orientation == ItemsLayoutOrientation.Vertical )
                {
                    left = 0;

                    if ( DotAlignment == LayoutAlignment.Start )
                    {
                        top = 0;
                    }
                    else if ( DotAlignment == LayoutAlignment.End )
                    {
                        top = e.Info.Height - totalLength;
                    }
                    else
                    {
                        top = ( e.Info.Height / 2f ) - ( totalLength / 2f );
                    }
                }
                else
                {
                    top = 0;

                    if ( DotAlignment == LayoutAlignment.Start )
                    {
                        left = 0;
                    }
                    else if ( DotAlignment == LayoutAlignment.End )
                    {
                        left = e.Info.Width - totalLength;
                    }
                    else
                    {
                        left = ( e.Info.Width / 2f ) - ( totalLength / 2f );
                    }
                }

                if ( needsElipses )
                {
                    // When the dots overflow, the last slot shows a chevron in place of a dot, so
                    // only MaxDots - 1 coloured dots are drawn.
                    numberOfDotsToDraw--;
                }

                for ( int i = 0; i < numberOfDotsToDraw; i++ )
                {
                    var paint = new SKPaint() { Color = Dots[i].ToSKColor() };
                    canvas.DrawCircle( left + viewRadius, top + viewRadius, viewRadius, paint );

                    // Increment position based on orientation using padding and radii
                    if ( Orientation == ItemsLayoutOrientation.Vertical )
                    {
                        top += padding + viewDiameter;
                    }
                    else
                    {
                        left += padding + viewDiameter;
                    }
                }

                if ( needsElipses )
                {
                    // Grey chevron
                    var paint = new SKPaint() { Color = Color.FromArgb( "#c4c4c4" ).ToSKColor() };

                    var path = new SKPath();
                    // The left and top values now point at the slot after the last dot, and the
                    // triangle fills that diameter-sized square and points along the axis of
                    // travel.
                    path.MoveTo( left, top );
                    path.LineTo( left, top + viewDiameter );
                    path.LineTo( left + viewDiameter, top + viewRadius );
                    path.Close();

                    canvas.DrawPath( path, paint );
                }
            }

            canvas.Flush();
        }

        #endregion
    }
}
