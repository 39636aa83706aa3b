using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rock
{
    /// <summary>
    /// General helper extension methods used across the app.
    /// </summary>
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// The words, in lower case, that read as a true value.
        /// </summary>
        private static readonly string[] _trueStrings = { "true", "yes", "t", "y", "1" };

        /// <summary>
        /// The words, in lower case, that read as a false value.
        /// </summary>
        private static readonly string[] _falseStrings = { "false", "no", "f", "n", "0" };

        /// <summary>
        /// Determines whether the string is null, empty or only white space.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns><c>true</c> if the string has no visible characters.</returns>
        public static bool IsNullOrWhiteSpace( this string str )
        {
            return string.IsNullOrWhiteSpace( str );
        }

        /// <summary>
        /// Determines whether the string has any characters other than white space.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns><c>true</c> if the string has visible characters.</returns>
        public static bool IsNotNullOrWhiteSpace( this string str )
        {
            return !string.IsNullOrWhiteSpace( str );
        }

        /// <summary>
        /// Returns the string, or the alternate value when the string is null or empty.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="alternate">The value to use when the string is empty.</param>
        /// <returns>The string or the alternate value.</returns>
        public static string IfEmpty( this string str, string alternate )
        {
            return string.IsNullOrEmpty( str ) ? alternate : str;
        }

        /// <summary>
        /// Reads the string as a boolean: "true", "yes", "t", "y" and "1" (any case) are true,
        /// anything else is false.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="resultIfNullOrEmpty">The result when the string is null or empty.</param>
        /// <returns>The boolean value.</returns>
        public static bool AsBoolean( this string str, bool resultIfNullOrEmpty = false )
        {
            if ( string.IsNullOrWhiteSpace( str ) )
            {
                return resultIfNullOrEmpty;
            }

            return _trueStrings.Contains( str.Trim().ToLowerInvariant() );
        }

        /// <summary>
        /// Reads the string as a boolean, or null when it is neither a true nor a false word
        /// ("false", "no", "f", "n", "0").
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The boolean value or null.</returns>
        public static bool? AsBooleanOrNull( this string str )
        {
            var value = str?.Trim().ToLowerInvariant();

            if ( _trueStrings.Contains( value ) )
            {
                return true;
            }

            return _falseStrings.Contains( value ) ? false : null;
        }

        /// <summary>
        /// Reads the string as an integer, or 0 when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The integer value.</returns>
        public static int AsInteger( this string str )
        {
            return str.AsIntegerOrNull() ?? 0;
        }

        /// <summary>
        /// Reads the string as an integer, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The integer value or null.</returns>
        public static int? AsIntegerOrNull( this string str )
        {
            return int.TryParse( str?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value ) ? value : null;
        }

        /// <summary>
        /// Reads the string as a double, or 0 when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The double value.</returns>
        public static double AsDouble( this string str )
        {
            return str.AsDoubleOrNull() ?? 0;
        }

        /// <summary>
        /// Reads the string as a double, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The double value or null.</returns>
        public static double? AsDoubleOrNull( this string str )
        {
            return double.TryParse( str?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value ) ? value : null;
        }

        /// <summary>
        /// Reads the string as a decimal, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The decimal value or null.</returns>
        public static decimal? AsDecimalOrNull( this string str )
        {
            return decimal.TryParse( str?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var value ) ? value : null;
        }

        /// <summary>
        /// Reads the string as a date and time, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The date and time or null.</returns>
        public static DateTime? AsDateTime( this string str )
        {
            if ( DateTime.TryParse( str, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value )
                || DateTime.TryParse( str, out value ) )
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Reads the string as a date and time with offset, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The date and time or null.</returns>
        public static DateTimeOffset? AsDateTimeOffsetOrNull( this string str )
        {
            if ( DateTimeOffset.TryParse( str, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value )
                || DateTimeOffset.TryParse( str, out value ) )
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Reads the string as a Guid, or <see cref="Guid.Empty"/> when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The Guid value.</returns>
        public static Guid AsGuid( this string str )
        {
            return str.AsGuidOrNull() ?? Guid.Empty;
        }

        /// <summary>
        /// Reads the string as a Guid, or null when it is not one.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The Guid value or null.</returns>
        public static Guid? AsGuidOrNull( this string str )
        {
            return Guid.TryParse( str?.Trim(), out var value ) ? value : null;
        }

        /// <summary>
        /// Reads each string as a Guid, leaving out those that are not one.
        /// </summary>
        /// <param name="strings">The strings.</param>
        /// <returns>The Guid values.</returns>
        public static List<Guid> AsGuidList( this IEnumerable<string> strings )
        {
            return strings?.Select( s => s.AsGuidOrNull() ).Where( g => g.HasValue ).Select( g => g.Value ).ToList() ?? new List<Guid>();
        }

        /// <summary>
        /// Reads the string as a value of the enum, by name (any case) or by number.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="str">The string.</param>
        /// <param name="defaultValue">The value when the string is not a value of the enum; the enum's default when not given.</param>
        /// <returns>The enum value.</returns>
        public static T ConvertToEnum<T>( this string str, T? defaultValue = null ) where T : struct, Enum
        {
            return str.ConvertToEnumOrNull<T>() ?? defaultValue ?? default;
        }

        /// <summary>
        /// Reads the string as a value of the enum, by name (any case, split words too: "Future Follow Up")
        /// or by number, or null when it is neither.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="str">The string.</param>
        /// <returns>The enum value or null.</returns>
        public static T? ConvertToEnumOrNull<T>( this string str ) where T : struct, Enum
        {
            if ( string.IsNullOrWhiteSpace( str ) || !Enum.TryParse<T>( str.Replace( " ", string.Empty ), true, out var value ) )
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Splits the string on the delimiters '|', ',' and ';' (and on white space when asked),
        /// leaving out empty entries.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="whitespace">Whether white space also separates values.</param>
        /// <returns>The values.</returns>
        public static string[] SplitDelimitedValues( this string str, bool whitespace = true )
        {
            if ( str == null )
            {
                return new string[0];
            }

            var pattern = whitespace ? @"[\|,;\s]+" : @"[\|,;]+";

            return Regex.Split( str, pattern ).Where( s => s.Length > 0 ).ToArray();
        }

        /// <summary>
        /// Splits the string on the delimiter, leaving out empty entries.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="delimiter">The delimiter.</param>
        /// <returns>The values.</returns>
        public static string[] SplitDelimitedValues( this string str, string delimiter )
        {
            return str?.Split( delimiter, StringSplitOptions.RemoveEmptyEntries ) ?? new string[0];
        }

        /// <summary>
        /// Puts a space between the words of a PascalCase or camelCase string, e.g. "FutureFollowUp"
        /// becomes "Future Follow Up".
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The words separated by spaces.</returns>
        public static string SplitCase( this string str )
        {
            if ( str == null )
            {
                return null;
            }

            return Regex.Replace( Regex.Replace( str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2" ), @"(\p{Ll})(\P{Ll})", "$1 $2" );
        }

        /// <summary>
        /// Returns the plural form of an English noun when the condition holds, otherwise the noun
        /// as it is.
        /// </summary>
        /// <param name="str">The noun.</param>
        /// <param name="condition">Whether to make it plural.</param>
        /// <returns>The noun, plural when asked.</returns>
        public static string PluralizeIf( this string str, bool condition )
        {
            if ( !condition || string.IsNullOrEmpty( str ) )
            {
                return str;
            }

            if ( Regex.IsMatch( str, "[^aeiouAEIOU][yY]$" ) )
            {
                return str.Substring( 0, str.Length - 1 ) + "ies";
            }

            return Regex.IsMatch( str, "(s|x|z|ch|sh)$", RegexOptions.IgnoreCase ) ? str + "es" : str + "s";
        }

        /// <summary>
        /// Joins the strings with the separator.
        /// </summary>
        /// <param name="items">The strings.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The joined string.</returns>
        public static string JoinStrings( this IEnumerable<string> items, string separator )
        {
            return string.Join( separator, items );
        }

        /// <summary>
        /// Joins the strings with the delimiter.
        /// </summary>
        /// <param name="items">The strings.</param>
        /// <param name="delimiter">The delimiter.</param>
        /// <returns>The joined string.</returns>
        public static string AsDelimited( this IEnumerable<string> items, string delimiter )
        {
            return string.Join( delimiter, items );
        }
    }
}
