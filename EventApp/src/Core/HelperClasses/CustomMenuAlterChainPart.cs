using System;
using SQLite;
using RenleDex.Standard.Model;

using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.DB;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Adds custom menu name support to AllEvents.
    /// </summary>
    class CustomMenuAlterChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                // Each ALTER has its own try, so a column that already exists does not keep the
                // other from being added.
                try
                {

                    // DEFAULT 0 keeps custom menu names off for events stored before this step.
                    conn.Query<AllEvents>("ALTER TABLE AllEvents ADD COLUMN NeedCustomMenuNames INTEGER DEFAULT 0");
                }
                catch (Exception)
                {
                }
                try
                {
                    // Existing rows get a null LanguageCode.
                    conn.Query<AllEvents>("ALTER TABLE AllEvents ADD COLUMN LanguageCode TEXT");

                }
                catch (Exception)
                {
                }
            }
        }
    }
}
