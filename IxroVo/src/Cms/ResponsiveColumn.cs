using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Responsive column
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.StackLayout" />
    public class ResponsiveColumn : StackLayout
    {
        #region Bindable Properties

        /// <summary>
        /// Bindable Property ExtraSmall
        /// </summary>
        public static readonly BindableProperty ExtraSmallProperty =
            BindableProperty.Create(nameof( ExtraSmall ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property ExtraSmallOrder
        /// </summary>
        public static readonly BindableProperty ExtraSmallOrderProperty =
            BindableProperty.Create(nameof( ExtraSmallOrder ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property Small
        /// </summary>
        public static readonly BindableProperty SmallProperty =
            BindableProperty.Create(nameof( Small ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property SmallOrder
        /// </summary>
        public static readonly BindableProperty SmallOrderProperty =
            BindableProperty.Create(nameof( SmallOrder ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property Medium
        /// </summary>
        public static readonly BindableProperty MediumProperty =
            BindableProperty.Create(nameof( Medium ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property MediumOrder
        /// </summary>
        public static readonly BindableProperty MediumOrderProperty =
            BindableProperty.Create(nameof( MediumOrder ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property Large
        /// </summary>
        public static readonly BindableProperty LargeProperty =
            BindableProperty.Create(nameof( Large ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property LargeOrder
        /// </summary>
        public static readonly BindableProperty LargeOrderProperty =
            BindableProperty.Create(nameof( LargeOrder ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property ExtraLarge
        /// </summary>
        public static readonly BindableProperty ExtraLargeProperty =
            BindableProperty.Create(nameof( ExtraLarge ), typeof( int? ), typeof( ResponsiveColumn ), null );

        /// <summary>
        /// Bindable Property ExtraLargeOrder
        /// </summary>
        public static readonly BindableProperty ExtraLargeOrderProperty =
            BindableProperty.Create(nameof( ExtraLargeOrder ), typeof( int? ), typeof( ResponsiveColumn ), null );

        #endregion

        /// <summary>
        /// Gets or sets the extra small.
        /// </summary>
        /// <value>
        /// The extra small.
        /// </value>
        public int? ExtraSmall
        {
            // The cast to int? is required because the property is registered with type int? and
            // default null; a plain int cast would throw when nothing has been set.
            get => ( int? ) GetValue( ExtraSmallProperty );
            // Setting null returns the value to its registered default, which reads as "no width
            // given" for this size class; any int is stored as is, with no range check here.
            set => SetValue( ExtraSmallProperty, value );
        }

        /// <summary>
        /// Gets or sets the extra small order.
        /// </summary>
        /// <value>
        /// The extra small order.
        /// </value>
        public int? ExtraSmallOrder
        {
            // Order is held apart from width, so either can be left null while the other is set
            // for the same size class.
            get => ( int? ) GetValue( ExtraSmallOrderProperty );
            // Null means no order is given for this size class; no relation between order values
            // and widths is enforced here.
            set => SetValue( ExtraSmallOrderProperty, value );
        }

        /// <summary>
        /// Gets or sets the small.
        /// </summary>
        /// <value>
        /// The small.
        /// </value>
        public int? Small
        {
            // Each size class has its own bindable property, so a binding on one never changes
            // another; a null here stays null and is not filled in from the extra small value.
            get => ( int? ) GetValue( SmallProperty );
            set => SetValue( SmallProperty, value );
        }

        /// <summary>
        /// Gets or sets the small order.
        /// </summary>
        /// <value>
        /// The small order.
        /// </value>
        public int? SmallOrder
        {
            get => ( int? ) GetValue( SmallOrderProperty );
            set => SetValue( SmallOrderProperty, value );
        }

        /// <summary>
        /// Gets or sets the medium.
        /// </summary>
        /// <value>
        /// The medium.
        /// </value>
        public int? Medium
        {
            // All five width getters share one pattern: the cast must match the int? type passed
            // to BindableProperty.Create, or reading the value fails at run time.
            get => ( int? ) GetValue( MediumProperty );
            set => SetValue( MediumProperty, value );
        }

        /// <summary>
        /// Gets or sets the medium order.
        /// </summary>
        /// <value>
        /// The medium order.
        /// </value>
        public int? MediumOrder
        {
            get => ( int? ) GetValue( MediumOrderProperty );
            set => SetValue( MediumOrderProperty, value );
        }

        /// <summary>
        /// Gets or sets the large.
        /// </summary>
        /// <value>
        /// The large.
        /// </value>
        public int? Large
        {
            // Changing a property's type means changing it both in its Create call and in its
            // getter cast, since the two must agree.
            get => ( int? ) GetValue( LargeProperty );
            set => SetValue( LargeProperty, value );
        }

        /// <summary>
        /// Gets or sets the large order.
        /// </summary>
        /// <value>
        /// The large order.
        /// </value>
        public int? LargeOrder
        {
            get => ( int? ) GetValue( LargeOrderProperty );
            set => SetValue( LargeOrderProperty, value );
        }

        /// <summary>
        /// Gets or sets the extra large.
        /// </summary>
        /// <value>
        /// The extra large.
        /// </value>
        public int? ExtraLarge
        {
            // Extra large widths, like the others, are not clamped to any column count; values
            // stay as bound.
            get => ( int? ) GetValue( ExtraLargeProperty );
            set => SetValue( ExtraLargeProperty, value );
        }

        /// <summary>
        /// Gets or sets the extra large order.
        /// </summary>
        /// <value>
        /// The extra large order.
        /// </value>
        public int? ExtraLargeOrder
        {
            // Bindings in XAML find this property through the "ExtraLargeOrder" name passed to
            // Create, so renaming the property also renames what pages must bind to.
            get => ( int? ) GetValue( ExtraLargeOrderProperty );
            set => SetValue( ExtraLargeOrderProperty, value );
        }
    }
}
