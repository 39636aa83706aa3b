using System;
using System.IO;
using System.Linq;

using SQLite;

using IxroVo.Utilities;

namespace IxroVo.Data
{
    /// <summary>
    /// The Database service used by the IxroVo application
    /// </summary>
    public sealed class IxroVoDatabase
    {
        #region Constants

        /// <summary>
        /// The file name to use when creating the database file.
        /// </summary>
        private const string _dbFileName = "IxroVo.db3";

        #endregion Constants

        #region Static

        /// <summary>
        /// Singleton instance of the <see cref="IxroVoDatabase"/>.
        /// </summary>
        public static IxroVoDatabase Instance { get; } = new IxroVoDatabase();

        #endregion Static

        /// <summary>
        /// The database connection that will be made when the
        /// <see cref="IxroVoDatabase"/> is created.
        /// </summary>
        public SQLiteConnection Connection { get; }

        #region Constructors

        /// <summary>
        /// Private constructor for <see cref="IxroVoDatabase"/>. This will create the
        /// <see cref="Connection"/> to the local SQLite Database from the <see cref="_dbFileName"/>.
        /// Once the connection has been made, any tables needed for the mobile application to exist
        /// will be created, if they are missing.
        /// </summary>
        private IxroVoDatabase()
        {
            // Instance is built on the class's first use, so this constructor, including table
            // creation, runs once on that first caller's thread.
            Profiler.Mark( "Create Database Connection [Start]" );

            // Create a connection to the database.
            var dbPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), _dbFileName );
            // Create makes the file on first run. FullMutex serializes calls so this single shared
            // connection can be used from several threads. The final true makes sqlite-net store
            // DateTime values as ticks.
            this.Connection = new SQLiteConnection( dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true );

            // find any concrete classes in the same assembly that has a BaseType that
            // is generic Entity<T>>
            var tables = GetType().Assembly.GetTypes()
              .Where( t => !t.IsAbstract && !t.IsGenericType )
              .Where( t => t.BaseType != null && t.BaseType.IsGenericType )
              .Where( t => t.BaseType.GetGenericTypeDefinition() == typeof( Entity<> ) );

            // create tables if needed
            foreach ( var table in tables )
            {
                // Only direct subclasses of Entity<T> are found, because only one BaseType level
                // is checked. CreateTable adds missing tables and missing columns, but does not
                // drop or change existing columns.
                Connection.CreateTable( table );
            }

            Profiler.Mark( "Create Database Connection [End]" );
        }

        #endregion Constructors
    }
}
