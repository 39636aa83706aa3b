// Stands in for the maker's Rock.Lava library (not served here): the Lava set-up of the Fluid
// template engine and the Fluid helpers the app's Lava code calls, on the served Fluid.Core 2.x.

using Fluid;
using Fluid.Values;

namespace Rock.Lava.Fluid
{
    /// <summary>
    /// Prepares Fluid for Lava templates.
    /// </summary>
    public static class FluidEngine
    {
        /// <summary>
        /// Whether <see cref="Initialize"/> has run.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// Makes Fluid's built-in filters reachable under their Lava names, which are the Liquid
        /// names in Pascal case ("upcase" as "Upcase", "strip_html" as "StripHtml", "date" as
        /// "Date"), in <see cref="TemplateOptions.Default"/>. Runs once; filters added after it
        /// replace these under the same name.
        /// </summary>
        public static void Initialize()
        {
            lock ( typeof( FluidEngine ) )
            {
                if ( _initialized )
                {
                    return;
                }

                var filters = TemplateOptions.Default.Filters;
                foreach ( var filter in filters.ToList() )
                {
                    var lavaName = string.Concat( filter.Key.Split( '_' ).Select( w => w.Length == 0 ? w : char.ToUpperInvariant( w[0] ) + w.Substring( 1 ) ) );
                    if ( !filters.TryGetValue( lavaName, out _ ) )
                    {
                        filters.AddFilter( lavaName, filter.Value );
                    }
                }

                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Helpers on Fluid values and filter arguments.
    /// </summary>
    public static class FluidExtensions
    {
        /// <summary>
        /// Gets a filter argument by its name, else by its position (1 is the first argument).
        /// </summary>
        /// <param name="arguments">The filter's arguments.</param>
        /// <param name="position">The argument's position, counted from 1.</param>
        /// <param name="name">The argument's name.</param>
        /// <returns>The argument's value.</returns>
        /// <exception cref="ArgumentException">Thrown when the argument is not given.</exception>
        public static FluidValue GetArgumentOrThrow( this FilterArguments arguments, int position, string name )
        {
            if ( arguments.HasNamed( name ) )
            {
                return arguments[name];
            }

            var value = arguments.At( position - 1 );
            if ( value.IsNil() )
            {
                throw new ArgumentException( $"The filter argument \"{name}\" (number {position}) is missing." );
            }

            return value;
        }

        /// <summary>
        /// Converts a Fluid value to a plain .NET value: nil to null, arrays to lists and
        /// everything else to its object value.
        /// </summary>
        /// <param name="value">The Fluid value.</param>
        /// <returns>The .NET value.</returns>
        public static object ToRealObjectValue( this FluidValue value )
        {
            if ( value == null || value.IsNil() )
            {
                return null;
            }

            if ( value is ArrayValue array )
            {
                return array.Values.Select( v => v.ToRealObjectValue() ).ToList();
            }

            return value.ToObjectValue();
        }
    }
}
