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
                // Each statement has its own try, so a column that already exists skips neither
                // the other columns nor the Utility update. The ORM stores DateTime as ticks, so
                // 1 Jan 2000 is written as its ticks, 630822816000000000.
                try
                {
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN PublishedUTCDate DATETIME DEFAULT 630822816000000000");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN ShowCorrectFeedbackToClients INTEGER DEFAULT 0");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<Dialogue>("ALTER TABLE Dialogue ADD COLUMN NotificationCorrectOption TEXT");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    // Sets every Utility row.
                    db.Execute("UPDATE Utility SET NotificationDatetime = ?", new DateTime(2000, 1, 1).Ticks);
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
            }
        }
    }
}
