/*
 * Extends the repository contract with one call that fetches Notification lists by auth token and
 * a string event id.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface IDialogueClient : IRenleDexDBRepo
    {
        Task<System.Collections.Generic.List<Notification>> GetDialogueItems(string auth, string eventId);
    }
}
