using System.Collections.Generic;
using System.Threading.Tasks;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    /// <summary>
    /// The activity feed on the server: posts, their comments and likes, and the interactions with
    /// the participant's own posts.
    /// </summary>
    public interface IFeedClient
    {
        Task<List<ActivityFeedModel>> GetActivityFeeds();
        Task<ActivityFeedModel> GetActivityFeed(string postId);
        Task<BaseResponseModel> CreateActivityFeedPost(FeedPost post);
        Task<ResponseModel> EditFeedPost(string firebaseId, string postType, string text);
        Task<ResponseModel> DeleteFeedPost(string firebaseId);
        Task<ResponseModel> PostComments(string firebaseId, string postType, string text);
        Task<ResponseModel> UpdateComments(string commentId, string postType, string text);
        Task LikeUnlikePost(string firebaseId, bool isLiked);
        Task<List<RecentActivityModel>> GetFeedInteractions();
        Task LoadParticipants();
    }
}
