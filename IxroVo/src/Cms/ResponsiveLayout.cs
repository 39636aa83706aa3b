using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Layouts;

namespace IxroVo.Cms
{
    /// <summary>
    /// A layout that uses a virtual 12 column grid with support to arrange them
    /// in a responsive way.
    /// </summary>
    public class ResponsiveLayout : Layout
    {
        /// <summary>
        /// Identifies the <see cref="ColumnCount"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create( nameof( ColumnCount ),
                typeof( int ),
                typeof( ResponsiveLayout ),
                12,
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    ( ( ResponsiveLayout ) bindable ).MeasureCache.Clear();
                    ( ( ResponsiveLayout ) bindable ).InvalidateMeasure();
                } );

        /// <summary>
        /// Identifies the <see cref="ColumnSpacing"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ColumnSpacingProperty =
            BindableProperty.Create( nameof( ColumnSpacing ),
                typeof( double ),
                typeof( ResponsiveLayout ),
                6.0,
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    ( ( ResponsiveLayout ) bindable ).MeasureCache.Clear();
                    ( ( ResponsiveLayout ) bindable ).InvalidateMeasure();
                } );

        /// <summary>
        /// Identifies the <see cref="RowSpacing"/> bindable property.
        /// </summary>
        public static readonly BindableProperty RowSpacingProperty =
            BindableProperty.Create( nameof( RowSpacing ),
                typeof( double ),
                typeof( ResponsiveLayout ),
                6.0,
                BindingMode.OneWay,
                propertyChanged: ( bindable, oldValue, newValue ) =>
                {
                    ( ( ResponsiveLayout ) bindable ).MeasureCache.Clear();
                    ( ( ResponsiveLayout ) bindable ).InvalidateMeasure();
                } );

        /// <summary>
        /// Identifies the ExtraSmall attached bindable property.
        /// </summary>
        public static readonly BindableProperty ExtraSmallProperty =
            BindableProperty.CreateAttached( "ExtraSmall",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null means the value is not set at this breakpoint and defers to a smaller
                    // one. Negative values are rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the ExtraSmallOrder attached bindable property.
        /// </summary>
        public static readonly BindableProperty ExtraSmallOrderProperty =
            BindableProperty.CreateAttached( "ExtraSmallOrder",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers the order to a smaller breakpoint or to the child's index.
                    // Negative values are rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the Small attached bindable property.
        /// </summary>
        public static readonly BindableProperty SmallProperty =
            BindableProperty.CreateAttached( "Small",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the extra small value. Negative values are rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the SmallOrder attached bindable property.
        /// </summary>
        public static readonly BindableProperty SmallOrderProperty =
            BindableProperty.CreateAttached( "SmallOrder",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the extra small order. Negative values are rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the Medium attached bindable property.
        /// </summary>
        public static readonly BindableProperty MediumProperty =
            BindableProperty.CreateAttached( "Medium",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the small value, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the MediumOrder attached bindable property.
        /// </summary>
        public static readonly BindableProperty MediumOrderProperty =
            BindableProperty.CreateAttached( "MediumOrder",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the small order, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the Large attached bindable property.
        /// </summary>
        public static readonly BindableProperty LargeProperty =
            BindableProperty.CreateAttached( "Large",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the medium value, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the LargeOrder attached bindable property.
        /// </summary>
        public static readonly BindableProperty LargeOrderProperty =
            BindableProperty.CreateAttached( "LargeOrder",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the medium order, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the ExtraLarge attached bindable property.
        /// </summary>
        public static readonly BindableProperty ExtraLargeProperty =
            BindableProperty.CreateAttached( "ExtraLarge",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the large value, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <summary>
        /// Identifies the ExtraLargeOrder attached bindable property.
        /// </summary>
        public static readonly BindableProperty ExtraLargeOrderProperty =
            BindableProperty.CreateAttached( "ExtraLargeOrder",
                typeof( int? ),
                typeof( ResponsiveLayout ),
                null,
                validateValue: ( bindable, value ) =>
                {
                    // Null defers to the large order, then to smaller ones. Negative values are
                    // rejected.
                    return value == null || ( int ) value >= 0;
                } );

        /// <inheritdoc cref="ColumnCountProperty"/>
        public int ColumnCount
        {
            get => ( int ) GetValue( ColumnCountProperty );
            set => SetValue( ColumnCountProperty, value );
        }

        /// <inheritdoc cref="ColumnSpacingProperty"/>
        public double ColumnSpacing
        {
            get => ( double ) GetValue( ColumnSpacingProperty );
            set => SetValue( ColumnSpacingProperty, value );
        }

        /// <inheritdoc cref="RowSpacingProperty"/>
        public double RowSpacing
        {
            get => ( double ) GetValue( RowSpacingProperty );
            set => SetValue( RowSpacingProperty, value );
        }

        /// <summary>
        /// The currently active break point for this layout.
        /// </summary>
        protected ResponsiveBreakpoint Breakpoint { get; private set; }

        /// <summary>
        /// Gets the small breakpoint in points.
        /// </summary>
        /// <value>The small breakpoint set in points.</value>
        protected double SmallBreakpoint { get; } = 576;

        /// <summary>
        /// Gets the medium breakpoint in points.
        /// </summary>
        /// <value>The medium breakpoint set in points.</value>
        protected double MediumBreakpoint { get; } = 720;

        /// <summary>
        /// Gets the large breakpoint in points.
        /// </summary>
        /// <value>The large breakpoint set in points.</value>
        protected double LargeBreakpoint { get; } = 992;

        /// <summary>
        /// Gets the extra large breakpoint in points.
        /// </summary>
        /// <value>The extra large breakpoint set in points.</value>
        protected double ExtraLargeBreakpoint { get; } = 1200;

        /// <summary>
        /// A cached layout. This is used to quickly calculate the layout between a
        /// given width constraint without needing to do all the measuring over and
        /// over again.
        /// </summary>
        protected class CachedLayout
        {
            /// <summary>
            /// The total height that the container should be.
            /// </summary>
            public double Height { get; set; }

            /// <summary>
            /// All the controls and the precise bounds they will be arranged at.
            /// </summary>
            /// <value>A dictionary where the key is the control and the value is the bounds.</value>
            public Dictionary<IView, Rect> ViewLocations { get; } = new Dictionary<IView, Rect>();
        }

        /// <summary>
        /// Cached calculations for the layout. The key is the width constraint
        /// and the value is the cached layout data.
        /// </summary>
        private readonly Dictionary<double, CachedLayout> _measureCache = new Dictionary<double, CachedLayout>();

        /// <summary>
        /// Gets the measure cache.
        /// </summary>
        /// <value>The measure cache.</value>
        protected Dictionary<double, CachedLayout> MeasureCache
        {
            get
            {
                // The same dictionary instance is always returned, so clearing it here affects the
                // layout manager immediately.
                return _measureCache;
            }
        }

        /// <summary>
        /// Custom layout manager for our responsive layout. This is used by MAUI internals
        /// and shouldn't be referenced directly in our code.
        /// </summary>
        protected class ResponsiveLayoutManager : ILayoutManager
        {
            /// <summary>
            /// Gets the target layout that will be measured and arranged.
            /// </summary>
            /// <value>The target layout that will be measured and arranged.</value>
            private ResponsiveLayout Layout { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ResponsiveLayoutManager"/> class.
            /// </summary>
            /// <param name="layout">The layout that will be modified by the layout manager.</param>
            public ResponsiveLayoutManager( ResponsiveLayout layout )
            {
                Layout = layout;
            }

            /// <see cref="ILayoutManager.ArrangeChildren(Rect)"/>
            public Size ArrangeChildren( Rect bounds )
            {
                // Entries are keyed by the exact double width, so arranging at a width that
                // differs even slightly from the measured one builds and stores a separate layout.
                if ( !Layout.MeasureCache.ContainsKey( bounds.Width ) )
                {
                    // We should only ever do this if we get called without going
                    // through our Measure function. That happens if trying to
                    // resize with auto-sizing enabled.
                    Layout.MeasureCache.Add( bounds.Width, Layout.CalculateCachedLayout( bounds.Width ) );
                }

                // An entry for this width is guaranteed to exist here by the check above.
                var measuredLayout = Layout.MeasureCache[bounds.Width];

                foreach ( var view in measuredLayout.ViewLocations )
                {
                    // Re-arrange each control using the calculated bounds.
                    view.Key.Arrange( view.Value );
                }

                // The width is echoed from the bounds, and the height always comes from the cached
                // layout, whatever height the bounds offered.
                return new Size( bounds.Width, measuredLayout.Height );
            }

            /// <see cref="ILayoutManager.Measure(double, double)" />
            public Size Measure( double widthConstraint, double heightConstraint )
            {
                // Returning zero for an unbounded width keeps infinity out of the column-width
                // division and out of the cache keys.
                if ( double.IsInfinity( widthConstraint ) )
                {
                    // This seems to happen when we are being measured to calculate
                    // the autosize bounds, but we don't actually care about that.
                    // So just return a size of zero until we get called again with
                    // a real width constraint.
                    return new SizeRequest( new Size( 0, 0 ) );
                }

                if ( !Layout.MeasureCache.ContainsKey( widthConstraint ) )
                {
                    // The layout is computed once per distinct width. Later Measure and Arrange
                    // calls at that width reuse it until a child, the breakpoint or the cache is
                    // cleared.
                    Layout.MeasureCache.Add( widthConstraint, Layout.CalculateCachedLayout( widthConstraint ) );
                }

                var measuredLayout = Layout.MeasureCache[widthConstraint];
                // The layout always asks for the full width it was offered; only the height
                // depends on the content.
                var desiredSize = new Size( widthConstraint, measuredLayout.Height );

                // DesiredSize is set here directly because this manager replaces the default
                // measuring that would otherwise record it.
                Layout.DesiredSize = desiredSize;

                return new SizeRequest( desiredSize );
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponsiveLayout"/> class.
        /// </summary>
        public ResponsiveLayout()
        {
            // The breakpoint is computed before subscribing so the first measure already uses the
            // right breakpoint for the current width.
            UpdateBreakpoint();

            // Request notification when our app state property changes so we check
            // the screen size.
            AppState.Current.PropertyChanged += AppState_PropertyChanged;

            // A child whose size changed (e.g. its text grew) invalidates this layout's measure,
            // and then the cached row heights are stale at every width.
            MeasureInvalidated += ( sender, e ) => MeasureCache.Clear();
        }

        /// <inheritdoc/>
        protected override void OnChildAdded( Element child )
        {
            base.OnChildAdded( child );

            // Adding a child changes the rows and orders for every width, so all cached layouts
            // are discarded.
            MeasureCache.Clear();
        }

        /// <inheritdoc/>
        protected override void OnChildRemoved( Element child, int oldLogicalIndex )
        {
            base.OnChildRemoved( child, oldLogicalIndex );

            // Removing a child shifts the Children indices used as default orders, so every cached
            // layout is stale.
            MeasureCache.Clear();
        }

        /// <summary>
        /// Calculate the current breakpoint that should be used for this container.
        /// </summary>
        protected void UpdateBreakpoint()
        {
            var newBreakpoint = ResponsiveBreakpoint.ExtraSmall;
            // The owning page's width is preferred. The device width is used only when no page is
            // found, such as before the layout is attached.
            var width = this.GetXamPage()?.Width ?? AppState.Current.DeviceData.Width;

            // The thresholds are checked from largest to smallest, and each one is inclusive. For
            // example, a width of 720 selects Medium, and 719 selects Small.
            if ( width >= ExtraLargeBreakpoint )
            {
                newBreakpoint = ResponsiveBreakpoint.ExtraLarge;
            }
            else if ( width >= LargeBreakpoint )
            {
                newBreakpoint = ResponsiveBreakpoint.Large;
            }
            else if ( width >= MediumBreakpoint )
            {
                newBreakpoint = ResponsiveBreakpoint.Medium;
            }
            else if ( width >= SmallBreakpoint )
            {
                newBreakpoint = ResponsiveBreakpoint.Small;
            }

            // This only acts on a real change, so repeated device notifications at the same size
            // keep the cache and avoid a relayout.
            if ( newBreakpoint != Breakpoint )
            {
                OnPropertyChanging( nameof( Breakpoint ) );
                Breakpoint = newBreakpoint;
                OnPropertyChanged( nameof( Breakpoint ) );
                // The cache must be cleared before InvalidateMeasure. Otherwise the next Measure
                // at the same width would find an entry built with the old breakpoint's column
                // counts and orders.
                MeasureCache.Clear();
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets the column count for the specified view.
        /// </summary>
        /// <param name="view">The view to get the column count from.</param>
        /// <returns>The column count for the view or <c>0</c> if the view isn't a <see cref="BindableObject"/>.</returns>
        protected int GetColumnCountForView( IView view )
        {
            // A view that is not a BindableObject spans zero columns. It always fits in the
            // current row and is arranged with zero width.
            if ( view is not BindableObject bo )
            {
                return 0;
            }

            // A ResponsiveColumn supplies its own properties, and the attached properties on it
            // are not read.
            if ( view is ResponsiveColumn column )
            {
                switch ( Breakpoint )
                {
                    case ResponsiveBreakpoint.ExtraSmall:
                        // An unset value falls back to the next smaller breakpoint, and finally to
                        // a full-width span. For example, at Large with only Small = 6 set, the
                        // view spans 6 columns.
                        return column.ExtraSmall ?? ColumnCount;

                    case ResponsiveBreakpoint.Small:
                        return column.Small
                            ?? column.ExtraSmall
                            ?? ColumnCount;

                    case ResponsiveBreakpoint.Medium:
                        return column.Medium
                            ?? column.Small
                            ?? column.ExtraSmall
                            ?? ColumnCount;

                    case ResponsiveBreakpoint.Large:
                        return column.Large
                            ?? column.Medium
                            ?? column.Small
                            ?? column.ExtraSmall
                            ?? ColumnCount;

                    case ResponsiveBreakpoint.ExtraLarge:
                        return column.ExtraLarge
                            ?? column.Large
                            ?? column.Medium
                            ?? column.Small
                            ?? column.ExtraSmall
                            ?? ColumnCount;

                    default:
                        return ColumnCount;
                }
            }

            // Any other bindable view uses the attached properties, with the same fallback toward
            // smaller breakpoints.
            switch ( Breakpoint )
            {
                case ResponsiveBreakpoint.ExtraSmall:
                    return GetExtraSmall( bo ) ?? ColumnCount;

                case ResponsiveBreakpoint.Small:
                    return GetSmall( bo )
                        ?? GetExtraSmall( bo )
                        ?? ColumnCount;

                case ResponsiveBreakpoint.Medium:
                    return GetMedium( bo )
                        ?? GetSmall( bo )
                        ?? GetExtraSmall( bo )
                        ?? ColumnCount;

                case ResponsiveBreakpoint.Large:
                    return GetLarge( bo )
                        ?? GetMedium( bo )
                        ?? GetSmall( bo )
                        ?? GetExtraSmall( bo )
                        ?? ColumnCount;

                case ResponsiveBreakpoint.ExtraLarge:
                    return GetExtraLarge( bo )
                        ?? GetLarge( bo )
                        ?? GetMedium( bo )
                        ?? GetSmall( bo )
                        ?? GetExtraSmall( bo )
                        ?? ColumnCount;

                default:
                    // An unknown breakpoint value makes the view span the full row.
                    return ColumnCount;
            }
        }

        /// <summary>
        /// Gets the column order for the specified view. This allows a
        /// visual re-ordering of the layout at different break points
        /// without actually reordering the visual tree.
        /// </summary>
        /// <param name="view">The view to get the order from.</param>
        /// <returns>The order in which the view should appear.</returns>
        protected int GetColumnOrderForView( IView view )
        {
            // A non-bindable view gets order 0 and sorts together with the first child.
            if ( view is not BindableObject bo )
            {
                return 0;
            }

            if ( view is ResponsiveColumn column )
            {
                switch ( Breakpoint )
                {
                    case ResponsiveBreakpoint.ExtraSmall:
                        // Without an explicit order, the child's index in Children is used.
                        // Explicit orders are compared against these indices, so an order of 0
                        // sorts alongside the first child.
                        return column.ExtraSmallOrder ?? Children.IndexOf( column );

                    case ResponsiveBreakpoint.Small:
                        return column.SmallOrder
                            ?? column.ExtraSmallOrder
                            ?? Children.IndexOf( column );

                    case ResponsiveBreakpoint.Medium:
                        return column.MediumOrder
                            ?? column.SmallOrder
                            ?? column.ExtraSmallOrder
                            ?? Children.IndexOf( column );

                    case ResponsiveBreakpoint.Large:
                        return column.LargeOrder
                            ?? column.MediumOrder
                            ?? column.SmallOrder
                            ?? column.ExtraSmallOrder
                            ?? Children.IndexOf( column );

                    case ResponsiveBreakpoint.ExtraLarge:
                        return column.ExtraLargeOrder
                            ?? column.LargeOrder
                            ?? column.MediumOrder
                            ?? column.SmallOrder
                            ?? column.ExtraSmallOrder
                            ?? Children.IndexOf( column );

                    default:
                        return Children.IndexOf( column );
                }
            }

            switch ( Breakpoint )
            {
                case ResponsiveBreakpoint.ExtraSmall:
                    // Orders fall back through smaller breakpoints just like column counts do, and
                    // end at the index in Children.
                    return GetExtraSmallOrder( bo ) ?? Children.IndexOf( view );

                case ResponsiveBreakpoint.Small:
                    return GetSmallOrder( bo )
                        ?? GetExtraSmallOrder( bo )
                        ?? Children.IndexOf( view );

                case ResponsiveBreakpoint.Medium:
                    return GetMediumOrder( bo )
                        ?? GetSmallOrder( bo )
                        ?? GetExtraSmallOrder( bo )
                        ?? Children.IndexOf( view );

                case ResponsiveBreakpoint.Large:
                    return GetLargeOrder( bo )
                        ?? GetMediumOrder( bo )
                        ?? GetSmallOrder( bo )
                        ?? GetExtraSmallOrder( bo )
                        ?? Children.IndexOf( view );

                case ResponsiveBreakpoint.ExtraLarge:
                    return GetExtraLargeOrder( bo )
                        ?? GetLargeOrder( bo )
                        ?? GetMediumOrder( bo )
                        ?? GetSmallOrder( bo )
                        ?? GetExtraSmallOrder( bo )
                        ?? Children.IndexOf( view );

                default:
                    return Children.IndexOf( view );
            }
        }

        /// <summary>
        /// Gets the list of child controls that should be ordered by their
        /// designated order attributes.
        /// </summary>
        /// <returns>A list of controls in their correct visible order.</returns>
        protected List<IView> GetOrderedChildren()
        {
            // OrderBy is a stable sort, so views with equal orders keep their relative position in
            // Children.
            return Children
                .OrderBy( a => GetColumnOrderForView( a ) )
                .ToList();
        }

        /// <summary>
        /// Calculates the layout using the specified width constraint and
        /// returns the resulting calculation cache.
        /// </summary>
        /// <param name="widthConstraint">The width constraint in points.</param>
        /// <returns>The cached calculations for this layout configuration.</returns>
        private CachedLayout CalculateCachedLayout( double widthConstraint )
        {
            // A fresh cache is built for every call, so each view appears once in ViewLocations.
            var cache = new CachedLayout();

            var rowViews = new List<IView>();
            var rowColumnCount = 0;

            double top = 0;

            // Go through all the columns in proper order (as specified by their order properties)
            foreach ( var view in GetOrderedChildren() )
            {
                // Get the number of columns that will be consumed.
                var columns = GetColumnCountForView( view );

                // If there is no room left in this row to fit the view, then arrange
                // everything in the row and start a new row.
                if ( rowColumnCount + columns > ColumnCount )
                {
                    // RowSpacing is added only when a new row follows. For example, two rows 40
                    // and 50 high with spacing 6 give heights 0..40, then 46..96.
                    top += CalculateRowLayout( top, widthConstraint, rowViews, cache.ViewLocations ) + RowSpacing;
                    // After a row is flushed, the view that did not fit starts the next row.
                    rowColumnCount = 0;
                    rowViews.Clear();
                }

                // Add this control to the current row.
                rowViews.Add( view );
                // The view counts toward the current row even when it alone spans more than
                // ColumnCount.
                rowColumnCount += columns;
            }

            // Arrange any remaining controls that haven't been arranged yet.
            if ( rowColumnCount > 0 )
            {
                // The last row gets no trailing RowSpacing, so the total height ends exactly at
                // the bottom of the tallest view in the final row.
                top += CalculateRowLayout( top, widthConstraint, rowViews, cache.ViewLocations );
            }

            cache.Height = top;

            return cache;
        }

        /// <summary>
        /// Calculate a particular row layout. Each view in the row is measured
        /// with the exact width it will be arranged with.
        /// </summary>
        /// <param name="top">The top location of the row in points.</param>
        /// <param name="width">The width of the screen in points.</param>
        /// <param name="views">The views to arrange in a row.</param>
        /// <param name="viewLocations">Stores the view locations for each control.</param>
        /// <returns>The max height of any control in the row.</returns>
        protected double CalculateRowLayout( double top, double width, List<IView> views, Dictionary<IView, Rect> viewLocations )
        {
            // The MAUI layout management system makes assumptions and doesn't give us a way to
            // reverse that assumption. It assumes that children that DesiredWidth = ColumnWidth
            // should be measured with { ColumnWidth, infinity } and then later arrange without
            // changing the DesiredWidth.
            // See: https://github.com/dotnet/maui/blob/aca7528074b6647a9aa7a8bf5f966543c79a19d6/src/Controls/src/Core/Layout.cs#L791
            // That assumption is wrong when dealing with multi-column controls that consume
            // more than 1 column because the constraint when they are measured is not the actual
            // width they will be arranged with. MAUI also remeasures all children again after
            // arrange has completed which just ruins all of our caching and makes the layout
            // even slower.

            if ( views.Count == 0 )
            {
                // An empty row takes no height.
                return 0;
            }

            // Gaps are counted between the views in this row, not between grid columns, and the
            // rest is split into ColumnCount equal parts. For example, with width 360, spacing 6
            // and three views each spanning 4 columns, the column width is (360 - 2 * 6) / 12 =
            // 29. Each view is then 116 wide, and 3 * 116 + 2 * 6 = 360. A row whose spans add up
            // to less than ColumnCount ends short of the right edge.
            var columnWidth = ( width - ( ( views.Count - 1 ) * ColumnSpacing ) ) / ColumnCount;
            double left = 0;
            double maxHeight = 0;

            foreach ( var view in views )
            {
                var columns = GetColumnCountForView( view );
                var desiredWidth = columnWidth * columns;
                // Each view is measured at the exact width it will be arranged with and an
                // unbounded height, so the recorded height matches its final bounds.
                var measuredSize = view.Measure( desiredWidth, double.PositiveInfinity );

                // The stored rectangle uses the computed width rather than the measured one, so
                // every view fills its column span.
                viewLocations.Add( view, new Rect( left, top, desiredWidth, measuredSize.Height ) );

                // The row height is the tallest view in it; shorter views keep their own measured
                // height and align to the row's top.
                maxHeight = Math.Max( maxHeight, measuredSize.Height );
                // Each view is followed by one spacing gap, which matches the gaps subtracted when
                // the column width was computed.
                left += desiredWidth + ColumnSpacing;
            }

            return maxHeight;
        }

        /// <summary>
        /// Event handler for <see cref="AppState.PropertyChanged"/> event. All we are looking
        /// for are changes to the <see cref="AppState.DeviceData"/> property.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The argumnets that provide more details about this event.</param>
        private void AppState_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Validate that the DeviceData property has changed.
            if ( e.PropertyName == nameof( AppState.DeviceData ) )
            {
                // Only DeviceData changes can move the screen width, so other AppState properties
                // are ignored.
                UpdateBreakpoint();
            }
        }

        /// <see cref="Layout.CreateLayoutManager"/>
        protected override ILayoutManager CreateLayoutManager()
        {
            // Measuring and arranging for this layout go through this manager, which reads and
            // fills the measure cache.
            return new ResponsiveLayoutManager( this );
        }

        /// <summary>
        /// Gets the extra small column count defined on the target bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The extra small value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetExtraSmall( BindableObject bindable )
            => ( int? ) bindable.GetValue( ExtraSmallProperty );

        /// <summary>
        /// Sets the extra small column count on the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetExtraSmall( BindableObject bindable, int? value )
            => bindable.SetValue( ExtraSmallProperty, value );

        /// <summary>
        /// Gets the extra small order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The extra small order value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetExtraSmallOrder( BindableObject bindable )
            => ( int? ) bindable.GetValue( ExtraSmallOrderProperty );

        /// <summary>
        /// Sets the extra small order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetExtraSmallOrder( BindableObject bindable, int? value )
            => bindable.SetValue( ExtraSmallOrderProperty, value );

        /// <summary>
        /// Gets the small column count defined on the target bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The small value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetSmall( BindableObject bindable )
            => ( int? ) bindable.GetValue( SmallProperty );

        /// <summary>
        /// Sets the small column count on the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSmall( BindableObject bindable, int? value )
            => bindable.SetValue( SmallProperty, value );

        /// <summary>
        /// Gets the small order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The small order value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetSmallOrder( BindableObject bindable )
            => ( int? ) bindable.GetValue( SmallOrderProperty );

        /// <summary>
        /// Sets the small order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSmallOrder( BindableObject bindable, int? value )
            => bindable.SetValue( SmallOrderProperty, value );

        /// <summary>
        /// Gets the medium column count defined on the target bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The medium value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetMedium( BindableObject bindable )
            => ( int? ) bindable.GetValue( MediumProperty );

        /// <summary>
        /// Sets the medium column count on the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetMedium( BindableObject bindable, int? value )
            => bindable.SetValue( MediumProperty, value );

        /// <summary>
        /// Gets the medium order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The medium order value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetMediumOrder( BindableObject bindable )
            => ( int? ) bindable.GetValue( MediumOrderProperty );

        /// <summary>
        /// Sets the medium order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetMediumOrder( BindableObject bindable, int? value )
            => bindable.SetValue( MediumOrderProperty, value );

        /// <summary>
        /// Gets the large column count defined on the target bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The large value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetLarge( BindableObject bindable )
            => ( int? ) bindable.GetValue( LargeProperty );

        /// <summary>
        /// Sets the large column count on the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetLarge( BindableObject bindable, int? value )
            => bindable.SetValue( LargeProperty, value );

        /// <summary>
        /// Gets the large order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The large order value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetLargeOrder( BindableObject bindable )
            => ( int? ) bindable.GetValue( LargeOrderProperty );

        /// <summary>
        /// Sets the large order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetLargeOrder( BindableObject bindable, int? value )
            => bindable.SetValue( LargeOrderProperty, value );

        /// <summary>
        /// Gets the extra large column count defined on the target bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The extra large value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetExtraLarge( BindableObject bindable )
            => ( int? ) bindable.GetValue( ExtraLargeProperty );

        /// <summary>
        /// Sets the extra large column count on the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetExtraLarge( BindableObject bindable, int? value )
            => bindable.SetValue( ExtraLargeProperty, value );

        /// <summary>
        /// Gets the extra large order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to get the value from.</param>
        /// <returns>The extra large order value.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static int? GetExtraLargeOrder( BindableObject bindable )
            => ( int? ) bindable.GetValue( ExtraLargeOrderProperty );

        /// <summary>
        /// Sets the extra large order of the bindable object.
        /// </summary>
        /// <param name="bindable">The bindable object to set.</param>
        /// <param name="value">The value to set.</param>
        public static void SetExtraLargeOrder( BindableObject bindable, int? value )
            => bindable.SetValue( ExtraLargeOrderProperty, value );
    }
}
