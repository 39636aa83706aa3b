/*
 * Resolves template member lookups against a fixed map of a type's public properties, built by
 * reflection once in the constructor, so only chosen properties can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fluid;

namespace IxroVo.Lava
{
    public class LavaSafeAccessor : IMemberAccessor
    {
        private readonly Dictionary<string, PropertyInfo> _properties;

        public LavaSafeAccessor( Type type, bool includeAllProperties )
        {
            var properties = type.GetProperties();

            // Without include-all, only properties marked LavaInclude are kept; LavaIgnore is
            // applied afterwards, so it wins over LavaInclude.
            if ( !includeAllProperties )
            {
                properties = properties
                    .Where( a => a.IsDefined( typeof( LavaIncludeAttribute ) ) )
                    .ToArray();
            }

            properties = properties
                .Where( a => !a.IsDefined( typeof( LavaIgnoreAttribute ) ) )
                .ToArray();

            _properties = properties.ToDictionary( a => a.Name, a => a );
        }

        public object Get( object obj, string name, TemplateContext ctx )
        {
            if ( obj == null )
            {
                return null;
            }

            // Unknown or filtered-out names give null rather than an error; names match
            // case-sensitively.
            if ( !_properties.TryGetValue( name, out var propInfo ) )
            {
                return null;
            }

            // A nullable enum property is not IsEnum, so it comes back unconverted.
            if ( propInfo.PropertyType.IsEnum )
            {
                return ( ( Enum ) propInfo.GetValue( obj ) ).ToString();
            }

            return propInfo.GetValue( obj );
        }
    }
}
