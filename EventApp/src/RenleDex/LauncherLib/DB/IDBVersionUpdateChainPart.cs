/*
 * Internal interface whose one method, Execute, takes a database path string and returns nothing.
 */
using System;

namespace RenleDex.LauncherLib.DB
{
    interface IDBVersionUpdateChainPart
    {
        void Execute(String dbPath);
    }
}
