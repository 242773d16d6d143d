using System;

using RenleDex.Standard.AzureDb;
using RenleDex.Standard.Model;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;

using SQLite;
using RenleDex.Standard.Interface;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Adds per-feature request timestamps to RequestedTimeUtility.
    /// </summary>
    class RequestTimeUtilityAlterChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                // NOT NULL is allowed here only because a DEFAULT is given; SQLite rejects adding a
                // NOT NULL column without one. Existing rows get 1 Jan 2000, an early value, as the
                // ticks the ORM reads. Each ALTER has its own try: an existing column is printed
                // and the other columns are still added.
                try
                {
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastProgramRequestTime DATETIME NOT NULL DEFAULT 630822816000000000");
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                try
                {
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastCustomCategoryRequestTime DATETIME NOT NULL DEFAULT 630822816000000000");
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                try
                {
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastNotificationRequestTime DATETIME NOT NULL DEFAULT 630822816000000000");
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
            }

        }
    }
}
