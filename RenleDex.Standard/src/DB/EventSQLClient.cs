using System.Threading.Tasks;
using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// The local list of the user's events.
    /// </summary>
    public class EventSQLClient : RenleDexSQLClient
    {
        public static new EventSQLClient GetInstance(DBManagerParams mParams)
        {
            return new EventSQLClient(mParams);
        }

        private EventSQLClient(DBManagerParams mParams) : base(mParams)
        {
        }

        /// <summary>
        /// The event with its children, or null when it is not in the list.
        /// </summary>
        public Task<AllEvents> GetEventFromEventList(int eventId)
        {
            return GetRecordById<AllEvents>(eventId);
        }
    }
}
