/*
 * Opens the named cache database as a .db3 file in the personal documents folder, so "cache"
 * becomes Personal/cache.db3. Every call creates a new ExtendedSQLiteConnection, which the caller
 * then owns.
 */
using Common.Caching;
using Common.DependencyServices;
using System;
using System.IO;
using Environment = System.Environment;
using Common.Droid.Utils;


namespace Common.Droid
{

    public class SQLite_Android : ISQLite
    {
        public SQLite_Android()
        {
        }

        public Common.Caching.ExtendedSQLiteConnection GetConnection(string file)
        {
            string sqliteFilename = file + ".db3";
            // Documents folder
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = Path.Combine(documentsPath, sqliteFilename);
            // Create the connection
            ExtendedSQLiteConnection conn = new ExtendedSQLiteConnection(path, true);
            return (conn);
        }
    }
}
