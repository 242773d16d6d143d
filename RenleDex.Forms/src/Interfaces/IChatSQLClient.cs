using EventApp.Models;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    /// <summary>
    /// The local store of the event's participants (null for one removed) and of the interactions count.
    /// </summary>
    public interface IChatSQLClient
    {
        Participants GetParticipant(int id);
        void SaveInteractionsCount(RecentActivityCount count);
    }
}
