// The services that the caller of RenleDex.Forms hands in through DependencyService: the feed client
// on the RenleDex server, the participants and the signed-in participant (through RenleDex.Standard),
// texts, colours, and the device's part (progress dialog, announcements, toasts), which the host shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EventApp.Models;
using Newtonsoft.Json;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Xamarin.Forms;
using ResponseModel = RenleDex.Forms.Models.ResponseModel;

namespace RenleDex.Forms.Example
{
    /// <summary>The activity feed calls of the RenleDex server; InFlight counts the open requests.</summary>
    public class FeedClient : IFeedClient
    {
        /// <summary>
        /// One HttpClient serves every feed call.
        /// </summary>
        readonly HttpClient http = new HttpClient();
        readonly Services services;
        /// <summary>
        /// Changed only through Interlocked, because requests may finish on pool threads while the
        /// host reads InFlight.
        /// </summary>
        int inFlight;

        public FeedClient(Services services) { this.services = services; }

        public int InFlight => inFlight;

        /// <summary>
        /// Posts a multipart form to BaseUrl/ActivityFeed/path with auth first, then the fields,
        /// and the post's photo as a file part when one is set. A non-success status or an
        /// HttpRequestException yields default(T), which is null for these reference types. The
        /// counter is raised before the post and lowered in finally, so WaitIdle sees the request
        /// as open for its whole span.
        /// </summary>
        async Task<T> Call<T>(string path, Dictionary<string, string> fields, FeedPost post = null)
        {
            Interlocked.Increment(ref inFlight);
            try
            {
                var form = new MultipartFormDataContent { { new StringContent(services.Auth), "auth" } };
                foreach (var field in fields)
                    form.Add(new StringContent(field.Value ?? ""), field.Key);
                if (post?.Photo != null)
                    form.Add(new ByteArrayContent(post.Photo), "Photo", "photo.jpg");
                var response = await http.PostAsync(services.Params.BaseUrl + "/ActivityFeed/" + path, form);
                if (!response.IsSuccessStatusCode)
                    return default(T);
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException)
            {
                return default(T);
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        /// <summary>
        /// Takes alternating keys and values: Fields("FirebaseId", "p1", "Comment", "hi") gives
        /// FirebaseId=p1 and Comment=hi. A trailing key without a value is dropped by the integer
        /// division, and a repeated key makes ToDictionary throw.
        /// </summary>
        static Dictionary<string, string> Fields(params string[] pairs) =>
            Enumerable.Range(0, pairs.Length / 2).ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]);

        /// <summary>
        /// A failed call yields an empty list, never null.
        /// </summary>
        public async Task<List<ActivityFeedModel>> GetActivityFeeds() =>
            await Call<List<ActivityFeedModel>>("Index", Fields()) ?? new List<ActivityFeedModel>();

        /// <summary>
        /// Has no fallback, so a failed call returns null.
        /// </summary>
        public Task<ActivityFeedModel> GetActivityFeed(string postId) => Call<ActivityFeedModel>("GetActivityFeed", Fields("FirebaseId", postId));

        /// <summary>
        /// A failed create comes back as a response with ErrorOccured set, not as null.
        /// </summary>
        public async Task<BaseResponseModel> CreateActivityFeedPost(FeedPost post) =>
            await Call<ResponseModel>("CreatePost", Fields("PostType", post.PostType, "Comment", post.Comment, "DoMoreCompress", post.DoMoreCompress.ToString()), post)
            ?? new ResponseModel { ErrorOccured = true };

        public Task<ResponseModel> EditFeedPost(string firebaseId, string postType, string text) => Answer("EditPost", "FirebaseId", firebaseId, "PostType", postType, "Comment", text);

        public Task<ResponseModel> DeleteFeedPost(string firebaseId) => Answer("DeletePost", "FirebaseId", firebaseId);

        /// <summary>
        /// A failed comment returns null here rather than a response with ErrorOccured set.
        /// </summary>
        public Task<ResponseModel> PostComments(string firebaseId, string postType, string text) =>
            Call<ResponseModel>("PostComment", Fields("FirebaseId", firebaseId, "CommentType", postType, "Comment", text));

        public Task<ResponseModel> UpdateComments(string commentId, string postType, string text) => Answer("UpdateComment", "CommentId", commentId, "CommentType", postType, "Comment", text);

        /// <summary>
        /// The flag is sent as lowercase text.
        /// </summary>
        public Task LikeUnlikePost(string firebaseId, bool isLiked) => Answer("LikeUnlike", "FirebaseId", firebaseId, "IsLiked", isLiked ? "true" : "false");

        public async Task<List<RecentActivityModel>> GetFeedInteractions() =>
            await Call<List<RecentActivityModel>>("Interactions", Fields()) ?? new List<RecentActivityModel>();

        /// <summary>Syncs the event's participants into the local store.</summary>
        public async Task LoadParticipants()
        {
            Interlocked.Increment(ref inFlight);
            try
            {
                var list = await ParticipantsAPI.GetInstance(services.Params).GetParticipants(services.Auth, services.EventId);
                lock (services.Participants)
                {
                    services.Participants.Clear();
                    foreach (var p in list ?? new List<Participant>())
                        services.Participants[p.Id] = new Participants { Id = p.Id, FirstName = p.FirstName, LastName = p.LastName };
                }
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
            }
        }

        /// <summary>
        /// Posts the alternating field pairs and turns a failed call into a response with
        /// ErrorOccured set.
        /// </summary>
        async Task<ResponseModel> Answer(string path, params string[] fields) =>
            await Call<ResponseModel>(path, Fields(fields)) ?? new ResponseModel { ErrorOccured = true };
    }

    /// <summary>Everything the pages get from DependencyService; what the device would show is kept for the host.</summary>
    public class Services : ITranslationManager, IColorManager, IDeviceInfo, IDBManager, IChatSQLClient, IShowProgressDialog,
        IAccessibilityAnnouncement, IUserSettingsManager, IGamification, IDisplayToastRewards, IKeyboardHelper, ILeftMenuManager,
        IUserProfileInformationHelper
    {
        /// <summary>
        /// The keys the pages ask for and the English text for each. GetText returns the key itself
        /// when a key is missing.
        /// </summary>
        static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "AddPhoto", "Add photo" }, { "AttachText", "Attach a picture" }, { "Cancel", "Cancel" }, { "ChooseAction", "Choose an action" },
            { "ChooseGallery", "Choose from gallery" }, { "CommentValidationMsg", "Please write a comment" }, { "DeletePost", "Delete post" },
            { "DeletingTxt", "Deleting..." }, { "EditPost", "Edit post" }, { "FeedValidationMsg", "Please write something or add a photo" },
            { "ImageSizeError", "The photo is larger than 20 MB" }, { "NewComment", "New comment" }, { "NoCameraError", "No camera available" },
            { "NoInterections", "No interactions yet" }, { "NoInternet", "No internet connection" }, { "OkMessage", "OK" },
            { "PermissionPhotos", "Allow access to your photos in the settings" }, { "PhotoPermission", "Photos cannot be picked" },
            { "PlaceHolderText", "What's on your mind?" }, { "ServerError", "Something went wrong, please try again" },
            { "Slider_ActivityFeed", "Activity feed" }, { "TakePhoto", "Take photo" }, { "TxtComment", "Comment" }, { "TxtEdit", "Edit" },
            { "TxtLike", "Like" }, { "UpdatingTxt", "Updating..." }, { "ViewPost", "Post" }, { "NewPost", "New post" },
            { "RecentActivity", "Recent activity" }, { "attachapicture_label", "Attach a picture" }, { "cmntedited_event", "Comment edited" },
            { "cmntposted_event", "Comment posted" }, { "feeddeleted_event", "Post deleted" }, { "feededited_event", "Post edited" },
            { "postSubmit", "Post" }, { "postingTxt", "Posting..." }, { "postliked_event", "Post liked" },
            { "postunliked_event", "Post unliked" }, { "viewprofile_label", "View profile" }
        };

        public Services(DBManagerParams parameters, string auth)
        {
            Params = parameters;
            Auth = auth;
            // The feed client keeps a reference back to this object to read Auth, Params and
            // EventId.
            Feed = new FeedClient(this);
        }

        public DBManagerParams Params { get; }
        public string Auth { get; }
        public FeedClient Feed { get; }
        /// <summary>
        /// Null until SignIn completes.
        /// </summary>
        public ParticipantInfo Me { get; private set; }
        public int EventId { get; private set; }
        public Dictionary<int, Participants> Participants { get; } = new Dictionary<int, Participants>();
        public RecentActivityCount InteractionsCount { get; private set; }

        /// <summary>The progress dialog's text while it shows.</summary>
        public string Progress { get; private set; }

        /// <summary>What the device said or showed besides the page (announcements, toasts).</summary>
        public List<string> Said { get; } = new List<string>();

        /// <summary>Signs in: the participant of the session, then the event's participants.</summary>
        public async Task SignIn()
        {
            var me = await ParticipantsAPI.GetInstance(Params).GetMyParticipantInfo(Auth, 0);
            Me = new ParticipantInfo { participantId = me.Id, FirstName = me.FirstName, LastName = me.LastName };
            EventId = me.EventId;
            await Feed.LoadParticipants();
        }

        public void Register()
        {
            // Every interface except IFeedClient is served by this one object. As singletons,
            // every page that resolves an interface gets these same instances.
            DependencyService.RegisterSingleton<IFeedClient>(Feed);
            DependencyService.RegisterSingleton<ITranslationManager>(this);
            DependencyService.RegisterSingleton<IColorManager>(this);
            DependencyService.RegisterSingleton<IDeviceInfo>(this);
            DependencyService.RegisterSingleton<IDBManager>(this);
            DependencyService.RegisterSingleton<IChatSQLClient>(this);
            DependencyService.RegisterSingleton<IShowProgressDialog>(this);
            DependencyService.RegisterSingleton<IAccessibilityAnnouncement>(this);
            DependencyService.RegisterSingleton<IUserSettingsManager>(this);
            DependencyService.RegisterSingleton<IGamification>(this);
            DependencyService.RegisterSingleton<IDisplayToastRewards>(this);
            DependencyService.RegisterSingleton<IKeyboardHelper>(this);
            DependencyService.RegisterSingleton<ILeftMenuManager>(this);
            DependencyService.RegisterSingleton<IUserProfileInformationHelper>(this);
        }

        /// <summary>
        /// Locked because callbacks may come from other threads while Screen reads and clears the
        /// list.
        /// </summary>
        void Say(string text)
        {
            lock (Said)
                Said.Add(text);
        }

        public string GetText(string key) => Texts.TryGetValue(key, out var text) ? text : key;

        /// <summary>
        /// Fixed colours that every page gets, whatever the event.
        /// </summary>
        public Color GetBackgroundColor() => Color.FromHex("#1C1C1C");
        public Color GetForegroundColor() => Color.White;
        public Color GetThemedBackgroundColor() => Color.FromHex("#E0E0E0");
        public Color GetThemedForegroundColor() => Color.FromHex("#1C1C1C");

        /// <summary>
        /// Reports a fixed 400 by 800 screen to the pages.
        /// </summary>
        public double GetHeight() => 800;
        public double GetWidth() => 400;
        public int iOSVersion() => 0;
        public void OpenAppSettings(string message) => Say("settings opened: " + message);
        public double GetPostImageHeight(string url) => 0;

        public ParticipantInfo GetMyInfo() => Me;

        public Participants GetParticipant(int id)
        {
            lock (Participants)
                return Participants.TryGetValue(id, out var participant) ? participant : null;
        }

        public void SaveInteractionsCount(RecentActivityCount count) => InteractionsCount = count;

        /// <summary>
        /// The progress text is kept until it is dismissed, and Screen prints it while it is
        /// non-null.
        /// </summary>
        public void showDialog(string message) => Progress = message;
        public void dissmissDialog() => Progress = null;

        public void Announce(string text) => Say("announced: " + text);

        public int GetEventId() => EventId;

        /// <summary>
        /// Blocks on the rules request. The result is true only when the event has at least one
        /// rule; a null result compares as false.
        /// </summary>
        public bool GetIfGamificationEnabled(int eventId) =>
            GamificationAPI.GetInstance(Params).GetAllGamificationRulesForEvent(Auth, eventId).GetAwaiter().GetResult()?.Count > 0;

        /// <summary>
        /// Submits the rule at once and blocks until the server answers.
        /// </summary>
        public void SavePointsToDB(int ruleId, int eventId, string itemId, bool sync, int multiplier) =>
            GamificationAPI.GetInstance(Params).SubmitGamificationRule(Auth, new PostGamificationRule { RuleId = ruleId, EventId = eventId, ItemId = itemId, MultiplierCount = multiplier })
                .GetAwaiter().GetResult();

        /// <summary>This example sets no reward thresholds.</summary>
        public bool IsAThresHoldAchieved(int eventId) => false;

        public void DisplayRewardsToast() => Say("toast: reward");

        /// <summary>
        /// Keyboard requests have no effect here.
        /// </summary>
        public void OpenKeyboard() { }
        public void HideKeyboard() { }

        /// <summary>
        /// Like the profile call below, only recorded for the next screen.
        /// </summary>
        public void ToggleMenu() => Say("side menu toggled");

        public void OpenUserProfileInformation(int participantId, Page page) => Say("profile opened: participant " + participantId);
    }
}
