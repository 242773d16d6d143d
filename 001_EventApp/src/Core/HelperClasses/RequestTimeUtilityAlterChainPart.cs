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
                try
                {
                    // NOT NULL is allowed here only because a DEFAULT is given; SQLite rejects
                    // adding a NOT NULL column without one. Existing rows get 20000101, an early
                    // value.
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastProgramRequestTime DATETIME NOT NULL DEFAULT 20000101");
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastCustomCategoryRequestTime DATETIME NOT NULL DEFAULT 20000101");
                    conn.Query<RequestedTimeUtility>(@"ALTER TABLE RequestedTimeUtility ADD COLUMN LastNotificationRequestTime DATETIME NOT NULL DEFAULT 20000101");
                }
                catch (Exception ex)
                {
                    // An existing column aborts the rest of the batch; the error is printed and
                    // the upgrade continues.
                    ex.Print();
                }
            }

        }
    }
}
