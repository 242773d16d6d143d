using System.Collections.Generic;
using System.Collections.ObjectModel;
using RenleDex.Forms.PageModels.Base;
using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.PageModels
{
    public class ActivityFeedPageModel : BasePageModel
    {
    }

    /// <summary>
    /// What PostPage does: a new post (no flag), a comment on feedModel (IsComment), an edit of
    /// cmntModel (IsCommentUpdate) or of feedModel's text (IsEditPost).
    /// </summary>
    public class PostPageModel : BasePageModel
    {
        public bool Attach { get; set; }
        public string SubmitButton { get; set; }
        public bool IsComment { get; set; }
        public bool IsCommentUpdate { get; set; }
        public bool IsEditPost { get; set; }
        public string EditText { get; set; }
        public ActivityFeedViewModel feedModel { get; set; }
        public LikeCommentViewModel cmntModel { get; set; }
        public ObservableCollection<LikeCommentViewModel> CommentList { get; set; }
    }

    public class SinglePostPageModel : BasePageModel
    {
        public ActivityFeedViewModel Post { get; set; }
        public List<LikeCommentViewModel> LikeList { get; set; }
        public ObservableCollection<LikeCommentViewModel> CommentList { get; set; }
        public string LargeImageUrl { get; set; }
    }
}
