using System;
using System.Reflection;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// Extends the base TypeDelegator class in order to allow the creation of
    /// dynamic properties.
    /// </summary>
    public class DynamicTypeInfo : TypeDelegator
    {
        private readonly Func<string, PropertyInfo> _getProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicTypeInfo"/> class.
        /// </summary>
        /// <param name="getProperty">The get property.</param>
        public DynamicTypeInfo( Func<string, PropertyInfo> getProperty ) : base( typeof( object ) )
        {
            // Wraps object, so every member lookup except GetDeclaredProperty answers as object
            // would.
            _getProperty = getProperty;
        }

        /// <summary>
        /// When overridden in a derived class, returns the property object
        /// for the specified property name.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns>The property object.</returns>
        public override PropertyInfo GetDeclaredProperty( string name )
        {
            // Every lookup goes to the delegate; a null result means no such property.
            return _getProperty( name );
        }
    }
}
