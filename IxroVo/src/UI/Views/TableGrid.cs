using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Lays children out in equal-width columns, with each row as tall as its tallest single-row
    /// child. Row, column and span values live in attached properties read through the static
    /// getters below.
    /// </summary>
    public class TableGrid : Layout
    {
        // A child view's row property
        public static readonly BindableProperty RowProperty =
            BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0,
                                            validateValue: (bindable, value) => (int)value >= 0);

        // A child view's row span property
        public static readonly BindableProperty RowSpanProperty =
            BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1,
                                            validateValue: (bindable, value) => (int)value >= 1);

        // A child view's column property
        public static readonly BindableProperty ColumnProperty =
            BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0,
                                            validateValue: (bindable, value) => (int)value >= 0);

        // A child view's column span property
        public static readonly BindableProperty ColumnSpanProperty =
            BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1,
                                            validateValue: (bindable, value) => (int)value >= 1);

        // The layout's top level children
        public TableChildren Children { get; private set; }

        /// <summary>
        /// Added only between adjacent columns, never before the first or after the last.
        /// </summary>
        public double ColumnSpacing { get; set; } = 6;

        /// <summary>
        /// Added only between rows that hold at least one measured child.
        /// </summary>
        public double RowSpacing { get; set; } = 6;

        public TableGrid()
        {
            // Initalize the public children interface
            Children = new TableChildren( this, base.Children );
        }

        /// <summary>
        /// Only the width constraint shapes the result, because children are measured with
        /// unbounded height. Every rectangle returned is relative to the layout's top-left corner.
        /// </summary>
        private LayoutSpec CalculateLayout( double widthConstraint, double heightConstraint )
        {
            // Create a list of views and positions.
            var views = Children
                    .Select( c => new { View = c, Column = GetColumn( c ), Row = GetRow( c ), ColSpan = GetColumnSpan( c ), RowSpan = GetRowSpan( c ) } )
                    .OrderBy( c => c.Row )
                    .ThenBy( c => c.Column );

            // An empty layout takes no space and has no positions.
            if ( !views.Any() )
            {
                return new LayoutSpec( 0, 0, new Dictionary<View, Rect>() );
            }

            // First, determine how many columns there are
            var columnCount = views.Select( c => c.Column + c.ColSpan ).Max();

            // Now that we have the column count, we can determine the width of each one if we know the width constraint
            var columnWidth = double.IsInfinity( widthConstraint ) ? double.PositiveInfinity : ( widthConstraint - ( ColumnSpacing * ( columnCount - 1 ) ) ) / columnCount;

            // Calculate the measured size for children that fit within a column
            double largestSizeRequest = 0;
            // Dictionary.Add throws on a duplicate key, so each view may appear only once among
            // the children.
            var measurements = new Dictionary<View, Size>();
            // Only rows that hold a row-span-1 child get an entry here. Rows with no entry are
            // skipped when stacking and when summing the height.
            var rowHeights = new Dictionary<int, double>();

            // Only row-span-1 views are measured. They decide the row heights and, when the width
            // is unbounded, the column width.
            foreach ( var view in views.Where( c => c.RowSpan == 1 ) )
            {
                // If the width is set to a multi-column width, then spacing must also be taken into account.
                var singleUnitMeasurement = view.ColSpan == 1 || double.IsInfinity( columnWidth ) ? columnWidth : ( ( columnWidth * view.ColSpan ) + ( ColumnSpacing * ( view.ColSpan - 1 ) ) );
                // Unbounded height lets the child report its natural height, which then sets its
                // row's height.
                var results = view.View.Measure( singleUnitMeasurement, double.PositiveInfinity );

                measurements.Add( view.View as View, results );
                // A row's height ends up as the largest measured height among its children.
                if ( !rowHeights.ContainsKey( view.Row ) || results.Height > rowHeights[view.Row] )
                {
                    rowHeights[view.Row] = results.Height;
                }

                // Keep the largest (width) value around so we have something to base the column width on in case we don't have a widthConstraint
                largestSizeRequest = Math.Max( results.Width, largestSizeRequest );
            }

            // Determine the column width
            double determinedColumnWidth = double.IsInfinity( columnWidth ) ? largestSizeRequest : columnWidth;

            // We have all the single-row views measured, we can use this to run through the list (now potentially with multi-
            // column/multi-row views) and determine their size in the context of the current layout (column width).
            var allPositions = new Dictionary<View, Rect>();
            // The column width is the constraint minus the spacing, split evenly. For example, a
            // width of 318 with 3 columns and spacing 6 gives (318 - 12) / 3 = 102, so column 2
            // starts at x = 2 * 102 + 2 * 6 = 216.
            foreach ( var view in views )
            {
                // X is easy - we already know the column position
                double x = determinedColumnWidth * view.Column + ( ColumnSpacing * view.Column );

                // Now calculate Y
                double y = 0;
                // A spanning cell also covers the gaps it crosses. For example, ColSpan 2 with
                // 102-wide columns and spacing 6 gives 210.
                double cellWidth = ( determinedColumnWidth * view.ColSpan ) + ( ColumnSpacing * ( view.ColSpan - 1 ) );
                // The cell starts at the full row height, and vertical alignment below may shrink
                // it.
                double cellHeight = rowHeights[view.Row];

                // For example, rows 0 and 1 at heights 40 and 30 with spacing 6 put row 2 at y =
                // 82. Empty row indexes add neither height nor spacing.
                for ( int i = 0; i < view.Row; i++ )
                {
                    if ( rowHeights.ContainsKey( i ) )
                    {
                        y += rowHeights[i] + RowSpacing;
                    }
                }

                // Size will be the measured size of the child view, unless alignments are set to fit
                var size = measurements[view.View as View];
                // Start, Center and End shrink the cell to the measured width and offset it inside
                // the cell. Fill keeps the full cell width. Math.Max(0, ...) stops a child wider
                // than its cell from starting left of the cell.
                switch ( ( view.View as View ).HorizontalOptions.Alignment )
                {
                    case LayoutAlignment.Start:
                        x = x;
                        cellWidth = Math.Min( cellWidth, size.Width );
                        break;
                    case LayoutAlignment.Center:
                        x = x + Math.Max( 0, ( cellWidth - size.Width ) / 2 );
                        cellWidth = Math.Min( cellWidth, size.Width );
                        break;
                    case LayoutAlignment.End:
                        x = x + Math.Max( 0, ( cellWidth - size.Width ) );
                        cellWidth = Math.Min( cellWidth, size.Width );
                        break;
                    default:
                        break;
                }

                // Fill keeps the full row height. Start falls to the default branch, which keeps y
                // and shrinks to the measured height.
                switch ( ( view.View as View ).VerticalOptions.Alignment )
                {
                    case LayoutAlignment.Fill:
                        y = y;
                        cellHeight = cellHeight;
                        break;
                    case LayoutAlignment.Center:
                        y = y + Math.Max( 0, ( cellHeight - size.Height ) / 2 );
                        cellHeight = Math.Min( cellHeight, size.Height );
                        break;
                    case LayoutAlignment.End:
                        y = y + Math.Max( 0, ( cellHeight - size.Height ) );
                        cellHeight = Math.Min( cellHeight, size.Height );
                        break;
                    default:
                        cellHeight = Math.Min( cellHeight, size.Height );
                        break;
                }

                // Create a rectangle for the position
                allPositions.Add( view.View as View, new Rect( x, y, cellWidth, cellHeight ) );
            }

            // Calculate the overall layout size: if no overall width was provided, it'll be just the sum width of all cells.
            var overallWidth = double.IsInfinity( widthConstraint ) ? determinedColumnWidth * columnCount + ColumnSpacing * ( columnCount - 1 ) : widthConstraint;

            // Height will be the sum height with spacing of the parent
            var overallHeight = rowHeights.Sum( r => r.Value ) + RowSpacing * ( rowHeights.Count - 1 );

            // With no width constraint, the width is the columns times the widest child plus the
            // gaps. The height is the row heights plus one gap per row after the first, so rows of
            // 40 and 30 with spacing 6 give 76.
            return new LayoutSpec( overallWidth, overallHeight, allPositions );
        }

        /// <summary>
        /// The IView must be a Microsoft.Maui.Controls.View, or the cast throws. The same applies
        /// to every getter and setter here.
        /// </summary>
        public static int GetColumn( IView view )
        {
            return (int)( ( View )view ).GetValue( ColumnProperty );
        }

        public static void SetColumn( IView view, int column )
        {
            ( ( View )view ).SetValue( ColumnProperty, column );
        }

        public static int GetRow( IView view )
        {
            return (int)( ( View )view ).GetValue( RowProperty );
        }

        public static void SetRow( IView view, int row )
        {
            ( ( View )view ).SetValue( RowProperty, row );
        }

        public static int GetColumnSpan( IView view )
        {
            return (int)( ( View )view ).GetValue( ColumnSpanProperty );
        }

        public static void SetColumnSpan( IView view, int span )
        {
            ( ( View )view ).SetValue( ColumnSpanProperty, span );
        }

        public static int GetRowSpan( IView view )
        {
            return (int)( ( View )view ).GetValue( RowSpanProperty );
        }

        public static void SetRowSpan( IView view, int span )
        {
            ( ( View )view ).SetValue( RowSpanProperty, span );
        }

        protected override Microsoft.Maui.Layouts.ILayoutManager CreateLayoutManager()
        {
            return new TableGridLayoutManager( this );
        }

        /// <summary>
        /// Measure computes the spec on every pass and stores it. ArrangeChildren places children
        /// from that stored spec.
        /// </summary>
        class TableGridLayoutManager : Microsoft.Maui.Layouts.LayoutManager
        {
            LayoutSpec _layoutSpec;

            protected TableGrid TableGrid => Layout as TableGrid;

            public TableGridLayoutManager( TableGrid tableGrid ) : base( tableGrid )
            {
            }

            public override Size ArrangeChildren( Rect bounds )
            {
                // An empty layout returns zero before _layoutSpec is touched.
                if ( !TableGrid.Any() )
                {
                    return Size.Zero;
                }

                var size = Size.Zero;
                foreach ( var e in _layoutSpec.Positions )
                {
                    // Stored positions are relative to the layout, so the bounds origin is added
                    // to each one.
                    var result = ( e.Key as IView ).Arrange( new Rect( bounds.X + e.Value.X,
                                                                  bounds.Y + e.Value.Y,
                                                                  e.Value.Width,
                                                                  e.Value.Height ) );
                    size.Width += result.Width;
                    size.Height += result.Height;
                }

                return size;
            }

            public override Size Measure( double widthConstraint, double heightConstraint )
            {
                _layoutSpec = TableGrid.CalculateLayout( widthConstraint, heightConstraint );

                return new SizeRequest( new Size( _layoutSpec.Width, _layoutSpec.Height ) );
            }
        }

        /// <summary>
        /// Holds the layout's overall size and each child's rectangle, relative to the layout
        /// origin.
        /// </summary>
        class LayoutSpec
        {
            public double Width { get; private set; }
            public double Height { get; private set; }
            public Dictionary<View, Rect> Positions { get; private set; }

            public LayoutSpec( double width, double height, Dictionary<View, Rect> positions )
            {
                Width = width;
                Height = height;
                Positions = positions;
            }
        }

        /// <summary>
        /// Wraps the layout's base children list. Each member that changes the list calls
        /// InvalidateMeasure so the parent measures again.
        /// </summary>
        public class TableChildren : IList<IView>
        {
            public IView this[int index] { get => _internalChildren[index]; set => _internalChildren[index] = value; }

            public int Count => _internalChildren.Count;

            public bool IsReadOnly => _internalChildren.IsReadOnly;

            readonly IList<IView> _internalChildren;
            readonly TableGrid _tableGrid;

            public TableChildren( TableGrid tableGrid, IList<IView> internalChildren )
            {
                _tableGrid = tableGrid;
                _internalChildren = internalChildren;
            }

            // Our own interface - we can gradually expand this to support multi-row views, etc. For ease of
            // Xaml conversion it honors the Grid.Row/Grid.Column conventions.
            public void Add( IView view, int column, int row )
            {
                Add( view, column, row, 1, 1 );
            }

            /// <summary>
            /// The properties are set before the view is added, so the first layout pass sees them.
            /// BindableObject.SetValue throws ArgumentException when the validateValue check fails:
            /// column or row below 0, or a span below 1.
            /// </summary>
            public void Add( IView view, int column, int row, int colSpan, int rowSpan )
            {
                // Multi-row views are not yet supported, but they could be.
                if ( rowSpan > 1 )
                {
                    throw new Exception( "Views that span multiple rows are not yet supported." );
                }

                TableGrid.SetColumn( view, column );
                TableGrid.SetRow( view, row );
                TableGrid.SetColumnSpan( view, colSpan );
                TableGrid.SetRowSpan( view, rowSpan );

                _internalChildren.Add( view );
                _tableGrid.InvalidateMeasure();
            }

            // IList<IView> implementation
            public void Add( IView item )
            {
                // A view added this way keeps the property defaults of row 0, column 0 and spans
                // of 1.
                _internalChildren.Add( item );
                _tableGrid.InvalidateMeasure();
            }

            public void Clear()
            {
                _internalChildren.Clear();
                _tableGrid.InvalidateMeasure();
            }

            public bool Contains( IView item )
            {
                return _internalChildren.Contains( item );
            }

            public void CopyTo( IView[] array, int arrayIndex )
            {
                _internalChildren.CopyTo( array, arrayIndex );
            }

            public IEnumerator<IView> GetEnumerator()
            {
                return _internalChildren.GetEnumerator();
            }

            public int IndexOf( IView item )
            {
                return _internalChildren.IndexOf( item );
            }

            public void Insert( int index, IView item )
            {
                _internalChildren.Insert( index, item );
                _tableGrid.InvalidateMeasure();
            }

            public bool Remove( IView item )
            {
                // InvalidateMeasure runs even when the item was not in the list.
                var result = _internalChildren.Remove( item );
                _tableGrid.InvalidateMeasure();
                return result;
            }

            public void RemoveAt( int index )
            {
                _internalChildren.RemoveAt( index );
                _tableGrid.InvalidateMeasure();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _internalChildren.GetEnumerator();
            }
        }
    }
}
