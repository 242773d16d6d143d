/*
 * Extends the repository contract with fetching ProgramItems by auth token and a string event id,
 * and with marking a program in or out for an int event id.
 */
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenleDex.Standard.DBInterface
{
    public interface IProgramClient : IRenleDexDBRepo
    {
        Task<System.Collections.Generic.List<ProgramItems>> GetProgramItems(string auth, string eventId);
        Task MarkMyProgram(int programId, bool isMyProgram, int eventId);
    }
}
