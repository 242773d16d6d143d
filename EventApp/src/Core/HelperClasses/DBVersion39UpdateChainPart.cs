/*
 * Upgrades the SQLite database at dbPath by adding four text columns to CustomCategories and
 * creating the InfoVirtualMeetingDetails and InfoVODDetails tables. Every failure is written to
 * the console and swallowed, so Execute never throws from these statements.
 */
using System;
using EventApp.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    class DBVersion39UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            // The connection lives only for this call and is disposed when the using block ends.
            using (SQLiteConnection db = new SQLiteConnection(dbPath))
            {
                // Each ALTER has its own try, so a column that already exists after a partial
                // earlier upgrade skips neither the other columns nor the two new tables.
                try
                {
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingType TEXT");
                }
                catch (Exception e)
                {
                    // Only the message is printed, so a failed ALTER leaves that column absent
                    // while the upgrade carries on.
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingLink TEXT");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingCode TEXT");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    db.Query<CustomCategories>("ALTER TABLE CustomCategories ADD COLUMN VirtualMeetingAdminBaseUrl TEXT");
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                try
                {
                    // Both tables share one try, so if the first CreateTable throws, the second
                    // table is not created.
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
