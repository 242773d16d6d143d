using EventApp.Models;

namespace RenleDex.Forms.Interfaces
{
    /// <summary>
    /// The local store of the signed-in participant.
    /// </summary>
    public interface IDBManager
    {
        ParticipantInfo GetMyInfo();
    }
}
