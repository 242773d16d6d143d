/*
 * Builds the feed's view models from ActivityFeedModel posts and their comments and likes.
 * GetFeedVM is the entry point for a post. It resolves the author, using ParticipantInfo for the
 * current user and the IChatSQLClient dependency service for anyone else, then fills each display
 * field through the smaller helpers, which also build the comment and like lists. Times are shown
 * relative to the local clock and counts as English phrases. Missing profile pictures fall back to
 * a fixed placeholder image that views can detect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.ViewModels;
using Xamarin.Forms;

namespace RenleDex.Forms.Helpers
{
    /// <summary>
    /// Turns the server's feed data into what the feed views show.
    /// </summary>
    public static class FeedHelper
    {
        /// <summary>
        /// View models compare the chosen image against this name to set HasNoParticipantImage.
        /// </summary>
        const string NoProfile = "No_Profile.png";

        /// <summary>
        /// Only exactly 1 is singular: 0 gives "0 Likes", 1 "1 Like" and 5 "5 Likes".
        /// </summary>
        public static string GetLikesCountFormatted(int count) => count == 1 ? "1 Like" : count + " Likes";

        public static string GetCommentsCountFormatted(int count) => count == 1 ? "1 Comment" : count + " Comments";

        public static string GetTimeSinceLastPost(DateTime time)
        {
            // Compares against local now, so callers pass local times. Ninety minutes ago gives "1
            // h ago" and three days "3 d ago"; ten days gives the date in d MMM yyyy form. A
            // future time gives a negative span and so "just now".
            var since = DateTime.Now - time;
            if (since.TotalMinutes < 1)
                return "just now";
            if (since.TotalHours < 1)
                return (int)since.TotalMinutes + " min ago";
            if (since.TotalDays < 1)
                return (int)since.TotalHours + " h ago";
            return since.TotalDays < 7 ? (int)since.TotalDays + " d ago" : time.ToString("d MMM yyyy");
        }

        /// <summary>
        /// "Image", "ImageWithComment", "Comment", or "Invalid" when there is neither text nor photo.
        /// </summary>
        public static string GetFeedPostType(string text, byte[] image, bool isPlaceHolder)
        {
            // Placeholder text counts as no text, so a post with only the hint text and a photo is
            // "Image".
            bool hasText = !string.IsNullOrWhiteSpace(text) && !isPlaceHolder;
            bool hasImage = image != null && image.Length > 0;
            return hasImage ? (hasText ? "ImageWithComment" : "Image") : (hasText ? "Comment" : "Invalid");
        }

        /// <summary>
        /// Type ids 2 and 3 carry an image; any other id does not.
        /// </summary>
        public static bool IsPostWithImage(int postTypeId) => postTypeId == 2 || postTypeId == 3;

        /// <summary>
        /// E.g. "Bo Ek and 2 others liked your post" (commentTypeId 1 like, 2 comment).
        /// </summary>
        public static string GetFeedInteractionString(string name, int count, int commentTypeId)
        {
            // count includes the named person: 1 gives just the name, 2 adds "and 1 other", and 5
            // adds "and 4 others". Zero or less also gives just the name. Any commentTypeId other
            // than 1 reads as commented.
            string others = count > 2 ? " and " + (count - 1) + " others" : count == 2 ? " and 1 other" : "";
            return name + others + (commentTypeId == 1 ? " liked" : " commented on") + " your post";
        }

        /// <summary>
        /// The participant named, else me when the post (if any) is mine.
        /// </summary>
        static (string First, string Last, string Icon) Person(Participants participant, ActivityFeedModel feed, ParticipantInfo me)
        {
            if (participant != null)
                return (participant.FirstName, participant.LastName, participant.IconUrl);
            // An author who is neither the given participant nor the current user yields empty
            // names and no icon. These later become an empty name, no initials and the placeholder
            // image.
            if (me != null && (feed == null || feed.ParticipantId == me.participantId))
                return (me.FirstName, me.LastName, me.IconUrl);
            return ("", "", null);
        }

        public static string GetParticipantName(Participants participant, ActivityFeedModel feed, ParticipantInfo me)
        {
            var p = Person(participant, feed, me);
            // Trim removes the joining space when either part is empty.
            return (p.First + " " + p.Last).Trim();
        }

        public static string GetParticipantNameInitials(Participants participant, ActivityFeedModel feed, ParticipantInfo me)
        {
            var p = Person(participant, feed, me);
            // Takes the upper-cased first letter of each non-blank part: names starting "j" and
            // "k" give "JK", and a blank last name gives one letter.
            return string.Concat(new[] { p.First, p.Last }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => char.ToUpper(n.Trim()[0])));
        }

        public static string GetProfileImage(Participants participant, ActivityFeedModel feed, ParticipantInfo me)
        {
            var icon = Person(participant, feed, me).Icon;
            return string.IsNullOrWhiteSpace(icon) ? NoProfile : icon;
        }

        public static string GetTitleAndCompany(Participants participant) =>
            participant == null ? string.Empty : Join(participant.Title, participant.Company);

        public static string GetTitleAndCompany(ParticipantInfo me) => me == null ? string.Empty : Join(me.Title, me.Company);

        /// <summary>
        /// Blank parts are dropped so no stray comma appears; when both are blank the result is an
        /// empty string.
        /// </summary>
        static string Join(string title, string company) =>
            string.Join(", ", new[] { title, company }.Where(x => !string.IsNullOrWhiteSpace(x)));

        /// <summary>
        /// Needs feed and its comment list to be non-null. A post counts as liked when any Like
        /// entry carries the current user's id.
        /// </summary>
        public static bool GetIsLiked(ActivityFeedModel feed, ParticipantInfo me) =>
            feed.ActivityFeedCommentsDtos.Any(c => c.CommentType == "Like" && c.participantId == me?.participantId);

        public static string GetLikeFont(ActivityFeedModel feed, ParticipantInfo me) => GetIsLiked(feed, me) ? "bold" : "normal";

        public static ObservableCollection<LikeCommentViewModel> GetCommentVM(ActivityFeedModel feed, ParticipantInfo me) =>
            new ObservableCollection<LikeCommentViewModel>(Interactions(feed, me, "Comment"));

        public static List<LikeCommentViewModel> GetLikesVM(ActivityFeedModel feed, ParticipantInfo me) => Interactions(feed, me, "Like").ToList();

        /// <summary>
        /// Lazily yields one row per entry of the given type, oldest first, looking up the
        /// participant for each entry not made by the current user. GetCommentVM and GetLikesVM
        /// read the whole sequence at once.
        /// </summary>
        static IEnumerable<LikeCommentViewModel> Interactions(ActivityFeedModel feed, ParticipantInfo me, string type)
        {
            foreach (var c in feed.ActivityFeedCommentsDtos.Where(c => c.CommentType == type).OrderBy(c => c.CreatedOn))
            {
                bool mine = me != null && c.participantId == me.participantId;
                var participant = mine ? null : DependencyService.Get<IChatSQLClient>().GetParticipant(c.participantId);
                // A bare post holding only the entry's author id lets Person pick the current user
                // only for their own entries.
                var author = new ActivityFeedModel { ParticipantId = c.participantId };
                string image = GetProfileImage(participant, author, me);
                // Likes show the liker's title and company as subtext, and comments show the
                // comment text. HasParticipantTitleAndCompany is true for every comment and, for
                // likes, only when that title line is non-empty.
                yield return new LikeCommentViewModel
                {
                    CommentId = c.Id,
                    ParticipantId = c.participantId,
                    ParticipantName = GetParticipantName(participant, author, me),
                    ParticipantInitials = GetParticipantNameInitials(participant, author, me),
                    ParticipantImage = image,
                    HasNoParticipantImage = image == NoProfile,
                    Subtext = type == "Like" ? (mine ? GetTitleAndCompany(me) : GetTitleAndCompany(participant)) : c.Comment,
                    HasParticipantTitleAndCompany = type != "Like" || !string.IsNullOrEmpty(mine ? GetTitleAndCompany(me) : GetTitleAndCompany(participant)),
                    IsMyComment = mine,
                    CreatedOn = c.CreatedOn,
                    Timestamp = GetTimeSinceLastPost(c.CreatedOn.ToLocalTime())
                };
            }
        }

        /// <summary>
        /// A post of the feed as its cell shows it.
        /// </summary>
        public static ActivityFeedViewModel GetFeedVM(ActivityFeedModel feed, ParticipantInfo me)
        {
            // The current user's own post needs no lookup. Anyone else's post, or any post when
            // there is no current user, is looked up through the dependency service.
            var participant = feed.ParticipantId == me?.participantId ? null : DependencyService.Get<IChatSQLClient>().GetParticipant(feed.ParticipantId);
            string image = GetProfileImage(participant, feed, me);
            string titleAndCompany = participant == null ? GetTitleAndCompany(me) : GetTitleAndCompany(participant);
            // LikesCount and CommentsCount come from the server's counters, while the like flags
            // and both lists each rescan the comment list.
            return new ActivityFeedViewModel
            {
                FirebaseId = feed.FirebaseId,
                ParticipantId = feed.ParticipantId,
                ParticipantName = GetParticipantName(participant, feed, me),
                ParticipantTitleAndCompany = titleAndCompany,
                HasParticipantTitleAndCompany = titleAndCompany != string.Empty,
                ParticipantImage = image,
                HasNoParticipantImage = image == NoProfile,
                ParticipantInitials = GetParticipantNameInitials(participant, feed, me),
                PostText = feed.Comment,
                IsPostApproved = feed.IsApproved,
                IsMyPost = feed.ParticipantId == me?.participantId,
                IsPostWithImage = IsPostWithImage(feed.ActivityFeedPostTypeId),
                PostImage = feed.SmallImageUrl,
                LargeImage = feed.ImageUrl,
                PostImageHeight = feed.Height,
                TimeSinceLastPost = GetTimeSinceLastPost(feed.CreatedOn.ToLocalTime()),
                LikesCount = GetLikesCountFormatted(feed.ActivityFeedLikeCounts),
                CommentsCount = GetCommentsCountFormatted(feed.ActivityFeedCommentsCount),
                LikeFont = GetLikeFont(feed, me),
                IsLiked = GetIsLiked(feed, me),
                Comments = feed.ActivityFeedCommentsDtos,
                CommentList = GetCommentVM(feed, me),
                LikeList = GetLikesVM(feed, me)
            };
        }
    }
}
