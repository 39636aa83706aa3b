using System;
using Fluid;
using Fluid.Ast;
using Fluid.Filters;
using Fluid.Parser;
using Fluid.Values;
using Rock.Lava.Fluid;
using IxroVo.Models;

namespace IxroVo.Lava
{
    /// <summary>
    /// A custom Fluid parser factory that will use our "RockFluidParser" with support
    /// for custom tags.
    /// </summary>
    public class RockFluidParserFactory : FluidParser
    {
        /// <summary>
        /// Built lazily and reset when AppState initializes, because the setappvalue tag is bound
        /// to the AppValues instance that exists at build time.
        /// </summary>
        static RockFluidParserFactory _default = null;
        static readonly object _subscriptionObject = new object();

        public static RockFluidParserFactory Default
        {
            get
            {
                // There is no lock, so concurrent first reads may each build a factory. The last
                // one assigned wins.
                if ( _default == null )
                {
                    _default = GetFactory();
                }

                return _default;
            }
        }

        static RockFluidParserFactory()
        {
            // MAUI 10 made MessagingCenter internal; CommunityToolkit.Mvvm's messenger carries the same message.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<object, AppState, string>( _subscriptionObject, "Initialized", ( recipient, model ) =>
            {
                // When AppState is initialized force a reget of the _default
                _default = null;
            } );
        }

        /// <summary>
        /// Create a new factory that will include support for the Rock Lava filters and tags.
        /// </summary>
        public static RockFluidParserFactory GetFactory()
        {
            var parserFactory = new RockFluidParserFactory();

            // Binds the tag to the current AppValues object. If AppState is replaced, the factory
            // must be rebuilt.
            parserFactory.RegisterTag( "setappvalue", new SetDictionaryModelValue( AppState.Current.AppValues ) );

            return parserFactory;
        }

        /// <summary>
        /// Registers a tag that takes a list of arguments, such as <c>{% setappvalue 'Key', value %}</c>.
        /// </summary>
        public void RegisterTag( string name, SetDictionaryModelValue tag )
        {
            RegisterParserTag( name, ArgumentsList, ( arguments, writer, encoder, context ) => tag.WriteToAsync( writer, encoder, context, arguments ) );
        }
    }
}
