using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Converters;

namespace IxroVo
{
    /// <summary>
    /// Extension methods that apply to string.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Converts a query string to a <see cref="Dictionary{TKey, TValue}"/>. Duplicate parameters will be replaced.
        /// </summary>
        /// <param name="str">The querystring (without the ? if it was copied from a URL) to process.</param>
        /// <returns>The parameters represented in the querystring.</returns>
        public static Dictionary<string, string> QuerystringToParms( this string str )
        {
            // Keys are case-insensitive, so "Id=1&id=2" yields a single entry, and the later value
            // wins.
            var parms = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

            if ( str.IsNullOrWhiteSpace() )
            {
                return parms;
            }

            // Empty pieces from "&&" or a trailing '&' are dropped before parsing.
            var parameters = str.Split( new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries );

            foreach ( var parameter in parameters )
            {
                // Only the first '=' separates key from value; anything after a second '=' is
                // dropped. For example, "a=b=c" gives a -> "b".
                var splitParameter = parameter.Split( new char[] { '=' } );
                var key = Uri.UnescapeDataString( splitParameter[0] ).Trim();
                // A parameter with no '=' is kept with an empty value.
                var value = splitParameter.Length > 1 ? Uri.UnescapeDataString( splitParameter[1] ).Trim() : string.Empty;

                // Keys and values are unescaped and then trimmed, so escaped leading or trailing
                // spaces are lost.
                parms.AddOrReplace( key, value );
            }

            return parms;
        }

        /// <summary>
        /// Converts a query string from a Page URL to an ExplodedPageUrl with the Page Guid and the Page Parameters.
        /// </summary>
        /// <param name="str">The querystring (without the ? if it was copied from a URL) to process.</param>
        /// <returns>A populated ExplodedPageUrl</returns>
        public static (Guid? pageGuid, Dictionary<string, string> parms) ExplodePageUrl( this string str )
        {
            if ( str.IsNullOrWhiteSpace() )
            {
                return (null, null);
            }
            // Only the text before the first '?' must parse as a Guid. If a second '?' exists,
            // anything after it is ignored.
            var parts = str.Split('?', StringSplitOptions.None);
            var pageGuid = parts[0].AsGuidOrNull();

            // A non-Guid page part gives (null, null), not an empty dictionary, so callers must
            // null-check parms too.
            if ( !pageGuid.HasValue )
            {
                return (null, null);
            }

            // With no query part the caller still gets an empty, case-insensitive dictionary,
            // which matches what QuerystringToParms returns.
            var parms = parts.Length > 1 ? QuerystringToParms( parts[1] ) : new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

            return (pageGuid, parms);
        }

        /// <summary>
        /// Converts a ratio string to a double value.
        /// </summary>
        /// <param name="ratio">The ratio string, formatted as "width:height".</param>
        /// <returns>The double value of the ratio.</returns>
        public static double? AsAspectRatio( this string ratio )
        {
            if ( ratio.IsNullOrWhiteSpace() )
            {
                return null;
            }

            if ( ratio.Contains(":") )
            {
                // "16:9:1" splits into three parts and is rejected.
                var split = ratio.Split( ':' );

                if ( split.Length != 2 )
                {
                    return null;
                }

                var width = split[0].AsDoubleOrNull();
                var height = split[1].AsDoubleOrNull();

                // A zero height would divide by zero; it is turned into null.
                if ( !width.HasValue || !height.HasValue || height.Value == 0 )
                {
                    return null;
                }

                // For example, "16:9" gives about 1.778.
                return width.Value / height.Value;
            }
            else
            {
                // A bare number such as "1.5" is taken as the ratio itself. This parse uses the
                // current culture, while the colon form goes through AsDoubleOrNull.
                if( double.TryParse( ratio, out var value))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Escapes a string so that it can be safely embedded in XML or HTML.
        /// </summary>
        /// <param name="str">The string to be escaped.</param>
        /// <param name="isAttribute">Whether this will be an XML attribute (quotes must be escaped).</param>
        /// <returns></returns>
        public static string EscapeXml( this string str, bool isAttribute = false )
        {
            // A null str throws here; there is no null guard.
            var sb = new StringBuilder( str.Length );
            foreach ( char c in str )
            {
                switch ( c )
                {
                    case '<': sb.Append( "&lt;" );
                        break;
                    case '>': sb.Append( "&gt;" );
                        break;
                    case '&': sb.Append( "&amp;" );
                        break;
                    // Quotes are only escaped in attribute mode, because in element text they need
                    // no escaping.
                    case '"' when isAttribute:
                        sb.Append( "&quot;" );
                        break;
                    case '\'' when isAttribute:
                        sb.Append( "&apos;" );
                        break;
                    // In attributes, XML parsers normalise raw newlines and tabs to spaces, so
                    // those characters are written as character references to survive parsing.
                    case '\n':
                        sb.Append( isAttribute ? "&#xA;" : "\n" );
                        break;
                    case '\r':
                        sb.Append( isAttribute ? "&#xD;" : "\r" );
                        break;
                    case '\t':
                        sb.Append( isAttribute ? "&#x9;" : "\t" );
                        break;
                    default:
                        sb.Append( c );
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a string to a Maui color object.
        /// </summary>
        /// <param name="color">The string to convert to a Maui color.</param>
        /// <returns>A Maui <see cref="Color"/> object or null.</returns>
        public static Color AsColor( this string color )
        {
            // ColorTypeConverter throws on input it cannot parse; AsColorOrDefault relies on that
            // exception to pick its fallback.
            return ( Color ) new ColorTypeConverter().ConvertFromInvariantString( color );
        }

        /// <summary>
        /// Converts a string to a Maui color object or uses a default string value if the string didn't contain a valid color.
        /// </summary>
        /// <param name="color">The string to convert to a Maui color.</param>
        /// <param name="defaultColorHex">The hex color string to convert to a Maui color if <paramref name="color"/> was null or invalid.</param>
        /// <returns>A Maui <see cref="Color"/> object or null</returns>
        public static Color AsColorOrDefault( this string color, string defaultColorHex = "" )
        {
            try
            {
                return AsColor( color );
            }
            catch
            {
                // With no default, a bad colour gives null and not an exception.
                if ( defaultColorHex.IsNullOrWhiteSpace() )
                {
                    return null;
                }

                // Color.FromArgb reads the default as a hex string. It is called outside the try,
                // so a bad default is not caught here.
                return Color.FromArgb( defaultColorHex );
            }
        }

        /// <summary>
        /// Appends the querystring to the string passed in
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AppendQueryString( this string parameter, string key, string value )
        {
            // A '?' anywhere in the string, including one inside a value, makes the pair join with
            // '&'.
            if ( !parameter.Contains( "?" ) )
            {
                parameter += "?";
            }
            else
            {
                parameter += "&";
            }
            // The key and value are not escaped; a caller must encode any '&', '=' or '#' itself.
            parameter = parameter + key + "=" + value;

            return parameter;
        }

        /// <summary>
        /// Converts a string to a <see cref="DateTimeOffset"/> or returns null.
        /// </summary>
        /// <param name="dateStr">The string to convert to <see cref="DateTimeOffset"/></param>
        /// <returns>The string as <see cref="DateTimeOffset"/> or null.</returns>
        public static DateTimeOffset? AsDateTimeOffsetOrNull( this string dateStr )
        {
            // Parsing uses the current culture and treats no offset as local time.
            if ( DateTimeOffset.TryParse( dateStr, out var value ) )
            {
                return value;
            }

            return null;
        }
    }
}
