namespace IxroVo.Utilities
{
    /// <summary>
    /// A bindable whose <see cref="Value"/> is computed from the values of several bindings and
    /// recomputed whenever one of them changes.
    /// </summary>
    /// <typeparam name="TSource">The type of the values of the bindings.</typeparam>
    /// <typeparam name="TValue">The type of the computed value.</typeparam>
    public class MultiBindable<TSource, TValue> : BindableObject
    {
        /// <summary>
        /// The backing property for <see cref="Value"/>.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ), typeof( TValue ), typeof( MultiBindable<TSource, TValue> ), default( TValue ) );

        private readonly Func<TSource[], TValue> _valueProvider;

        private readonly BindableProperty[] _sourceProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiBindable{TSource, TValue}"/> class.
        /// </summary>
        /// <param name="valueProvider">Computes the value from the values of the bindings.</param>
        /// <param name="bindings">The bindings whose values are watched.</param>
        public MultiBindable( Func<TSource[], TValue> valueProvider, params BindingBase[] bindings )
        {
            _valueProvider = valueProvider;
            _sourceProperties = new BindableProperty[bindings.Length];

            for ( var i = 0; i < bindings.Length; i++ )
            {
                _sourceProperties[i] = BindableProperty.Create( $"Source{i}", typeof( object ), typeof( MultiBindable<TSource, TValue> ), null, propertyChanged: ( b, o, n ) => ( ( MultiBindable<TSource, TValue> ) b ).Update() );
                SetBinding( _sourceProperties[i], bindings[i] );
            }

            Update();
        }

        /// <summary>
        /// Gets the computed value.
        /// </summary>
        public TValue Value => ( TValue ) GetValue( ValueProperty );

        /// <summary>
        /// Gets a binding to <see cref="Value"/>.
        /// </summary>
        public Binding Binding => new Binding( nameof( Value ), source: this );

        private void Update()
        {
            if ( _sourceProperties == null || _sourceProperties.Any( p => p == null ) )
            {
                return;
            }

            var values = _sourceProperties.Select( p => GetValue( p ) is TSource value ? value : default ).ToArray();
            SetValue( ValueProperty, _valueProvider( values ) );
        }
    }
}
