using Microsoft.Maui.Controls;

namespace IxroVo.Droid;

/// <summary>
/// Extensions to the Resources object.
/// </summary>
public static class ResourcesExtension
{
    /// <summary>
    /// Gets the resource or default value if it doesn't exist.
    /// </summary>
    /// <typeparam name="T">The type of the resource.</typeparam>
    /// <param name="app">The application that owns the resources.</param>
    /// <param name="key">The key.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The value at the location of the requested key, or the default value.</returns>
    public static T GetResourceOrDefault<T>( this Application app, string key, T defaultValue )
    {
        // The cast throws InvalidCastException if the stored value is not a T; only a missing key
        // returns the default.
        if ( app.Resources.TryGetValue( key, out var value ) )
        {
            return ( T ) value;
        }

        return defaultValue;
    }
}
