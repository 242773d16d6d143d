using System;
using SQLite;
using RenleDex.Standard.Model;

using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.DB;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Schema step adding contact and image columns to CustomCategoryItem.
    /// </summary>
    class DBVersion48UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                try
                {

                    // All statements share one try: if a column already exists, that ALTER throws
                    // and every later statement, including the timestamp reset, is skipped.
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN Company TEXT");
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN JobTitle TEXT");
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN IsFullImage INTEGER DEFAULT 0");

                    // Resets the notification request time for all rows so notifications are
                    // requested again after the upgrade.
                    conn.Execute("UPDATE RequestedTimeUtility SET LastNotificationRequestTime = 20000101");

                }
                catch (Exception)
                {
                }
            }
        }
    }
}
