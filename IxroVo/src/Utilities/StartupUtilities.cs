using Rock.Common.Mobile;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.Utilities;

using System;
using System.Threading.Tasks;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Provides support for performing startup related tasks.
    /// </summary>
    public static class StartupUtilities
    {
        #region Core Startup Methods

        /// <summary>
        /// Startup method called after the application's initial startup.
        /// </summary>
        /// <param name="startupError">An out parameter that will be a non-empty string if there was a major issue with startup. This should be displayed to the user. Display to user and exit.</param>
        public static void AppStart( out string startupError )
        {
            // startupError stays null on success. A non-null value is meant to be shown to the
            // user before exiting.
            LaunchCheck( out startupError );
        }

        /// <summary>
        /// Handles verifying that the app can startup properly and gets update data from the server. This BLOCKS the main thread until it returns.
        /// </summary>
        /// <param name="startupError">An out parameter that will be a non-empty string if there was a major issue with startup. This should be displayed to the user. Display to user and exit.</param>
        public static void LaunchCheck( out string startupError )
        {
            // Null means startup succeeded. Each failure path below sets a message and may return
            // early.
            startupError = null;

            // Spawn a few things to pre-prime. These are expensive operations
            // that when initialized will eventually be needed and would cause
            // delays when using them.
            var pretask = Task.Run( () =>
            {
                // The warmups run in parallel with the database migration and the launch packet
                // download.
                Profiler.Mark( "Warmup Json [Start]" );
                "".ToJson();
                Profiler.Mark( "Warmup Json [End]" );
            } );

            var prelava = Task.Run( () =>
            {
                Profiler.Mark( "Warmup Lava [Start]" );
                "".ResolveMergeFields( new System.Collections.Generic.Dictionary<string, object>() );
                Profiler.Mark( "Warmup Lava [End]" );
            } );

            // Ensure the database always matches the latest expected schema.
            Profiler.Mark( "Warmup Database [Start]" );
            // Version tracking is recorded before any packet or update data is applied.
            MigrateDatabase();
            Profiler.Mark( "Warmup Database [End]" );

            // attempt to get the current version data
            var getPacketTask = Task.Run( async () => 
            {
                return await ApplicationApi.GetLaunchPacket();
            } );

            try
            {
                // The download runs on the thread pool and the caller blocks here. Task.Wait wraps
                // failures in AggregateException, which InnerMostException unwraps.
                getPacketTask.Wait();
            }
            catch ( Exception e )
            {
                startupError = e.InnerMostException().Message;
                // Returning here skips waiting on the warmup tasks.
                return;
            }

            var launchPacket = getPacketTask.Result;

            // Update the database with the launch packet if we were able to
            // download it. This will probably return null because most of the
            // time the active version would match the local version.
            if ( launchPacket != null )
            {
                Profiler.Mark( "Update Packet Database [Start]" );
                // The launch packet is stored before the settings are read, so the version check
                // below sees the stored data.
                launchPacket.UpdateDatabase();
                Profiler.Mark( "Update Packet Database [End]" );

                var localSettings = LocalSettingService.GetCurrentSettings();

                // Now if our local settings don't match the active settings, download the update
                if ( localSettings == null || localSettings.VersionId < launchPacket.LatestVersionId )
                {
                    // The update runs only when there are no local settings or the local version
                    // is older. An equal or newer version skips it.
                    Profiler.Mark( "Running Application Update Process" );
                    // We're behind, so nuke existing resources by hash id, and download the package, apply new hashes,
                    // then the updated data
                    string error = null;
                    Task.Run( async () =>
                    {
                        error = await UpdateApplication( launchPacket.LatestVersionSettingsUrl );
                    } ).Wait();

                    // This is null when the update succeeds. The version check below can still
                    // replace it.
                    startupError = error;
                }
            }

            // If we don't have local app settings in the database, then
            // we were unable to connect to the server and do our update.
            var appSettings = LocalSettingService.GetCurrentSettings() ?? null;

            // Missing settings and a VersionId of 0 both mean no usable version was ever stored.
            if ( ( appSettings?.VersionId ?? 0 ) == 0 )
            {
                startupError = RockError.GetMessageFromErrorCode( IxroVo.Constants.RockErrorCode.NoServerResponse );
                // Only the success path waits for the warmups to finish.
                return;
            }

            // Wait for tasks that will get pre-initialized. There is not
            // a need to catch failures for either of these so we don't.
            Task.WaitAll( pretask, prelava );
        }

        #endregion

        #region App Update Methods

        /// <summary>
        /// Records the current application version with the version tracking service.
        /// </summary>
        private static void MigrateDatabase()
        {
            // VersionTracking.Track records the current app version and build for MAUI's version
            // history.
            Microsoft.Maui.ApplicationModel.VersionTracking.Track();
            Profiler.Mark( "Database Migration Not Required" );
        }

        /// <summary>
        /// Updates the application using on disk update packages from a given URL.
        /// </summary>
        /// <param name="LatestVersionSettingsUrl">The URL of the latest version's update package.</param>
        /// <returns>An error message if the application could not be updated; otherwise null.</returns>
        private static async Task<string> UpdateApplication( string LatestVersionSettingsUrl )
        {
            var updatePackage = await ApplicationApi.GetUpdatePackage( LatestVersionSettingsUrl );

            if ( updatePackage == null )
            {
                return RockError.GetMessageFromErrorCode( IxroVo.Constants.RockErrorCode.NoServerResponse );
            }

            // A package that needs an ABI newer than Version5 needs a newer app build. In that
            // case the update stops before the cache or database is touched.
            if ( updatePackage != null && updatePackage.RequiredAbiVersion > Rock.Common.Mobile.Enums.AssemblyAbiVersion.Version5 )
            {
                return "Application must be updated to proceed.";
            }

            Profiler.Mark( "Application Update File Downloaded" );

            // Now that we have updated our files, purge our object cache
            AppState.Current.Cache.Empty();

            // The cache is emptied before the new data is written, so no cached object outlives
            // the update.
            updatePackage.UpdateDatabase();
            Profiler.Mark( "Application Update Database Changes Completed" );
            return null;
        }

        #endregion
    }
}
