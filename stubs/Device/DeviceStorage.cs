// Stands in for the phone's storage, which MAUI Essentials leaves unimplemented on plain net10.0:
// Preferences (Android SharedPreferences, here one JSON file) and the FileSystem folders.

using System.Text.Json;

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// Preferences kept in a JSON file in the device folder: { sharedName: { key: json value } }.
    /// </summary>
    internal sealed class DevicePreferences : IPreferences
    {
        private readonly string _path;
        private readonly Dictionary<string, Dictionary<string, string>> _values;

        public DevicePreferences( string path )
        {
            _path = path;
            _values = File.Exists( path )
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>( File.ReadAllText( path ) )
                : new Dictionary<string, Dictionary<string, string>>();
        }

        public bool ContainsKey( string key, string sharedName )
        {
            lock ( _values )
            {
                return Shared( sharedName ).ContainsKey( key );
            }
        }

        public void Remove( string key, string sharedName )
        {
            lock ( _values )
            {
                Shared( sharedName ).Remove( key );
                Save();
            }
        }

        public void Clear( string sharedName )
        {
            lock ( _values )
            {
                Shared( sharedName ).Clear();
                Save();
            }
        }

        public void Set<T>( string key, T value, string sharedName )
        {
            lock ( _values )
            {
                if ( value == null )
                {
                    Shared( sharedName ).Remove( key );
                }
                else
                {
                    // Any type of value is stored as its JSON text here, whereas MAUI Preferences
                    // throws NotSupportedException for types outside its few supported ones.
                    Shared( sharedName )[key] = JsonSerializer.Serialize( value );
                }

                Save();
            }
        }

        public T Get<T>( string key, T defaultValue, string sharedName )
        {
            lock ( _values )
            {
                return Shared( sharedName ).TryGetValue( key, out var json ) ? JsonSerializer.Deserialize<T>( json ) : defaultValue;
            }
        }

        private Dictionary<string, string> Shared( string sharedName )
        {
            sharedName ??= string.Empty;

            if ( !_values.TryGetValue( sharedName, out var shared ) )
            {
                _values[sharedName] = shared = new Dictionary<string, string>();
            }

            return shared;
        }

        private void Save()
        {
            File.WriteAllText( _path, JsonSerializer.Serialize( _values ) );
        }
    }

    /// <summary>
    /// The app's folders, under the device folder; package files are read beside the program.
    /// </summary>
    internal sealed class DeviceFileSystem : IFileSystem
    {
        public DeviceFileSystem( string folder )
        {
            AppDataDirectory = Directory.CreateDirectory( Path.Combine( folder, "files" ) ).FullName;
            CacheDirectory = Directory.CreateDirectory( Path.Combine( folder, "cache" ) ).FullName;
        }

        public string CacheDirectory { get; }

        public string AppDataDirectory { get; }

        public Task<Stream> OpenAppPackageFileAsync( string filename )
        {
            // Package files come from the program's own folder here, whereas MAUI on Android reads
            // them from the app package's assets.
            return Task.FromResult<Stream>( File.OpenRead( Path.Combine( AppContext.BaseDirectory, filename ) ) );
        }

        public Task<bool> AppPackageFileExistsAsync( string filename )
        {
            return Task.FromResult( File.Exists( Path.Combine( AppContext.BaseDirectory, filename ) ) );
        }
    }
}
