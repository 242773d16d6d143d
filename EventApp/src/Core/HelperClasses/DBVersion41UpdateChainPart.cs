using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    class DBVersion41UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (SQLiteConnection db = new SQLiteConnection(dbPath))
            {
                // Each ALTER has its own try, so a start-date column that already exists does not
                // keep the end-date column from being added.
                try
                {
                    db.Query<LiveStreaming>("ALTER TABLE LiveStreaming ADD COLUMN LiveStreamingStartDateUtc DATETIME DEFAULT NULL");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<LiveStreaming>("ALTER TABLE LiveStreaming ADD COLUMN LiveStreamingEndDateUtc DATETIME DEFAULT NULL");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
            }
        }
    }
}
