/*
 * Internal contract for fetching a list of AllEvents for a given auth token.
 */
using RenleDex.Standard.Api;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB.IndexedDB.interfaces
{
    internal interface IEventClient
    {
        Task<List<AllEvents>> GetAllEvents(string auth);
    }
}
