/*
 * Creates the NotificationLinkedItems and CustomMenuItemTranslations tables and resets
 * NotificationDatetime to DateTime.MinValue on every stored RequestedTimeUtility row. It runs
 * without a transaction, and it prints and swallows any exception. A failure partway therefore
 * keeps the earlier steps, and the caller sees no error.
 */
using System;
using System.Linq;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses
{

    internal class DBVersion46UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLite.SQLiteConnection(dbPath))
            {
                try
                {
                    conn.CreateTable<NotificationLinkedItems>();
                    conn.CreateTable<CustomMenuItemTranslations>();

                    var requestedTimes = conn.Table<RequestedTimeUtility>().ToList();
                    if (requestedTimes != null && requestedTimes.Any())
                    {
                        foreach (var item in requestedTimes)
                        {
                            item.NotificationDatetime = DateTime.MinValue;
                        }
                        // UpdateAll writes each changed row back, matched by its primary key.
                        conn.UpdateAll(requestedTimes);
                    }

                }
                catch (Exception ex)
                {
                    ex.Print();
                }
            }
        }
    }
}
