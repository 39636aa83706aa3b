using System.Net.Http;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Downloads a file to the cache and opens or shares it.
    /// </summary>
    public static class DownloadHelper
    {
        /// <summary>
        /// Downloads a file and opens it with the application the device picks.
        /// </summary>
        /// <param name="fileName">The name the file is saved under.</param>
        /// <param name="url">The address of the file.</param>
        public static async Task DownloadAndLaunchAsync( string fileName, string url )
        {
            var path = await DownloadAsync( fileName, url );
            await Launcher.Default.OpenAsync( new OpenFileRequest( fileName, new ReadOnlyFile( path ) ) );
        }

        /// <summary>
        /// Downloads a file and offers it to the share sheet.
        /// </summary>
        /// <param name="fileName">The name the file is saved under.</param>
        /// <param name="url">The address of the file.</param>
        public static async Task DownloadAndShareAsync( string fileName, string url )
        {
            var path = await DownloadAsync( fileName, url );
            await Share.Default.RequestAsync( new ShareFileRequest( fileName, new ShareFile( path ) ) );
        }

        private static async Task<string> DownloadAsync( string fileName, string url )
        {
            using var client = new HttpClient();
            var path = Path.Combine( FileSystem.CacheDirectory, Path.GetFileName( fileName ) );

            await File.WriteAllBytesAsync( path, await client.GetByteArrayAsync( url ) );

            return path;
        }
    }
}
