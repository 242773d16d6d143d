/*
 * Exercises the feed pages end to end. Each test starts its own Backend and drives the example
 * Host with text actions such as tap, type, choose, pick and back. It then checks the returned
 * screen dump and the form fields the server received, read through Posted. Each dump begins with
 * the navigation stack and lists alerts, popups, progress indicators and announcements as text
 * lines, so order checks compare IndexOf positions. Two tests touch process-wide state, the
 * connectivity plugin's IsConnected and MessagingCenter. They rely on the assembly's
 * one-test-at-a-time setting, and the connectivity test switches IsConnected back on before it
 * leaves.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using RenleDex.Forms.Models;
using Xamarin.Forms;
using Xunit;

namespace RenleDex.Forms.Tests
{
    /// <summary>Each job of the feed pages, driven through the example's host as a user would.</summary>
    public class FeedJobTests
    {
        [Fact]
        public async Task LoadingPageSaysGoNextAndTheFeedShowsNewestFirst()
        {
            // Start returns the first screen after the loading page has sent GoNext, which must
            // leave only the feed page on the stack.
            var (backend, screen) = await Backend.Start();
            await using (backend)
            {
                Assert.Contains("message: GoNext", screen);
                Assert.Contains("stack: ActivityFeedPage\n", screen);
                // The newer post must come first, so its text appears earlier in the dump.
                Assert.True(screen.IndexOf("Anna asks") < screen.IndexOf("Bo says hi"));
            }
        }

        [Fact]
        public async Task NewTextPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // A text-only post is sent with PostType Comment and submits rule 6.
                var screen = backend.Do("tap (new post)", "type Hello all", "tap POST");
                Assert.StartsWith("stack: ActivityFeedPage\n", screen);
                Assert.True(screen.IndexOf("Hello all") < screen.IndexOf("Anna asks"));
                Assert.Equal("Comment", backend.Posted("/ActivityFeed/CreatePost").Single()["PostType"]);
                Assert.Equal("6", backend.Posted("/Gamification/SubmitRule").Single()["RuleId"]);
            }
        }

        [Fact]
        public async Task NewPhotoPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // Choosing from the gallery and picking a 1000-byte file shows a local preview
                // before posting, and after POST the image comes from the server's photo URL.
                var screen = backend.Do("tap (new post)", "tap (picture)", "choose Choose from gallery", "pick " + backend.Photo(1000));
                Assert.Contains("image: photo", screen);
                screen = backend.Do("tap POST");
                Assert.Contains("image: " + backend.Url + "/ActivityFeed/Photo/", screen);
                Assert.Equal("Image", backend.Posted("/ActivityFeed/CreatePost").Single()["PostType"]);
                // Photo posts submit rule 7 rather than 6.
                Assert.Equal("7", backend.Posted("/Gamification/SubmitRule").Single()["RuleId"]);
            }
        }

        [Fact]
        public async Task PhotoOf20MbIsTakenAndALargerOneRefused()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // 20000001 bytes is one over the limit and is refused with an alert and no
                // preview, while 20000000 is accepted, so the limit is 20,000,000 bytes inclusive.
                var screen = backend.Do("tap (new post)", "tap (picture)", "choose Take photo", "pick " + backend.Photo(20000001));
                Assert.Contains("alert:  The photo is larger than 20 MB [OK]", screen);
                Assert.DoesNotContain("image: photo", screen);
                screen = backend.Do("choose OK", "tap (picture)", "choose Take photo", "pick " + backend.Photo(20000000));
                Assert.Contains("image: photo", screen);
            }
        }

        [Fact]
        public async Task CommentOnAPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // The comment button opens the single-post page above the feed. p2 starts with two
                // comments, so one more makes three, and the request names the post by FirebaseId.
                var screen = backend.Do("tap (comment)", "type Count me in", "tap POST");
                Assert.StartsWith("stack: ActivityFeedPage > SinglePostPage\n", screen);
                Assert.Contains("Anna Berg Count me in just now", screen);
                Assert.Contains("3 Comments", screen);
                Assert.Contains("announced: Comment posted", screen);
                Assert.Equal("p2", backend.Posted("/ActivityFeed/PostComment").Single()["FirebaseId"]);
            }
        }

        [Fact]
        public async Task EditAComment()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // The path runs feed, recent activity, then the single post. Tapping the
                // participant's own comment opens it for editing, and the update is sent with
                // CommentId 4, that comment's id in the feed data.
                var screen = backend.Do("tap (interactions)", "tap liked your post", "tap My note");
                Assert.Contains("text field: My note", screen);
                screen = backend.Do("type My edited note", "tap EDIT");
                Assert.Contains("stack: ActivityFeedPage > RecentActivityPage > SinglePostPage\n", screen);
                Assert.Contains("Anna Berg My edited note", screen);
                Assert.Contains("announced: Comment edited", screen);
                Assert.Equal("4", backend.Posted("/ActivityFeed/UpdateComment").Single()["CommentId"]);
            }
        }

        [Fact]
        public async Task EditAPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // The menu on the participant's own post offers Edit post, and after EDIT the feed
                // is back on top with the new text.
                var screen = backend.Do("tap (...)", "choose Edit post");
                Assert.Contains("text field: Anna asks", screen);
                screen = backend.Do("type Anna asks again", "tap EDIT");
                Assert.StartsWith("stack: ActivityFeedPage\n", screen);
                Assert.Contains("Anna asks again", screen);
                Assert.Contains("announced: Post edited", screen);
            }
        }

        [Fact]
        public async Task LikeAndUnlike()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // p2 starts with two likes: liking makes three and unliking goes back to two, and
                // the server receives IsLiked true then false in that order.
                var screen = backend.Do("tap (like)");
                Assert.Contains("3 Likes", screen);
                Assert.Contains("(liked) Like", screen);
                screen = backend.Do("tap (liked)");
                Assert.Contains("2 Likes", screen);
                Assert.Equal(new[] { "true", "false" }, backend.Posted("/ActivityFeed/LikeUnlike").Select(f => f["IsLiked"]));
                // The unlike must still show as two likes after a visit to recent activity and
                // back.
                screen = backend.Do("tap (interactions)", "back");
                Assert.Contains("2 Likes", screen);
            }
        }

        [Fact]
        public async Task DeleteAPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // Set to true if any change to the feed's ItemsSource arrives off the UI thread;
                // the delete must update the list on the UI thread.
                bool offUiThread = false;
                // Find returns the first ListView under the root page; its source must implement
                // INotifyCollectionChanged or the cast throws.
                var feed = (INotifyCollectionChanged)Find<ListView>(backend.Host.Navigation.RootPage).ItemsSource;
                feed.CollectionChanged += (s, e) => offUiThread |= Device.IsInvokeRequired;
                var screen = backend.Do("tap (...)", "choose Delete post");
                Assert.DoesNotContain("Anna asks", screen);
                // No progress indicator may remain once the delete has finished.
                Assert.DoesNotContain("progress:", screen);
                Assert.Contains("announced: Post deleted", screen);
                Assert.False(offUiThread);
                // The deleted post stays gone after a round trip through recent activity.
                Assert.DoesNotContain("Anna asks", backend.Do("tap (interactions)", "back"));
            }
        }

        [Fact]
        public async Task ProfileAndDeleteOnAPostOpenedFromRecentActivity()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // On a post opened from recent activity, tapping the author's name opens
                // participant 1's profile, and deleting from that page sends exactly one
                // DeletePost request.
                var screen = backend.Do("tap (interactions)", "tap liked your post", "tap Anna Berg");
                Assert.Contains("profile opened: participant 1", screen);
                screen = backend.Do("tap (...)", "choose Delete post");
                Assert.Single(backend.Posted("/ActivityFeed/DeletePost"));
                Assert.DoesNotContain("progress:", screen);
            }
        }

        /// <summary>
        /// Depth-first search that returns the element itself if it is a T, else the first match
        /// among its logical children in order, or null when there is none.
        /// </summary>
        static T Find<T>(Element element) where T : Element =>
            element as T ?? ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(e => e != null);

        [Fact]
        public async Task RecentActivityListAndOpeningAPostFromIt()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // Likes on one post collapse into a single line that names one liker plus "1
                // other", and the participant's own comment on their post is left out of the list.
                var screen = backend.Do("tap (interactions)");
                Assert.Contains("Bo Ek commented on your post", screen);
                Assert.Contains("Cy Dal and 1 other liked your post", screen);
                Assert.DoesNotContain("Anna Berg commented", screen);
                screen = backend.Do("tap liked your post");
                Assert.StartsWith("stack: ActivityFeedPage > RecentActivityPage > SinglePostPage\n", screen);
                Assert.Contains("Anna asks", screen);
                Assert.Contains("Bo Ek Me too", screen);
            }
        }

        [Fact]
        public async Task RecentActivityBeforeParticipantsAreStoredAndWithABlankLastName()
        {
            // One participant's last name is blanked, the cached participants are cleared and the
            // participant list is slowed, so recent activity has to be built before names are
            // known.
            var (backend, _) = await Backend.Start(people => people.Replace("'LastName': 'Ek'", "'LastName': ''"));
            await using (backend)
            {
                backend.Slow = "/Participant/Index";
                backend.Host.Services.Participants.Clear();
                var screen = backend.Do("tap (interactions)");
                // Only the action text is required on the line of the commenter whose last name is
                // blank.
                Assert.Contains("commented on your post", screen);
                Assert.Contains("Cy Dal and 1 other liked your post", screen);
                // Three entries are expected from the four interactions in the feed data.
                Assert.Equal(3, backend.Host.Services.InteractionsCount.Count);
            }
        }

        [Fact]
        public async Task LikeListPopupAndClosingIt()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // The like count opens a popup that lists the likers, the earlier like first.
                var screen = backend.Do("tap (interactions)", "tap liked your post", "tap 2 Likes");
                Assert.Contains("popup: LikeListPopupPage", screen);
                Assert.Contains("Likes on this post:", screen);
                Assert.True(screen.IndexOf("Bo Ek") < screen.IndexOf("Cy Dal"));
                screen = backend.Do("tap Close");
                Assert.DoesNotContain("popup:", screen);
                Assert.Contains("SinglePostPage: Post", screen);
                // The closed popup no longer answers the app's ClosePopUp; the open one does.
                backend.Do("tap 2 Likes");
                // ClosePopUp is sent straight through MessagingCenter while the reopened popup is
                // showing; screen then only re-reads the dump.
                MessagingCenter.Send(new ChatStartMessage(), "ClosePopUp");
                screen = backend.Do("screen");
                Assert.DoesNotContain("popup:", screen);
                Assert.Contains("SinglePostPage: Post", screen);
            }
        }

        [Fact]
        public async Task CommentOnAPostGoneFromTheServerIsNotPostedAsANewPost()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // The comment is typed first, then the post is deleted on the server by a direct
                // form post with the same session token, so POST targets a post that no longer
                // exists.
                backend.Do("tap (comment)", "type Count me in");
                using (var http = new HttpClient())
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "auth", "anna" }, { "FirebaseId", "p2" } });
                    (await http.PostAsync(backend.Url + "/ActivityFeed/DeletePost", form)).EnsureSuccessStatusCode();
                }
                var screen = backend.Do("tap POST");
                // Exactly one PostComment is tried and no CreatePost follows, no progress is left
                // behind, and the typed text stays for another try.
                Assert.Single(backend.Posted("/ActivityFeed/PostComment"));
                Assert.Empty(backend.Posted("/ActivityFeed/CreatePost"));
                Assert.DoesNotContain("progress:", screen);
                Assert.Contains("alert:  Something went wrong, please try again [OK]", screen);
                Assert.Contains("text field: Count me in", screen);
            }
        }

        [Fact]
        public async Task BlankCommentEditAsksForTextAndOfflinePostIsNotSent()
        {
            var (backend, _) = await Backend.Start();
            await using (backend)
            {
                // A comment of only spaces counts as blank and is refused with an alert.
                var screen = backend.Do("tap (interactions)", "tap liked your post", "tap My note", "type   ", "tap EDIT");
                Assert.Contains("alert:  Please write a comment [OK]", screen);
                ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = false;
                // The connectivity state is process-wide, so finally switches it back on even when
                // an assertion fails.
                try
                {
                    // OK closes the alert and two backs return to the feed before the offline post
                    // is tried.
                    screen = backend.Do("choose OK", "back", "back", "tap (new post)", "type Hello", "tap POST");
                    Assert.Contains("alert:  No internet connection [OK]", screen);
                    Assert.Empty(backend.Posted("/ActivityFeed/CreatePost"));
                }
                finally
                {
                    ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = true;
                }
            }
        }
    }
}
