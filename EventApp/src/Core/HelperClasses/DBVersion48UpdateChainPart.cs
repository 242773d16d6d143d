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
                // Each statement has its own try: if a column already exists, only that ALTER
                // throws, and the later statements, including the timestamp reset, still run.
                try
                {
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN Company TEXT");
                }
                catch (Exception)
                {
                }
                try
                {
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN JobTitle TEXT");
                }
                catch (Exception)
                {
                }
                try
                {
                    conn.Query<CustomCategoryItem>("ALTER TABLE CustomCategoryItem ADD COLUMN IsFullImage INTEGER DEFAULT 0");
                }
                catch (Exception)
                {
                }
                try
                {

                    // Resets the notification request time for all rows to 1 Jan 2000 (stored as
                    // ticks, as the ORM reads it) so notifications are requested again after the
                    // upgrade.
                    conn.Execute("UPDATE RequestedTimeUtility SET LastNotificationRequestTime = ?", new DateTime(2000, 1, 1).Ticks);

                }
                catch (Exception)
                {
                }
            }
        }
    }
}
