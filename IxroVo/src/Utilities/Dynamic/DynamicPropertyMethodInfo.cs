using System;
using System.Reflection;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// A simple wrapper that ensures we implement all the bare minimum requirements
    /// for getter and setter MethodInfo implementations.
    /// </summary>
    internal abstract class DynamicPropertyMethodInfo : MethodInfo
    {
        /// <summary>
        /// Gets the underlying property information.
        /// </summary>
        /// <value>The property information.</value>
        protected PropertyInfo Property { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyMethodInfo"/> class.
        /// </summary>
        /// <param name="property">The property this object will proxy.</param>
        public DynamicPropertyMethodInfo( PropertyInfo property )
        {
            // Name, declaring type and reflected type are all taken from this property, so the
            // accessor reports the same owner as the property.
            Property = property;
        }

        /// <inheritdoc/>
        public override string Name => Property.Name;

        /// <inheritdoc/>
        public override ICustomAttributeProvider ReturnTypeCustomAttributes => null;

        /// <inheritdoc/>
        public override MethodAttributes Attributes => MethodAttributes.Public;

        /// <inheritdoc/>
        public override RuntimeMethodHandle MethodHandle => throw new NotSupportedException();

        /// <inheritdoc/>
        public override Type DeclaringType => Property.DeclaringType;

        /// <inheritdoc/>
        public override Type ReflectedType => Property.ReflectedType;

        /// <inheritdoc/>
        public override MethodInfo GetBaseDefinition()
        {
            // Null means there is no base definition to follow.
            return null;
        }

        /// <inheritdoc/>
        public override MethodImplAttributes GetMethodImplementationFlags()
        {
            // Reported as ordinary IL; calls never use it and go through Invoke instead.
            return MethodImplAttributes.IL;
        }

        /// <inheritdoc/>
        public override object[] GetCustomAttributes( Type attributeType, bool inherit )
        {
            // No attributes are ever reported, matching the property itself.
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
