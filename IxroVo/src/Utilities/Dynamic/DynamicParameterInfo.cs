using System;
using System.Reflection;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// Provides a new implementation of the ParameterInfo class that works with dynamic types.
    /// </summary>
    public class DynamicParameterInfo : ParameterInfo
    {
        /// <summary>
        /// Only Member and ParameterType are supplied. Every other ParameterInfo member keeps its
        /// base behaviour.
        /// </summary>
        private readonly MemberInfo _member;
        private readonly Type _type;

        /// <inheritdoc/>
        public override MemberInfo Member => _member;

        /// <inheritdoc/>
        public override Type ParameterType => _type;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicParameterInfo"/> class.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="type">The type.</param>
        public DynamicParameterInfo( MemberInfo member, Type type )
        {
            _member = member;
            _type = type;
        }
    }
}
