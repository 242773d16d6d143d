/*
 * Shows recent interactions on activity feed posts, one row per post and interaction type, and
 * opens the post when a row is tapped. The constructor binds the page chrome to the binding
 * context, starts loading participants in the background and then calls SetUI without awaiting it.
 * SetUI fetches the interactions and waits for that load. It drops interactions from participants
 * with no local record and from the current user, then groups the rest. It replaces the page
 * content with a list only when something remains, and it stores a read count of the interactions.
 * Tapping a row fetches the full post, builds its view model and pushes a single post page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RenleDex.Forms.Interfaces;
using EventApp.Models;
using RenleDex.Forms.Controls;
using RenleDex.Forms.ViewModels;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using System.Collections.ObjectModel;
using FFImageLoading.Transformations;

namespace RenleDex.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentActivityPage : TemplatedBasePage
    {
        /// <summary>
        /// Rows shown by the list; created in SetUI only when interactions remain after filtering,
        /// so it stays null otherwise.
        /// </summary>
        ObservableCollection<RecentActivityViewModel> recentList;
        /// <summary>
        /// Current user's info, read in SetUI and used both to filter out the user's own
        /// interactions and to build initials.
        /// </summary>
        ParticipantInfo myInfo;
        /// <summary>
        /// Margin for the list on iOS; set in SetUI just before the list is built.
        /// </summary>
        Thickness iOSThickness;
        /// <summary>
        /// Unwrapped load task, awaited in SetUI before any local participant lookup.
        /// </summary>
        Task participantsLoaded;

        public RecentActivityPage ()
        {
            InitializeComponent ();

            // This label stays visible as long as SetUI does not replace Content, which is the
            // case when nothing remains after filtering or when an error is caught.
            NoInterectLabel.Text = DependencyService.Get<ITranslationManager>().GetText("NoInterections");
            NoInterectLabel.labelTYpe = "noactivityfeed";
            NoInterectLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            // Title, right button and bubble count come from the binding context's properties of
            // the same names, so they follow whatever page model is set on the page.
            this.SetBinding(Page.TitleProperty, new Binding("Title"));
            this.SetBinding(TemplatedBasePage.RightButtonProperty, new Binding("RightButton"));
            this.SetBinding(TemplatedBasePage.BubbleCountLabelProperty, new Binding("BubbleCountLabel"));
            this.SetBinding(TemplatedBasePage.IsVisibleBubbleCountProperty, new Binding("IsVisibleBubbleCount"));

            // Participant loading starts in the background. The lookups further down wait for it,
            // so a participant not stored yet is not taken for a removed one.
            participantsLoaded = Task.Factory.StartNew(() => {
                // StartNew around an async call yields a Task<Task>; Unwrap makes
                // participantsLoaded finish when the load itself finishes, not when it merely
                // starts.
                return DependencyService.Get<IFeedClient>().LoadParticipants();
            }).Unwrap();
           
            // Called without await: the constructor returns before the feed arrives, and the list
            // appears later when SetUI swaps the content.
            SetUI();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// This method is async void, so nothing awaits it. The catch below keeps an exception from
        /// escaping to the UI thread; the page then keeps its initial label and shows the server error.
        /// </summary>
        async void SetUI()
        {
            try
            {
                // Each row has a 58-point square cell holding the avatar and a star-sized column
                // with the interaction text above the relative time.
                DataTemplate recentDataTemplate = new DataTemplate(() =>
                {
                    Grid postGrid = new Grid();
                    postGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(58, GridUnitType.Absolute) });
                    postGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(58, GridUnitType.Absolute) });
                    postGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    Button initialsButton = new Button
                    {
                        TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                        BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                        FontSize = 24,
                        WidthRequest = 50,
                        HeightRequest = 50,
                        CornerRadius = 28,
                        IsEnabled = true
                    };

                    // Android uses a slightly larger corner radius on the 50-point button.
                    if (Device.RuntimePlatform == "Android")
                    {
                        initialsButton.CornerRadius = 30;
                    }

                    // The initials button shares a grid cell with the image and is added after it,
                    // so it covers the image, and only when HasNoParticipantImage is true.
                    initialsButton.SetBinding(Button.TextProperty, "ParticipantInitials");
                    initialsButton.SetBinding(Button.IsVisibleProperty, "HasNoParticipantImage");

                    var imgMain = new FFImageLoading.Forms.CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 55,
                        HeightRequest = 55,
                        Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation> { new CircleTransformation() }
                    };
                    // The circle transformation crops the picture; the source is the participant's
                    // IconUrl or the No_Profile.png placeholder set in SetUI.
                    imgMain.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ParticipantImage"));

                    Grid participantImgGrid = new Grid
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        Children =
                            {
                                imgMain,
                                initialsButton
                            }
                    };

                    postGrid.Children.Add(participantImgGrid, 0, 0);

                    StackLayout participantInfo = new StackLayout();
                    participantInfo.Orientation = StackOrientation.Vertical;

                    TextLabel labelName = new TextLabel
                    {
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontSize = 15,
                        Margin = new Thickness(5, 0, 0, 0),
                        labelTYpe = "participantname"
                    };

                    labelName.SetBinding(Label.TextProperty, "InteractionString");
                    labelName.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                    participantInfo.Children.Add(labelName);

                    TextLabel postTimeLabel = new TextLabel
                    {
                        FontSize = 12,
                        Margin = new Thickness(5, 0, 0, 0),
                        labelTYpe = "posttime"
                    };

                    postTimeLabel.SetBinding(Label.TextProperty, "TimeSinceLastPost");
                    postTimeLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
                    participantInfo.Children.Add(postTimeLabel);

                    postGrid.Children.Add(participantInfo, 1, 0);
                    postGrid.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
                    postGrid.Padding = new Thickness(5, 2, 5, 2);

                    ContentView cv = new ContentView { Content = postGrid };
                    cv.Padding = new Thickness(5);
                    cv.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

                    return new ViewCell{ View = cv };
                });

                List<RecentActivityModel> recentResults = null;

                // The feed is fetched before waiting on the participant load, so both run at the
                // same time and the lookups below see participants already stored.
                recentResults = await DependencyService.Get<IFeedClient>().GetFeedInteractions();
                await participantsLoaded;

                List<int> deletedParticipantIds = new List<int>();

                // Each distinct participant is looked up once, and any with no local record has
                // all its interactions dropped. For example, ids 4, 4, 9 with no record for 9
                // leave only the two interactions from 4.
                foreach(var participant in recentResults.Select(x => x.ParticipantId).Distinct())
                {
                    if (DependencyService.Get<IChatSQLClient>().GetParticipant(participant) == null)
                    {
                        deletedParticipantIds.Add(participant);
                    }
                }

                if (deletedParticipantIds.Count > 0)
                {
                    foreach (var participant in deletedParticipantIds)
                    {
                        recentResults.RemoveAll(x => x.ParticipantId == participant);
                    }
                }

                // The user's own interactions are removed too, so no row or count below includes
                // the user.
                myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                recentResults.RemoveAll(x => x.ParticipantId == myInfo.participantId);

                // The order comes from FeedInteractionComparer; it decides which interaction is
                // recentResults[0] below and the order in which groups first appear.
                recentResults.Sort(new FeedInteractionComparer());

                if (recentResults != null)
                {
                    if (recentResults.Count > 0)
                    {
                        // Anonymous types compare by value, so Distinct yields one entry per pair
                        // of post id and comment type, in first-seen order of the sorted list;
                        // each pair becomes at most one row.
                        var postsActivity = recentResults.Select(x => new { x.ActivityFeedId, x.CommentTypeId }).Distinct().ToList();

                        recentList = new ObservableCollection<RecentActivityViewModel>();

                        if (postsActivity != null)
                        {
                            foreach (var m in postsActivity)
                            {
                                var groupedInteractions = recentResults.Where(x => (string.Equals(x.ActivityFeedId, m.ActivityFeedId)) && (x.CommentTypeId == m.CommentTypeId)).ToList();

                                if (groupedInteractions != null)
                                {
                                    if (groupedInteractions.Count > 0)
                                    {
                                        // The row describes the newest interaction in its group by
                                        // TimeStamp.
                                        var lastInteraction = (groupedInteractions.OrderByDescending(x => x.TimeStamp)).First();

                                        // Counts distinct participants in the group: interactions
                                        // from 7, 7 and 9 give 2. Own interactions were already
                                        // removed, so the own-id condition excludes nothing
                                        // further here.
                                        int participantCount = groupedInteractions.Where(x => (string.Equals(x.ActivityFeedId, m.ActivityFeedId)) && (x.CommentTypeId == m.CommentTypeId) && (x.ParticipantId != myInfo.participantId)).Select(x => x.ParticipantId).Distinct().Count();

                                        Participants lastParticipant = DependencyService.Get<IChatSQLClient>().GetParticipant(lastInteraction.ParticipantId);

                                        // A group whose newest participant has no local record
                                        // gets no row, so recentList can end up empty while the
                                        // list is still shown.
                                        if (lastParticipant != null)
                                        {
                                            string interactionString = FeedHelper.GetFeedInteractionString(lastParticipant.FirstName + " " + lastParticipant.LastName, participantCount, m.CommentTypeId);

                                            // A blank IconUrl gives the placeholder image and sets
                                            // HasNoParticipantImage, which shows the initials
                                            // button over it.
                                            recentList.Add(new RecentActivityViewModel
                                            {
                                                InteractionString = interactionString,
                                                ParticipantImage = string.IsNullOrWhiteSpace(lastParticipant.IconUrl) ? "No_Profile.png" : lastParticipant.IconUrl,
                                                TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(lastInteraction.TimeStamp.ToLocalTime()),
                                                PostId = lastInteraction.ActivityFeedId,
                                                HasNoParticipantImage = string.IsNullOrWhiteSpace(lastParticipant.IconUrl) ? true : false,
                                                ParticipantInitials = FeedHelper.GetParticipantNameInitials(lastParticipant, null, myInfo)
                                            });
                                        }
                                    }
                                }
                            }

                            // The stored count is the number of remaining interactions, not of
                            // rows: 5 interactions in 2 groups save 5. TimeStamp and Id come from
                            // the first item after sorting, and the count is marked read.
                            RecentActivityCount interactionCount = new RecentActivityCount();
                            interactionCount.Count = recentResults.Count;
                            interactionCount.IsRead = true;
                            interactionCount.TimeStamp = recentResults[0].TimeStamp;
                            interactionCount.Id = recentResults[0].Id;

                            DependencyService.Get<IChatSQLClient>().SaveInteractionsCount(interactionCount);

                            // Bottom margin of 60 on iOS; on iOS 15 the top is also pulled up by
                            // 16.
                            iOSThickness = new Thickness(0, 0, 0, 60);

                            if (Device.RuntimePlatform == "iOS" && DependencyService.Get<IDeviceInfo>().iOSVersion() == 15)
                            {
                                iOSThickness = new Thickness(0, -16, 0, 60);
                            }

                            // Device.OnPlatform takes iOS, Android and Windows values in that
                            // order, so Android gets a bottom margin of 60 and the third platform
                            // none.
                            ListView recentActivities = new ListView
                            {
                                ItemsSource = recentList,
                                ItemTemplate = recentDataTemplate,
                                Margin = Device.OnPlatform(iOSThickness, new Thickness(0, 0, 0, 60), new Thickness(0)),
                                HasUnevenRows = true,
                                SeparatorColor = Color.Gray,
                                SeparatorVisibility = SeparatorVisibility.Default
                            };
                            recentActivities.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

                            var scroll = new StackLayout
                            {
                                Children =  { recentActivities }
                            };

                            // Replacing Content removes the label set in the constructor; this
                            // only happens when at least one interaction remains.
                            Content = scroll;
                            Content.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

                            // The handler is attached only here, so taps work only once the list
                            // exists.
                            recentActivities.ItemTapped += ListView_ItemTappedAsync;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
            }
        }

        async void ListView_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            // Reads the selected item rather than e.Item; the cast expects the sender to be the
            // ListView built in SetUI.
            RecentActivityViewModel feedItem = (RecentActivityViewModel)((ListView)sender).SelectedItem;

            ActivityFeedModel feed = new ActivityFeedModel();

            // Fetches the full post by the id of the row's newest interaction; a null result
            // leaves the page as it is and the row stays selected.
            feed = await DependencyService.Get<IFeedClient>().GetActivityFeed(feedItem.PostId);

            if (feed != null)
            {
                // This local myInfo shadows the field and is read again here.
                var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();

                Participants feedParticipant = DependencyService.Get<IChatSQLClient>().GetParticipant(feed.ParticipantId);

                // On iOS a post with a small image but no stored height gets its height measured
                // from the image URL, since PostImageHeight is copied from feed.Height below.
                if (Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(feed.SmallImageUrl) && feed.Height == 0)
                {
                    feed.Height = DependencyService.Get<IDeviceInfo>().GetPostImageHeight(feed.SmallImageUrl);
                }

                // Built from the fetched post and the local participant record;
                // HasNoParticipantImage is true only when GetProfileImage returns the
                // No_Profile.png placeholder.
                ActivityFeedViewModel post = new ActivityFeedViewModel
                {
                    ParticipantName = FeedHelper.GetParticipantName(feedParticipant, feed, myInfo),
                    ParticipantTitleAndCompany = FeedHelper.GetTitleAndCompany(feedParticipant),
                    HasParticipantTitleAndCompany = !FeedHelper.GetTitleAndCompany(feedParticipant).Equals(string.Empty),
                    ParticipantImage = FeedHelper.GetProfileImage(feedParticipant, feed, myInfo),
                    ParticipantId = feed.ParticipantId,
                    PostText = feed.Comment,
                    IsPostApproved = feed.IsApproved,
                    LikesCount = FeedHelper.GetLikesCountFormatted(feed.ActivityFeedLikeCounts),
                    CommentsCount = FeedHelper.GetCommentsCountFormatted(feed.ActivityFeedCommentsCount),
                    IsPostWithImage = FeedHelper.IsPostWithImage(feed.ActivityFeedPostTypeId),
                    IsMyPost = true,
                    TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(feed.CreatedOn.ToLocalTime()),
                    PostImage = feed.SmallImageUrl,
                    LikeFont = FeedHelper.GetLikeFont(feed, myInfo),
                    IsLiked = FeedHelper.GetIsLiked(feed, myInfo),
                    Comments = feed.ActivityFeedCommentsDtos,
                    CommentList = FeedHelper.GetCommentVM(feed, myInfo),
                    LikeList = FeedHelper.GetLikesVM(feed, myInfo),
                    LargeImage = feed.ImageUrl,
                    FirebaseId = feed.FirebaseId,
                    PostImageHeight = feed.Height,
                    HasNoParticipantImage = FeedHelper.GetProfileImage(feedParticipant, feed, myInfo).Equals("No_Profile.png") ? true : false,
                    ParticipantInitials = FeedHelper.GetParticipantNameInitials(feedParticipant, feed, myInfo)
                };

                SinglePostPage singlePostPage = new SinglePostPage();
                // LikeList, CommentList and the large image URL are passed both on their own and
                // inside Post.
                singlePostPage.BindingContext = new SinglePostPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
                    OverrideBackButton = true,
                    OverrideRightButton = -1,
                    Post = post,
                    LikeList = post.LikeList,
                    CommentList = post.CommentList,
                    LargeImageUrl = post.LargeImage
                };

                // The selection is cleared only after the push completes, so the row loses its
                // highlight before the user comes back.
                await Navigation.PushAsync(singlePostPage);

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
