using System.Linq;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace EventApp.Core.HelperClasses.UserStateAPI
{
    /// <summary>
    /// The app's local user state for the state-management client: the stored dialogue items of an
    /// event that are read or answered, and the server's LastModified.
    /// </summary>
    public class UserStateLocalDB : IUserStateLocalDB
    {
        public StateEntity GetStateEntity(int eventId)
        {
            var notifications = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Notification>(x => x.eventId == eventId).Result;
            return new StateEntity
            {
                EventId = eventId,
                ReadIds = notifications.Where(x => x.IsRead).Select(x => x.Id).ToList(),
                AnsweredIds = notifications.Where(x => x.IsAnswered).Select(x => x.Id).ToList(),
                LastModified = SQLClient.getInstance().getUserStateStore(eventId)?.LastModified
            };
        }

        public void SetLastModified(int eventId, string lastModified)
        {
            SQLClient.getInstance().SetUserStateStore(new UserStateStore { EventId = eventId, LastModified = lastModified });
        }
    }
}
