using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Rock
{
    /// <summary>
    /// General helper extension methods used across the app.
    /// </summary>
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Returns the text of the object, or an empty string when it is null.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The text of the object.</returns>
        public static string ToStringSafe( this object obj )
        {
            return obj?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Determines whether the object is null.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the object is null.</returns>
        public static bool IsNull( this object obj )
        {
            return obj == null;
        }

        /// <summary>
        /// Determines whether the object is not null.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns><c>true</c> if the object is not null.</returns>
        public static bool IsNotNull( this object obj )
        {
            return obj != null;
        }

        /// <summary>
        /// Serializes the object to JSON.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>The JSON text.</returns>
        public static string ToJson( this object obj )
        {
            return JsonConvert.SerializeObject( obj );
        }

        /// <summary>
        /// Deserializes the JSON text, or returns the type's default (null) when the text is empty
        /// or is not valid JSON for the type.
        /// </summary>
        /// <typeparam name="T">The type to read.</typeparam>
        /// <param name="json">The JSON text.</param>
        /// <returns>The object read, or the default.</returns>
        public static T FromJsonOrNull<T>( this string json )
        {
            if ( string.IsNullOrWhiteSpace( json ) )
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>( json );
            }
            catch ( JsonException )
            {
                return default;
            }
        }

        /// <summary>
        /// Gets the value of the named property of the object, or the value of the key when the
        /// object is a dictionary. Null when there is no such property or key.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyName">The name of the property or key.</param>
        /// <returns>The value or null.</returns>
        public static object GetPropertyValue( this object obj, string propertyName )
        {
            if ( obj == null || propertyName == null )
            {
                return null;
            }

            if ( obj is IDictionary<string, object> dictionary )
            {
                return dictionary.TryGetValue( propertyName, out var value ) ? value : null;
            }

            if ( obj is IDictionary legacyDictionary )
            {
                return legacyDictionary.Contains( propertyName ) ? legacyDictionary[propertyName] : null;
            }

            var property = obj.GetType().GetProperty( propertyName, BindingFlags.Public | BindingFlags.Instance );

            return property != null && property.GetIndexParameters().Length == 0 ? property.GetValue( obj ) : null;
        }

        /// <summary>
        /// Reads the rest of the stream into a byte array.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>The bytes read.</returns>
        public static byte[] ReadBytesToEnd( this Stream stream )
        {
            using ( var memoryStream = new MemoryStream() )
            {
                stream.CopyTo( memoryStream );

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Returns the number of the enum value.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The number, or 0 when the value is null.</returns>
        public static int ConvertToInt( this Enum value )
        {
            return value == null ? 0 : Convert.ToInt32( value );
        }

        /// <summary>
        /// Returns the name of the enum value, with spaces between its words when asked.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <param name="splitCaseWords">Whether to put spaces between the words of the name.</param>
        /// <returns>The name, or an empty string when the value is null.</returns>
        public static string ConvertToString( this Enum value, bool splitCaseWords = true )
        {
            if ( value == null )
            {
                return string.Empty;
            }

            return splitCaseWords ? value.ToString().SplitCase() : value.ToString();
        }

        /// <summary>
        /// Returns the text of the <see cref="DescriptionAttribute"/> of the enum value, or null
        /// when it has none.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The description or null.</returns>
        public static string GetDescription( this Enum value )
        {
            return value?.GetType().GetField( value.ToString() )?.GetCustomAttribute<DescriptionAttribute>()?.Description;
        }

        /// <summary>
        /// Determines whether the Guid is <see cref="Guid.Empty"/>.
        /// </summary>
        /// <param name="guid">The Guid.</param>
        /// <returns><c>true</c> if the Guid is empty.</returns>
        public static bool IsEmpty( this Guid guid )
        {
            return guid == Guid.Empty;
        }

        /// <summary>
        /// Returns the first day of the week the date falls in.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="startOfWeek">The day a week starts on.</param>
        /// <returns>The date of the first day of the week.</returns>
        public static DateTime StartOfWeek( this DateTime date, DayOfWeek startOfWeek )
        {
            var diff = ( 7 + ( date.DayOfWeek - startOfWeek ) ) % 7;

            return date.AddDays( -diff ).Date;
        }

        /// <summary>
        /// Returns the last day of the week the date falls in.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="startOfWeek">The day a week starts on.</param>
        /// <returns>The date of the last day of the week.</returns>
        public static DateTime EndOfWeek( this DateTime date, DayOfWeek startOfWeek )
        {
            return date.StartOfWeek( startOfWeek ).AddDays( 6 );
        }

        /// <summary>
        /// Determines whether the sequence is null or has no items.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="items">The sequence.</param>
        /// <returns><c>true</c> if the sequence is null or empty.</returns>
        public static bool IsNullOrEmpty<T>( this IEnumerable<T> items )
        {
            return items == null || !items.Any();
        }

        /// <summary>
        /// Determines whether the sequence has any items.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="items">The sequence.</param>
        /// <returns><c>true</c> if the sequence is not null and has an item.</returns>
        public static bool IsNotNullOrEmpty<T>( this IEnumerable<T> items )
        {
            return items != null && items.Any();
        }

        /// <summary>
        /// Gets the value stored under the key, or the default (null) when there is none.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="key">The key.</param>
        /// <returns>The value or the default.</returns>
        public static TValue GetValueOrNull<TKey, TValue>( this IDictionary<TKey, TValue> dictionary, TKey key )
        {
            if ( dictionary == null || key == null )
            {
                return default;
            }

            return dictionary.TryGetValue( key, out var value ) ? value : default;
        }

        /// <summary>
        /// Stores the value under the key, replacing any value already there.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void AddOrReplace<TKey, TValue>( this IDictionary<TKey, TValue> dictionary, TKey key, TValue value )
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Stores the value under the key unless the key is already there.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void AddOrIgnore<TKey, TValue>( this IDictionary<TKey, TValue> dictionary, TKey key, TValue value )
        {
            if ( !dictionary.ContainsKey( key ) )
            {
                dictionary.Add( key, value );
            }
        }

        /// <summary>
        /// Builds a query string, with its leading '?', from the keys and values; an empty string
        /// when there are none.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The query string.</returns>
        public static string ConvertToQueryString( this IDictionary<string, string> parameters )
        {
            if ( parameters == null || parameters.Count == 0 )
            {
                return string.Empty;
            }

            return "?" + string.Join( "&", parameters.Select( p => $"{Uri.EscapeDataString( p.Key )}={Uri.EscapeDataString( p.Value ?? string.Empty )}" ) );
        }
    }
}
