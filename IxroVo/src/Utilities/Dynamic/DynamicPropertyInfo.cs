using System;
using System.Globalization;
using System.Reflection;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// Helps keep compiled bindings happy by providing the implementation
    /// for a dynamic PropertyInfo.
    /// </summary>
    public class DynamicPropertyInfo : System.Reflection.PropertyInfo
    {
        /// <summary>
        /// Reported as ReflectedType.
        /// </summary>
        private readonly Type _owner;

        private readonly Type _type;

        private readonly string _name;

        /// <summary>
        /// A null delegate marks the property as not readable or not writable through CanRead and
        /// CanWrite.
        /// </summary>
        private readonly Func<object, object> _getter;
        private readonly Action<object, object> _setter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyInfo"/> class.
        /// </summary>
        /// <param name="owner">The type information for the object that owns this property.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="type">The data type of this property.</param>
        /// <param name="getter">The delegate to be called when the dynamic value is needed.</param>
        /// <param name="setter">The delegate to be called when the dynamic value is being set.</param>
        public DynamicPropertyInfo( Type owner, string name, Type type, Func<object, object> getter, Action<object, object> setter )
        {
            _owner = owner;
            _name = name;
            _type = type;
            _getter = getter;
            _setter = setter;
        }

        /// <inheritdoc/>
        public override bool CanRead => _getter != null;

        /// <inheritdoc/>
        public override bool CanWrite => _setter != null;

        /// <inheritdoc/>
        public override System.Type PropertyType => _type;

        /// <inheritdoc/>
        public override string Name => _name;

        /// <inheritdoc/>
        public override PropertyAttributes Attributes => PropertyAttributes.None;

        /// <inheritdoc/>
        public override System.Type DeclaringType => _owner;

        /// <inheritdoc/>
        public override System.Type ReflectedType => _owner;

        /// <inheritdoc/>
        public override object GetValue( object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture )
        {
            // Binding flags, binder, index and culture are ignored. Calling this on a property
            // without a getter throws NullReferenceException.
            return _getter( obj );
        }

        /// <inheritdoc/>
        public override void SetValue( object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture )
        {
            // Same rules as GetValue. Without a setter this throws.
            _setter( obj, value );
        }

        /// <inheritdoc/>
        public override MethodInfo GetGetMethod( bool nonPublic )
        {
            // A new accessor object on every call, returned even when CanRead is false.
            return new DynamicPropertyGetterMethodInfo( this );
        }

        /// <inheritdoc/>
        public override MethodInfo GetSetMethod( bool nonPublic )
        {
            return new DynamicPropertySetterMethodInfo( this );
        }

        /// <inheritdoc/>
        public override MethodInfo[] GetAccessors( bool nonPublic )
        {
            // Both accessors are always returned, whatever nonPublic or CanWrite say.
            return new[]
            {
                 GetGetMethod( nonPublic ),
                 GetSetMethod( nonPublic )
            };
        }

        /// <inheritdoc/>
        public override ParameterInfo[] GetIndexParameters()
        {
            // An empty list marks this as a plain, non-indexed property.
            return new ParameterInfo[0];
        }

        /// <inheritdoc/>
        public override object[] GetCustomAttributes( System.Type attributeType, bool inherit )
        {
            // No attributes are ever reported, so attribute-driven reflection sees nothing here.
            return new object[0];
        }

        /// <inheritdoc/>
        public override object[] GetCustomAttributes( bool inherit )
        {
            return new object[0];
        }

        /// <inheritdoc/>
        public override bool IsDefined( System.Type attributeType, bool inherit )
        {
            return false;
        }
    }
}
