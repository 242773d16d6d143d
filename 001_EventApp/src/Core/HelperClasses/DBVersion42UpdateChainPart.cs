using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    class DBVersion42UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (SQLiteConnection db = new SQLiteConnection(dbPath))
            {
                try
                {
                    // Statements share one try with no transaction, so the first failure, such as
                    // a column that already exists, skips every later step while earlier ones stay
                    // applied.
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN PublishedUTCDate DATETIME DEFAULT 20000101");
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN ShowCorrectFeedbackToClients INTEGER DEFAULT 0");
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN NotificationCorrectOption TEXT");
                    // Sets every Utility row; this runs only if all three ALTERs succeeded.
                    db.Execute("UPDATE Utility SET NotificationDatetime = 20000101");   
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
            }
        }
    }
}
