// Stand-in for CommunityToolkit.Maui.Markup (not served here): the fluent extension methods that
// set grid cells, bindings, layout options, sizes and gestures on MAUI views.

using System.Linq.Expressions;

namespace CommunityToolkit.Maui.Markup
{
    /// <summary>
    /// Builds grid row and column definitions from enum-named tuples.
    /// </summary>
    public static class GridRowsColumns
    {
        /// <summary>
        /// Row definitions.
        /// </summary>
        public static class Rows
        {
            /// <summary>
            /// Defines one row per tuple, in the order given.
            /// </summary>
            /// <typeparam name="TEnum">The enum naming the rows.</typeparam>
            /// <param name="rows">The rows and their heights.</param>
            /// <returns>The row definitions.</returns>
            public static RowDefinitionCollection Define<TEnum>( params ( TEnum row, GridLength height )[] rows ) where TEnum : Enum
            {
                return new RowDefinitionCollection( rows.Select( r => new RowDefinition( r.height ) ).ToArray() );
            }
        }

        /// <summary>
        /// Column definitions.
        /// </summary>
        public static class Columns
        {
            /// <summary>
            /// Defines one column per tuple, in the order given.
            /// </summary>
            /// <typeparam name="TEnum">The enum naming the columns.</typeparam>
            /// <param name="columns">The columns and their widths.</param>
            /// <returns>The column definitions.</returns>
            public static ColumnDefinitionCollection Define<TEnum>( params ( TEnum column, GridLength width )[] columns ) where TEnum : Enum
            {
                return new ColumnDefinitionCollection( columns.Select( c => new ColumnDefinition( c.width ) ).ToArray() );
            }
        }
    }

    /// <summary>
    /// Fluent setters for MAUI views.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>Places the element in a grid row.</summary>
        public static TBindable Row<TBindable>( this TBindable bindable, int row ) where TBindable : BindableObject
        {
            Grid.SetRow( bindable, row );
            return bindable;
        }

        /// <summary>Places the element in the grid row an enum value names.</summary>
        public static TBindable Row<TBindable, TEnum>( this TBindable bindable, TEnum row ) where TBindable : BindableObject where TEnum : Enum
        {
            return bindable.Row( Convert.ToInt32( row ) );
        }

        /// <summary>Places the element in a grid column.</summary>
        public static TBindable Column<TBindable>( this TBindable bindable, int column ) where TBindable : BindableObject
        {
            Grid.SetColumn( bindable, column );
            return bindable;
        }

        /// <summary>Places the element in the grid column an enum value names.</summary>
        public static TBindable Column<TBindable, TEnum>( this TBindable bindable, TEnum column ) where TBindable : BindableObject where TEnum : Enum
        {
            return bindable.Column( Convert.ToInt32( column ) );
        }

        /// <summary>Makes the element span grid rows.</summary>
        public static TBindable RowSpan<TBindable>( this TBindable bindable, int span ) where TBindable : BindableObject
        {
            Grid.SetRowSpan( bindable, span );
            return bindable;
        }

        /// <summary>Makes the element span grid columns.</summary>
        public static TBindable ColumnSpan<TBindable>( this TBindable bindable, int span ) where TBindable : BindableObject
        {
            Grid.SetColumnSpan( bindable, span );
            return bindable;
        }

        /// <summary>Binds a property to a path.</summary>
        public static TBindable Bind<TBindable>( this TBindable bindable, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null ) where TBindable : BindableObject
        {
            bindable.SetBinding( targetProperty, new Binding( path, mode, converter, converterParameter, stringFormat, source ) );
            return bindable;
        }

        /// <summary>Binds a property to the member chain a lambda reads from the binding context.</summary>
        public static TBindable Bind<TBindable, TBindingContext, TSource>( this TBindable bindable, BindableProperty targetProperty, Expression<Func<TBindingContext, TSource>> getter,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null ) where TBindable : BindableObject
        {
            var names = new List<string>();
            var body = getter.Body is UnaryExpression unary ? unary.Operand : getter.Body;

            for ( var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression )
            {
                names.Insert( 0, member.Member.Name );
            }

            return bindable.Bind( targetProperty, names.Count == 0 ? "." : string.Join( ".", names ), mode, converter, converterParameter, stringFormat, source );
        }

        /// <summary>Sets the same padding on every side.</summary>
        public static TPadding Padding<TPadding>( this TPadding element, double uniformSize ) where TPadding : BindableObject, IPaddingElement
        {
            element.SetValue( Layout.PaddingProperty, new Thickness( uniformSize ) );
            return element;
        }

        /// <summary>Sets the margin.</summary>
        public static TView Margin<TView>( this TView view, Thickness margin ) where TView : View
        {
            view.Margin = margin;
            return view;
        }

        /// <summary>Sets the horizontal and vertical margins.</summary>
        public static TView Margin<TView>( this TView view, double horizontal, double vertical ) where TView : View
        {
            view.Margin = new Thickness( horizontal, vertical );
            return view;
        }

        /// <summary>Sets the margin of each side.</summary>
        public static TView Margins<TView>( this TView view, double left = 0, double top = 0, double right = 0, double bottom = 0 ) where TView : View
        {
            view.Margin = new Thickness( left, top, right, bottom );
            return view;
        }

        /// <summary>Sets the requested height.</summary>
        public static TView Height<TView>( this TView view, double request ) where TView : VisualElement
        {
            view.HeightRequest = request;
            return view;
        }

        /// <summary>Sets the background color.</summary>
        public static TView BackgroundColor<TView>( this TView view, Color color ) where TView : VisualElement
        {
            view.BackgroundColor = color;
            return view;
        }

        /// <summary>Centres the view both ways.</summary>
        public static TView Center<TView>( this TView view ) where TView : View
        {
            return view.CenterHorizontal().CenterVertical();
        }

        /// <summary>Centres the view horizontally.</summary>
        public static TView CenterHorizontal<TView>( this TView view ) where TView : View
        {
            view.HorizontalOptions = LayoutOptions.Center;
            return view;
        }

        /// <summary>Centres the view vertically.</summary>
        public static TView CenterVertical<TView>( this TView view ) where TView : View
        {
            view.VerticalOptions = LayoutOptions.Center;
            return view;
        }

        /// <summary>Makes the view fill both ways.</summary>
        public static TView FillBoth<TView>( this TView view ) where TView : View
        {
            view.HorizontalOptions = LayoutOptions.Fill;
            view.VerticalOptions = LayoutOptions.Fill;
            return view;
        }

        /// <summary>Aligns the view to the horizontal end.</summary>
        public static TView End<TView>( this TView view ) where TView : View
        {
            view.HorizontalOptions = LayoutOptions.End;
            return view;
        }

        /// <summary>Aligns the view to the bottom.</summary>
        public static TView Bottom<TView>( this TView view ) where TView : View
        {
            view.VerticalOptions = LayoutOptions.End;
            return view;
        }

        /// <summary>Runs an action when the view is tapped.</summary>
        public static TView TapGesture<TView>( this TView view, Action action, int numberOfTapsRequired = 1 ) where TView : View
        {
            view.GestureRecognizers.Add( new TapGestureRecognizer { Command = new Command( action ), NumberOfTapsRequired = numberOfTapsRequired } );
            return view;
        }
    }
}
