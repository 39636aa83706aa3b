using System.Reflection;
using System.Globalization;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// A simple wrapper that calls the proper Get method for a Property getter method.
    /// </summary>
    internal class DynamicPropertyGetterMethodInfo : DynamicPropertyMethodInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyGetterMethodInfo"/> class.
        /// </summary>
        /// <param name="property">The property we are going to wrap.</param>
        public DynamicPropertyGetterMethodInfo( PropertyInfo property ) : base( property )
        {

        }

        /// <inheritdoc/>
        public override System.Type ReturnType => Property.PropertyType;

        /// <inheritdoc/>
        public override object Invoke( object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture )
        {
            // With a DynamicPropertyInfo this runs its getter delegate, which throws if the
            // property was created without one.
            return Property.GetValue( obj, invokeAttr, binder, parameters, culture );
        }

        /// <inheritdoc/>
        public override ParameterInfo[] GetParameters()
        {
            var result = new ParameterInfo[0];

            return result;
        }
    }
}
