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
                try
                {
                    // If the first ALTER throws, the end-date column is never added, and the error
                    // is only written to the console.
                    db.Query<LiveStreaming>("ALTER TABLE LiveStreaming ADD COLUMN LiveStreamingStartDateUtc DATETIME DEFAULT NULL");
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
