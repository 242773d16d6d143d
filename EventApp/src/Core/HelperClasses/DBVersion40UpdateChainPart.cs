/*
 * Drops the FrPNameDen column from the ChatMessage table of the SQLite database at the given path,
 * as one step of a chain of database version updates.
 */
using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    class DBVersion40UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (SQLiteConnection db = new SQLiteConnection(dbPath))
            {
                try
                {
                    db.Query<CustomCategories>("ALTER TABLE ChatMessage DROP COLUMN FrPNameDen;");
                }
                catch (Exception e)
                {
                    // Errors are only written to the console, so Execute still returns normally if
                    // the column is already gone.
                    Console.Write(e.Message);
                }
            }
        }
    }
}
