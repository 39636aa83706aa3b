namespace IxroVo.Cms
{
    /// <summary>
    /// A name and value pair set in XAML, e.g. a query string parameter or a list option.
    /// </summary>
    public class Parameter : BindableObject
    {
        /// <summary>
        /// The backing property for <see cref="Name"/>.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create( nameof( Name ), typeof( string ), typeof( Parameter ), null );

        /// <summary>
        /// The backing property for <see cref="Value"/>.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ), typeof( object ), typeof( Parameter ), null );

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => ( string ) GetValue( NameProperty );
            set => SetValue( NameProperty, value );
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value
        {
            get => GetValue( ValueProperty );
            set => SetValue( ValueProperty, value );
        }
    }
}
