using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    class DBVersion39UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (SQLiteConnection db = new SQLiteConnection(dbPath))
            {
                try
                {
                    // ALTERs run before table creation, so any failure here also skips creating
                    // both new tables.
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingType TEXT");
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingLink TEXT");
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingCode TEXT");
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingAdminBaseUrl TEXT");
                    
                    // Creating the tables after the ALTERs means a rerun on a partly upgraded
                    // database fails on the first duplicate column before reaching them.
                    db.CreateTable<InfoVirtualMeetingDetails>();
                    db.CreateTable<InfoVODDetails>();
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
            }
        }
    }
}
