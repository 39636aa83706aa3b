using System.Reflection;
using System.Globalization;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// A simple wrapper that calls the proper Set method for a Property setter method.
    /// </summary>
    internal class DynamicPropertySetterMethodInfo : DynamicPropertyMethodInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertySetterMethodInfo"/> class.
        /// </summary>
        /// <param name="property">The property we are going to wrap.</param>
        public DynamicPropertySetterMethodInfo( PropertyInfo property ) : base( property )
        {

        }

        /// <inheritdoc/>
        public override System.Type ReturnType => typeof( void );

        /// <inheritdoc/>
        public override object Invoke( object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture )
        {
            // The value is the first parameter. An empty or null array throws before anything is
            // set. Returns null as a void method would.
            Property.SetValue( obj, parameters[0] );
            return null;
        }

        /// <inheritdoc/>
        public override ParameterInfo[] GetParameters()
        {
            var result = new[]
            {
                new DynamicParameterInfo( Property, Property.PropertyType ),
            };

            return result;
        }
    }
}
