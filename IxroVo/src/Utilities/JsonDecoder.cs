using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A class to decode JSON text as CLR objects.
    /// </summary>
    public class JsonDecoder
    {
        /// <summary>
        /// Gets or sets the callback to create user objects from JSON.
        /// </summary>
        public System.Func<Dictionary<string, object>, IReadOnlyCollection<string>, object> ObjectProvider { get; set; } = DefaultObjectProvider;

        /// <summary>
        /// Gets or sets the callback to create user objects from JSON.
        /// </summary>
        public System.Func<IEnumerable<object>, IReadOnlyCollection<string>, object> ArrayProvider { get; set; } = DefaultArrayProvider;

        /// <summary>
        /// Gets or sets the callback to create user objects from JSON.
        /// </summary>
        public System.Func<object, IReadOnlyCollection<string>, object> ValueProvider { get; set; } = DefaultValueProvider;

        private static object DefaultObjectProvider( Dictionary<string, object> properties, IReadOnlyCollection<string> propertyPath )
        {
            return new IxroVo.Utilities.Dynamic.DictionaryModel( properties );
        }

        private static object DefaultArrayProvider( IEnumerable<object> values, IReadOnlyCollection<string> propertyPath )
        {
            return new List<object>( values );
        }

        private static object DefaultValueProvider( object value, IReadOnlyCollection<string> propertyPath )
        {
            return value;
        }

        /// <summary>
        /// Decodes the specified JSON into CLR Objects.
        /// </summary>
        /// <param name="text">The JSON text to be decoded.</param>
        /// <returns>The CLR objects that represent the JSON and it's children.</returns>
        public object Decode( string text )
        {
            // Throws on malformed JSON; the path list starts empty for the root.
            var root = JToken.Parse( text );
            return ConvertJsonToken( root, new List<string>() );
        }

        /// <summary>
        /// Converts the json token into an object.
        /// </summary>
        /// <param name="token">The token that should be represented as an object.</param>
        /// <param name="propertyPath">The path to this token as a property accessor.</param>
        /// <returns>The CLR object that represents the JSON token.</returns>
        protected virtual object ConvertJsonToken( JToken token, List<string> propertyPath )
        {
            if ( token.Type == JTokenType.Object )
            {
                // ToDictionary throws on duplicate property names, which Newtonsoft can yield for
                // JSON objects repeating a key.
                var properties = token.Children<JProperty>()
                    .ToDictionary( p => p.Name, p =>
                    {
                        // The shared path list gets the property name pushed before recursing and
                        // popped after, so each provider sees the path to the token it builds; the
                        // pop must follow every push or sibling paths accumulate.
                        propertyPath.Add( p.Name );
                        var v = ConvertJsonToken( p.Value, propertyPath );
                        propertyPath.RemoveAt( propertyPath.Count - 1 );

                        return v;
                    } );

                // Children are converted before their parent, so the provider receives finished
                // child values and the path of this object itself, empty at the root.
                return ObjectProvider( properties, propertyPath );
            }

            if ( token.Type == JTokenType.Array )
            {
                // The sequence is lazy: items are converted only when the provider enumerates it,
                // so a custom provider that enumerates twice converts twice, and one that defers
                // enumeration sees whatever path the list holds at that later time.
                return ArrayProvider( token.Select( a => ConvertJsonToken( a, propertyPath ) ), propertyPath );
            }

            // Anything that is neither object nor array is treated as a JValue; JSON null arrives
            // as a null value.
            return ValueProvider( ( (JValue)token ).Value, propertyPath );
        }
    }
}
