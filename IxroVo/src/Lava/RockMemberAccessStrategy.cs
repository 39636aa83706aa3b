/*
 * Decides which members of a .NET object a template may read. Lookups go first to Fluid's default
 * strategy. They then fall back to types marked LavaSafe, or types covered by an assembly-level
 * LavaTypeSafe entry, for which a LavaSafeAccessor is built and registered with the default
 * strategy. The shared Default instance is built on first use with four model types
 * pre-registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fluid;
using Fluid.Accessors;
using Rock.Common.Mobile;
using IxroVo.Models;

namespace IxroVo.Lava
{
    public class RockMemberAccessStrategy : MemberAccessStrategy
    {
        /// <summary>
        /// Registrations and the naming and casing settings are all delegated to this inner
        /// strategy.
        /// </summary>
        private readonly MemberAccessStrategy _parent = new DefaultMemberAccessStrategy();

        private static RockMemberAccessStrategy _default = null;

        public static RockMemberAccessStrategy Default
        {
            get
            {
                // Created on first access; the four types expose every public property except
                // those marked LavaIgnore.
                if ( _default == null )
                {
                    var newStrategy = new RockMemberAccessStrategy();

                    newStrategy.RegisterLavaSafe<LocalPerson>();
                    newStrategy.RegisterLavaSafe<MobileAddress>();
                    newStrategy.RegisterLavaSafe<DeviceData>();
                    newStrategy.RegisterLavaSafe<global::Rock.Common.Mobile.Blocks.Events.EventAudience>();

                    _default = newStrategy;
                }

                return _default;
            }
        }
        public MemberNameStrategy MemberNameStrategy { get => _parent.MemberNameStrategy; set => _parent.MemberNameStrategy = value; }
        public bool IgnoreCasing { get => _parent.IgnoreCasing; set => _parent.IgnoreCasing = value; }

        public override IMemberAccessor GetAccessor( Type type, string name )
        {
            // Attempt to get a Fluid accessor first.
            var accessor = _parent.GetAccessor( type, name );

            if ( accessor != null )
            {
                return accessor;
            }

            // If this class is marked as Lava safe, then create an accessor that
            // can pull properties on this class.
            var safeAttribute = type.GetCustomAttribute<LavaSafeAttribute>( true );

            // Passing true to GetCustomAttribute also finds the attribute when it sits on a base
            // class.
            if ( safeAttribute != null )
            {
                accessor = new LavaSafeAccessor( type, safeAttribute.IncludeAllProperties );

                _parent.Register( type, accessor );

                return accessor;
            }

            // Check if there is a type marked as Lava safe that this type
            // derived from.
            var safeType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany( a => a.GetCustomAttributes<LavaTypeSafeAttribute>() )
                .Where( l => l.Type.IsAssignableFrom( type ) )
                .FirstOrDefault();

            // Every loaded assembly is scanned, and the first LavaTypeSafe entry whose type this
            // type is, derives from or implements is used; such types always expose all
            // properties.
            if ( safeType != null )
            {
                accessor = new LavaSafeAccessor( type, true );

                _parent.Register( type, accessor );

                return accessor;
            }

            // No rule matched, so no accessor is returned for this type.
            return null;
        }

        public void RegisterLavaSafe<T>()
        {
            var type = typeof( T );

            // Registered under the name "*" rather than once per property.
            Register( type, "*", new LavaSafeAccessor( type, true ) );
        }

        public void Register( Type type, string name, IMemberAccessor getter )
        {
            Register( type, new[] { new KeyValuePair<string, IMemberAccessor>( name, getter ) } );
        }

        /// <inheritdoc/>
        public override void Register( Type type, IEnumerable<KeyValuePair<string, IMemberAccessor>> accessors )
        {
            _parent.Register( type, accessors );
        }
    }
}
