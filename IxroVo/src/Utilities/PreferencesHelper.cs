using IxroVo.Commands;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Preferences live in AppState.Current.AppValues under prefixed keys, and changes go through
    /// SetDictionaryValueCommand.
    /// </summary>
    internal static class PreferencesHelper
    {
        /// <summary>
        /// Adds the prefix to a user preference key for use internal to this application.
        /// </summary>
        /// <param name="key">The key that will be used as the setting name.</param>
        /// <returns></returns>
        private static string PrefixUserPreference( string key )
        {
            // For example, key "theme" is stored as "user-preference-theme".
            return $"user-preference-{key}";
        }

        /// <summary>
        /// Gets the prefixed block settings key.
        /// </summary>
        /// <param name="blockGuid">The block global attribute identifier.</param>
        /// <param name="key">The key that will be prefixed.</param>
        /// <returns></returns>
        private static string PrefixBlockUserPreference( Guid blockGuid, string key )
        {
            // Block keys also start with "user-preference-". Because of that,
            // ClearPreferencesAsync removes them along with the global ones.
            return $"user-preference-block-{blockGuid}-{key}";
        }

        /// <summary>
        /// <para>
        /// Sets the user preference value.
        /// </para>
        /// <remarks>
        /// This method will persist the change immediately, there is no need to call the 'Save' method on the dictionary for this to take affect.
        /// <para>
        /// Setting a value to <c>nil</c> will actually remove the key. To verify if a preference has been set use the 'isUserPreferenceSet:' tag or 'isUserPreferenceSet' Lava property.
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="key">The key that will be used as the setting name.</param>
        /// <param name="value">The value to store in the setting.</param>
        public static async Task SetUserPreferenceAsync( string key, string value )
        {
            // Set the preference at the global level.
            await new SetDictionaryValueCommand( AppState.Current.AppValues )
                .ExecuteAsync( PrefixUserPreference( key ) + "=" + value );
        }

        /// <summary>
        /// <para>
        /// Sets the user preference value.
        /// </para>
        /// <remarks>
        /// This method will persist the change immediately, there is no need to call the 'Save' method on the dictionary for this to take affect.
        /// <para>
        /// Setting a value to <c>nil</c> will actually remove the key. To verify if a preference has been set use the 'isUserPreferenceSet:' tag or 'isUserPreferenceSet' Lava property.
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="keyAndValue">The key and value to store in the setting.</param>
        public static async Task SetUserPreferenceAsync( string keyAndValue )
        {
            // Set the preference at the global level.
            await new SetDictionaryValueCommand( AppState.Current.AppValues )
                .ExecuteAsync( PrefixUserPreference( keyAndValue ) );
        }

        /// <summary>
        /// Gets the user preference value for a given name (key).
        /// </summary>
        /// <param name="key">The key whose value is to be retrieved.</param>
        /// <returns>Value stored for the preference.</returns>
        public static object GetUserPreference( string key )
        {
            string preferenceKey = PrefixUserPreference( key );

            // Get the preference at the global level.
            if ( AppState.Current?.AppValues.ContainsKey( preferenceKey ) ?? false )
            {
                // The stored object is returned unconverted. A missing key or a missing AppState
                // both return an empty string, so "not set" and "set to empty" look the same.
                return AppState.Current.AppValues[preferenceKey];
            }

            return string.Empty;
        }

        /// <summary>
        /// <para>
        /// Sets the value of a block's user preferences. 
        /// </para>
        /// <remarks>
        /// This method will persist the change immediately, there is no need to call the 'Save' method on the dictionary for this to take affect.
        /// <para>
        /// Setting a value to <c>nil</c> will actually remove the key. To verify if a preference has been set use the 'isBlockUserPreferenceSet:' tag or 'isBlockUserPreferenceSet' Lava property.
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="blockGuid">The GUID of the block.</param>
        /// <param name="key">The key that will be used as the setting name.</param>
        /// <param name="value">The value to store in the setting.</param>
        public static async Task SetBlockUserPreferenceAsync( Guid blockGuid, string key, string value )
        {
            string preferenceKey = PrefixBlockUserPreference( blockGuid, key );

            // Null, empty and "[]" are sent as the bare key with no "=". That is the same key-only
            // form ClearPreferencesAsync sends for each key it clears.
            if ( value != null && value != "[]" && value != "" )
            {
                preferenceKey += "=" + value;
            }

            await new SetDictionaryValueCommand( AppState.Current.AppValues )
                .ExecuteAsync( preferenceKey );
        }

        /// <summary>
        /// Gets the value of a block's user preference for a given name (key).
        /// </summary>
        /// <param name="blockGuid">The GUID of the block.</param>
        /// <param name="key"></param>
        /// <returns>Value stored for the preference.</returns>
        public static string GetBlockUserPreference( Guid blockGuid, string key )
        {
            string preferenceKey = PrefixBlockUserPreference( blockGuid, key );

            // Get the preference at the global level.
            if ( AppState.Current?.AppValues.ContainsKey( preferenceKey ) ?? false )
            {
                // Unlike GetUserPreference, the stored value is turned into a string here.
                return AppState.Current.AppValues[preferenceKey].ToStringSafe();
            }

            return string.Empty;
        }

        /// <summary>
        /// Deletes all established user preferences.
        /// </summary>        
        public static async Task ClearPreferencesAsync()
        {
            // An empty key gives just the shared prefix, which matches both user and block
            // preferences.
            var userPreferencesPrefix = PrefixUserPreference( string.Empty );

            // The matching keys are copied to a list first, so the dictionary is not being
            // enumerated while the commands below change it.
            var settings = AppState.Current.AppValues
                .Where( x => x.Key.StartsWith( userPreferencesPrefix ) )
                .Select( x => new { Key = x.Key } )
                .ToList();

            // Keys are cleared one at a time, each command awaited before the next.
            foreach ( var setting in settings )
            {
                await new SetDictionaryValueCommand( AppState.Current.AppValues )
                    .ExecuteAsync( setting.Key );
            }
        }
    }
}
