using System;
using System.Collections.Generic;

namespace RenleDex.Forms.Models
{
    /// <summary>
    /// A feed post as the server sends it. ActivityFeedCommentsDtos holds its comments and likes
    /// (CommentType "Comment" or "Like"). ActivityFeedPostTypeId: 1 text, 2 image, 3 image with text.
    /// </summary>
    public class ActivityFeedModel
    {
        public string FirebaseId { get; set; }
        public int ParticipantId { get; set; }
        public string Comment { get; set; }
        public bool IsApproved { get; set; }
        public int ActivityFeedPostTypeId { get; set; }
        public string ImageUrl { get; set; }
        public string SmallImageUrl { get; set; }
        public double Height { get; set; }
        public int ActivityFeedLikeCounts { get; set; }
        public int ActivityFeedCommentsCount { get; set; }
        public DateTime CreatedOn { get; set; }
        public List<CommentModel> ActivityFeedCommentsDtos { get; set; } = new List<CommentModel>();
    }

    /// <summary>
    /// Someone's like (CommentTypeId 1) or comment (2) on one of the participant's posts.
    /// </summary>
    public class RecentActivityModel
    {
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public string ActivityFeedId { get; set; }
        public int CommentTypeId { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// How many interactions there were when the participant last looked at them.
    /// </summary>
    public class RecentActivityCount
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int Count { get; set; }
        public bool IsRead { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Newest first.
    /// </summary>
    public class FeedInteractionComparer : IComparer<RecentActivityModel>
    {
        public int Compare(RecentActivityModel x, RecentActivityModel y) => y.TimeStamp.CompareTo(x.TimeStamp);
    }

    public class BaseResponseModel
    {
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// FeedPostCommentId is the id of a comment just posted.
    /// </summary>
    public class ResponseModel : BaseResponseModel
    {
        public string FeedPostCommentId { get; set; }
    }

    /// <summary>
    /// The sender of the app-wide messages (no content).
    /// </summary>
    public class ChatStartMessage
    {
    }
}
