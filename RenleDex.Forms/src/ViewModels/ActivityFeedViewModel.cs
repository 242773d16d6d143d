/*
 * Holds what a feed cell shows for one post. Plain auto-properties raise no change events, so they
 * must be set before the view binds. PostText, LikesCount, CommentsCount and LikeFont notify
 * through BaseViewModel.Set, so edits to them show at once. LikeColor and IconType are computed
 * from isLiked, so the IsLiked setter raises their notifications too.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RenleDex.Forms.Models;
using Xamarin.Forms;

namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// A feed post as a cell shows it; what the user changes (text, like, counts) notifies.
    /// </summary>
    public class ActivityFeedViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields of the notifying properties; the LikeColor and IconType getters read
        /// isLiked directly.
        /// </summary>
        string postText, likesCount, commentsCount, likeFont;
        bool isLiked;

        public string FirebaseId { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantTitleAndCompany { get; set; }
        public bool HasParticipantTitleAndCompany { get; set; }
        public string ParticipantImage { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool IsPostApproved { get; set; }
        public bool IsMyPost { get; set; }
        public bool IsPostWithImage { get; set; }
        public string PostImage { get; set; }
        public string LargeImage { get; set; }
        public double PostImageHeight { get; set; }
        public string TimeSinceLastPost { get; set; }
        public List<CommentModel> Comments { get; set; }
        /// <summary>
        /// Created empty with the model, so a new post has an empty, never-null list. It is
        /// observable, so layouts bound to it see comments being added or removed.
        /// </summary>
        public ObservableCollection<LikeCommentViewModel> CommentList { get; set; } = new ObservableCollection<LikeCommentViewModel>();
        /// <summary>
        /// A plain list, also never null at start; adding to it raises no notification.
        /// </summary>
        public List<LikeCommentViewModel> LikeList { get; set; } = new List<LikeCommentViewModel>();

        public string PostText { get => postText; set => Set(ref postText, value); }
        public string LikesCount { get => likesCount; set => Set(ref likesCount, value); }
        public string CommentsCount { get => commentsCount; set => Set(ref commentsCount, value); }
        public string LikeFont { get => likeFont; set => Set(ref likeFont, value); }

        /// <summary>
        /// Also sets the like glyph and colour; notifies even when set to the value it has.
        /// </summary>
        public bool IsLiked
        {
            get => isLiked;
            set
            {
                Set(ref isLiked, value);
                // LikeColor and IconType have no setters, so this is the only place their change
                // is announced.
                OnPropertyChanged(nameof(LikeColor));
                OnPropertyChanged(nameof(IconType));
            }
        }

        /// <summary>
        /// Liked gives a fixed blue built from a hex string, and not liked gives gray.
        /// </summary>
        public Color LikeColor => isLiked ? Color.FromHex("#1877F2") : Color.Gray;

        /// <summary>
        /// Returns one of two glyph strings, picked by isLiked.
        /// </summary>
        public string IconType => isLiked ? "\uF164" : "\uF087";
    }
}
