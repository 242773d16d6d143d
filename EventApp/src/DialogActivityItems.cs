/*
 * Holds one activity entry as a set of public read-write properties with no logic of its own.
 * Created and PublishedUTCDate are plain strings, so no date format is checked here.
 */
namespace EventApp
{
    public class DialogActivityItems 
    {

        public int Id { get; set; }
        public int eventId { get; set; }
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Created { get; set; }
        public string PublishedUTCDate { get; set; }
        public string NotificationType { get; set; }
        public string NotificationGroup { get; set; }
        public int SortOrder { get; set; }
        public string Group { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Code { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// An int rather than a bool, like the next property, so any value fits; unset, it is 0.
        /// </summary>
        public int EnableClientShowResults { get; set; }
        public int EnableResponseAnonymously { get; set; }
        public string ComeFrom { get; set; }
        /// <summary>
        /// Both flags start false, which is already the bool default.
        /// </summary>
        public bool isRead { get; set; } = false;
        public bool IsRespondOnlyOnce { get; set; } = false;
        public int ParentQuestionnaireId { get; set; }
        public int IndentityId { get; set; }
        /// <summary>
        /// Starts null, like every other string property here.
        /// </summary>
        public string SpeakablePublishedTime { get; set; } = null;
    }
    
}
