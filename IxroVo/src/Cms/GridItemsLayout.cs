/*
 * Places item views in a MAUI Grid, turning each item index into a cell from Span and Orientation.
 * CreateLayoutView builds the grid, binds its column and row spacing to the two spacing
 * properties, and keeps it in _grid. The add, remove and clear overrides work on whichever grid
 * view they are given. When Span or Orientation changes, ReLayoutGrid reads the stored grid's
 * children back in their old order, clears the grid, and re-adds them at cells computed from the
 * new values. It does nothing until CreateLayoutView has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    public class GridItemsLayout : ItemsLayout
    {
        Grid _grid;
        // Orientation under which the cells of _grid were last assigned.
        ItemsLayoutOrientation _gridOrientation;

        /// <summary>
        /// Negative spacing fails validateValue; the default is 0.
        /// </summary>
        public static readonly BindableProperty HorizontalItemSpacingProperty =
            BindableProperty.Create(nameof(HorizontalItemSpacing), typeof(double), typeof(GridItemsLayout), 0.0, validateValue: (bindable, value) => (double)value >= 0);

        public static readonly BindableProperty VerticalItemSpacingProperty =
            BindableProperty.Create(nameof(VerticalItemSpacing), typeof(double), typeof(GridItemsLayout), 0.0, validateValue: (bindable, value) => (double)value >= 0);

        /// <summary>
        /// Span must be at least 1, which keeps the division and modulo in GetGridLocation from
        /// using zero.
        /// </summary>
        public static readonly BindableProperty SpanProperty =
            BindableProperty.Create(nameof(Span), typeof(int), typeof(GridItemsLayout), 1, validateValue: (bindable, value) => (int)value >= 1);

        public double HorizontalItemSpacing
        { 
            get => (double)GetValue(HorizontalItemSpacingProperty); 
            set => SetValue(HorizontalItemSpacingProperty, value);
        }

        public double VerticalItemSpacing
        {
            get => (double)GetValue(VerticalItemSpacingProperty);
            set => SetValue(VerticalItemSpacingProperty, value);
        }

        public int Span
        {
            get => (int)GetValue(SpanProperty); 
            set => SetValue(SpanProperty, value); 
        }
        public override void AddItemView(View layoutView, int itemIndex, View view)
        {
            // For example, with vertical orientation and Span 3, index 7 lands in row 2, column 1.
            GetGridLocation(itemIndex, out var column, out var row);
            ((Grid)layoutView).Add(view, column, row);
        }

        public override void RemoveItemView(View layoutView, int itemIndex)
        {
            var grid = ((Grid)layoutView);
            // Searches for a child whose row and column match the cell the index maps to; only the
            // first match is removed.
            GetGridLocation(itemIndex, out var column, out var row);

            for (var i = 0; i < grid.Children.Count; i++)
            {
                if (column == grid.GetColumn(grid.Children[i]) && row == grid.GetRow(grid.Children[i]))
                {
                    grid.Children.RemoveAt(i);
                    break;
                }
            }
        }

        public override void ClearItemViews(View layoutView)
        {
            ((Grid)layoutView).Children.Clear();
        }

        public override View CreateLayoutView()
        {
            _grid = new Grid();
            _gridOrientation = this.Orientation;
            // With these bindings, later changes to the spacing properties reach the grid without
            // a relayout.
            _grid.SetBinding(Grid.ColumnSpacingProperty, new Binding(nameof(HorizontalItemSpacing), source: this));
            _grid.SetBinding(Grid.RowSpacingProperty, new Binding(nameof(VerticalItemSpacing), source: this));

            return _grid;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only Span and Orientation change where items sit, so only they trigger a relayout.
            if (propertyName == nameof(Span) || propertyName == nameof(Orientation))
            {
                ReLayoutGrid();
            }
        }

        void ReLayoutGrid()
        {
            if (_grid is null)
            {
                return;
            }

            List<IView> items;
            // Sorting by the orientation the cells were assigned under recovers item order: row by
            // row for vertical, column by column for horizontal. Orientation may already hold the
            // new value here, which is why _gridOrientation is read instead.
            if (_gridOrientation == ItemsLayoutOrientation.Vertical)
            {
                items = _grid.Children
                                       .OrderBy(v => _grid.GetRow(v))
                                       .ThenBy(v => _grid.GetColumn(v))
                                       .ToList();
            }
            else
            {
                items = _grid.Children
                                       .OrderBy(v => _grid.GetColumn(v))
                                       .ThenBy(v => _grid.GetRow(v))
                                       .ToList();
            }

            _grid.Children.Clear();
            // Recorded so the next relayout sorts by the orientation used for the cells added
            // below.
            _gridOrientation = this.Orientation;
            // Clears the definitions so none from the old shape carry over.
            _grid.RowDefinitions.Clear();
            _grid.ColumnDefinitions.Clear();

            for (var i = 0; i < items.Count; i++)
            {
                GetGridLocation(i, out var column, out var row);
                _grid.Add(items[i], column, row);
            }
        }

        void GetGridLocation(int itemIndex, out int column, out int row)
        {
            if (this.Orientation == ItemsLayoutOrientation.Horizontal)
            {
                // Horizontal fills each column before moving to the next; index 5 with Span 2
                // gives column 2, row 1.
                column = (int)Math.Floor((double)itemIndex / (double)Span);
                row = itemIndex % Span;
            }
            else
            {
                // Vertical fills each row before moving to the next; index 4 with Span 3 gives row
                // 1, column 1.
                row = (int)Math.Floor((double)itemIndex / (double)Span);
                column = itemIndex % Span;
            }
        }
    }
}
