using RenleDex.Standard.Model;

namespace RenleDex.Standard.DB
{
    /// <summary>
    /// The local store of the dialogue items (Notification rows with their options and linked items).
    /// </summary>
    public class DialogueSQLClient : RenleDexSQLClient
    {
        public static new DialogueSQLClient GetInstance(DBManagerParams mParams)
        {
            return new DialogueSQLClient(mParams);
        }

        private DialogueSQLClient(DBManagerParams mParams) : base(mParams)
        {
        }

        public void UpdateIsReadDialogue(int id)
        {
            var notification = GetRecordById<Notification>(id).Result;
            if (notification != null)
            {
                notification.IsRead = true;
                UpdateRecord(notification);
            }
        }

        /// <summary>
        /// Marks the item answered, keeping the typed answer when one is given.
        /// </summary>
        public void UpdateNotificationAnswred(int id, string textAnswer = null)
        {
            var notification = GetRecordById<Notification>(id).Result;
            if (notification != null)
            {
                notification.IsAnswered = true;
                notification.TextAnswer = textAnswer ?? notification.TextAnswer;
                UpdateRecord(notification);
            }
        }
    }
}
