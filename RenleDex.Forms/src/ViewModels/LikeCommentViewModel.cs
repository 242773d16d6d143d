/*
 * Holds two display types. LikeCommentViewModel describes one like or comment; only Subtext
 * notifies, so an edited comment's text updates in place while the other fields must be set before
 * binding. RecentActivityViewModel carries one line of recent activity and raises no notifications
 * at all.
 */
using System;
using Xamarin.Forms;

namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// A like or a comment on a post: who, when, and (for a comment) its text in Subtext.
    /// </summary>
    public class LikeCommentViewModel : BaseViewModel
    {
        string subtext;

        public int CommentId { get; set; }
        public int ParticipantId { get; set; }
        public ImageSource ParticipantImage { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public bool HasParticipantTitleAndCompany { get; set; }
        /// <summary>
        /// SinglePostPage allows editing only when this is true.
        /// </summary>
        public bool IsMyComment { get; set; }
        public string Timestamp { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Subtext { get => subtext; set => Set(ref subtext, value); }
    }

    public class RecentActivityViewModel
    {
        public string InteractionString { get; set; }
        public string ParticipantImage { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public string TimeSinceLastPost { get; set; }
        public string PostId { get; set; }
    }
}
