/*
 * Opens a connection to database.db3 in the app's personal folder, giving the shared ISQLite
 * contract its Android implementation.
 */
using System.IO;
using EventApp.Core.Data.Database;
using SQLite;

namespace EventApp.Core.Droid.Data.Database
{
    public class SQLite : ISQLite
    {
        public SQLite() { }

        public SQLiteConnection GetConnection()
        {
            var filename = "database.db3";
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            // Each call returns a new connection to the same file.
            return new SQLiteConnection(Path.Combine(documentsPath, filename), true);
        }
    }
}
