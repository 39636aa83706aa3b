using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Helper class to assist in performing proper type conversions.
    /// </summary>
    public static class TypeConversion
    {
        /// <summary>
        /// Gets the type converter for the property represented by this memberInfo instance. This will examine the
        /// TypeConverterAttribute on the property if it exists.
        /// </summary>
        /// <param name="propertyInfo">The property that contains the value to be set.</param>
        /// <returns>The converter that can be used to convert a value into the target type.</returns>
        public static TypeConverter GetTypeConverter( PropertyInfo propertyInfo )
        {
            // Only a converter declared with TypeConverterAttribute on the property is used.
            // Without one this returns null and ConvertTo uses its own fallback.
            var typeConvertAttribute = propertyInfo.GetCustomAttribute<TypeConverterAttribute>();

            if ( typeConvertAttribute == null )
            {
                return null;
            }

            // Type.GetType resolves a name that is not assembly-qualified only in the calling
            // assembly and the core library.
            return ( TypeConverter ) Activator.CreateInstance( Type.GetType( typeConvertAttribute.ConverterTypeName ) );
        }

        /// <summary>
        /// Converts the value from its current data type to a new data type.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="toType">The data type to convert the value to.</param>
        /// <returns>An instance of the new type or a default value for that data type if the conversion failed.</returns>
        public static object ConvertTo( object value, Type toType )
        {
            return ConvertTo( value, toType, null );
        }

        /// <summary>
        /// Converts the value from its current data type to the data type that is expected by the property.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="propertyInfo">The property that will receive the value.</param>
        /// <returns>An instance of the new type or a default value for that data type if the conversion failed.</returns>
        public static object ConvertTo( object value, PropertyInfo propertyInfo )
        {
            return ConvertTo( value, propertyInfo.PropertyType, GetTypeConverter( propertyInfo ) );
        }

        /// <summary>
        /// Converts the value from its current data type to a new data type using the specified converter.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <param name="toType">The data type to convert the value to.</param>
        /// <param name="converter">The converter to use when converting if not already of the destination type.</param>
        /// <returns>An instance of the new type or a default value for that data type if the conversion failed.</returns>
        public static object ConvertTo( object value, Type toType, TypeConverter converter )
        {
            if ( value is string s )
            {
                if ( converter != null )
                {
                    // A supplied converter takes priority over the nullable handling and always
                    // parses with the invariant culture.
                    return converter.ConvertFromInvariantString( s );
                }

                // Handle nullable types. If the type passed in is not a string,
                // then we'll chunk through the Convert.ChangeType.
                var genericTypeDescriptor = toType.GetTypeInfo();

                // For a nullable target, blank text becomes null. For example, "" to int? gives
                // null, while "5" to int? converts as int.
                if ( genericTypeDescriptor.IsGenericType && toType.GetGenericTypeDefinition() == typeof( Nullable<> ) )
                {
                    // Attempting to convert a property that is of type nullable
                    // so we'll just use the underlying type and convert it.
                    toType = Nullable.GetUnderlyingType( toType );

                    // If the string is empty we don't want to covert it to a
                    // typed value so we set it null. If string was requested we
                    // want to convert the empty string to a string.
                    if ( toType != typeof( string ) && s.IsNullOrWhiteSpace() )
                    {
                        return null;
                    }
                }

                // Convert.ChangeType uses the current culture and throws FormatException for text
                // it cannot parse, including blank text for a non-nullable target.
                return Convert.ChangeType( s, toType );
            }

            // If the value can't be implicitly converted then lets check
            // if the value type has an implicit converter to the destination
            // type and see if we can coerce it over that way.
            if ( value != null && !toType.IsAssignableFrom( value.GetType() ) )
            {
                // Operators are searched only when the value is not already assignable. A null
                // value is returned as it is.
                var implicitConverter = GetImplicitConversionOperator( value.GetType(), toType );

                if ( implicitConverter != null )
                {
                    return implicitConverter.Invoke( null, new object[] { value } );
                }
            }

            // A value with no matching operator is returned unconverted, even when its type
            // differs from toType.
            return value;
        }

        /// <summary>
        /// Gets the implicit conversion operator for the given types.
        /// 
        /// https://stackoverflow.com/a/12588215
        /// </summary>
        /// <param name="fromType">The type to convert from.</param>
        /// <param name="toType">The type to convert to.</param>
        /// <returns>Returns a MethodInfo for the static method that implements the operator or null if none found.</returns>
        private static MethodInfo GetImplicitConversionOperator( Type fromType, Type toType )
        {
            // Operators declared on either type are considered. The parameter type must equal
            // fromType exactly and the return type must equal toType exactly.
            return fromType.GetMethods( BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy )
                .Union( toType.GetMethods( BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy ) )
                .Where( m => m.Name == "op_Implicit" && m.IsSpecialName )
                .Where( m =>
                {
                    var parameters = m.GetParameters();
                    return parameters.Length == 1 && parameters[0].ParameterType == fromType;
                } )
                .FirstOrDefault( m => m.ReturnType == toType );
        }
    }
}
