/*
 * Wraps Fluid's property accessor for one property and hands templates the enum value's name as a
 * string instead of the enum object.
 */
using System;
using System.Reflection;
using Fluid;
using Fluid.Accessors;

namespace IxroVo.Lava
{
    public class EnumPropertyInfoAccessor : IMemberAccessor
    {
        private readonly IMemberAccessor _accessor;

        public EnumPropertyInfoAccessor( PropertyInfo propertyInfo )
        {
            _accessor = new PropertyInfoAccessor( propertyInfo );
        }

        public object Get( object obj, string name, TemplateContext ctx )
        {
            var result = _accessor.Get( obj, name, ctx );
            return ( result as Enum ).ToString();
        }
    }
}
