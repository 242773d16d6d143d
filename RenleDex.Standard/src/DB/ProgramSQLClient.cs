using System.Collections.Generic;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// The local store of the programme items (ProgramItems rows).
    /// </summary>
    public class ProgramSQLClient : RenleDexSQLClient
    {
        public static new ProgramSQLClient GetInstance(DBManagerParams mParams)
        {
            return new ProgramSQLClient(mParams);
        }

        private ProgramSQLClient(DBManagerParams mParams) : base(mParams)
        {
        }

        /// <summary>
        /// The item with the id, or null. The event id is not needed to find it (callers pass 0).
        /// </summary>
        public ProgramItems GetItemFromProgramList(int id, int eventId)
        {
            return GetRecordById<ProgramItems>(id).Result;
        }

        public List<ProgramItems> GetProgramListWithParticipantGroups(int eventId, string groups)
        {
            return GetRecords<ProgramItems>(x => x.EventId == eventId).Result.FilterListForParticipantGroups(groups);
        }
    }
}
