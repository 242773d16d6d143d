/*
 * Adds an integer IsCheckedIn column with default 0 to the AllEvents table, and swallows any error
 * from that statement, so running it on a database that already has the column does not throw.
 */
using System;
using EventApp.Models;

namespace EventApp.Core.HelperClasses
{
    internal class DBVersion44UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLite.SQLiteConnection(dbPath))
            {
                try
                {
                    // Query serves only to run the statement; its returned list is ignored.
                    conn.Query<AllEvents>("ALTER TABLE AllEvents ADD COLUMN IsCheckedIn INTEGER DEFAULT 0");
                }
                catch (Exception e)
                {
                }
            }
        }
    }
}
