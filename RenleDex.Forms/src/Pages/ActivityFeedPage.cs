/*
 * Shows the activity feed in a ListView whose items are ActivityFeedViewModel instances, each
 * built by FeedHelper from a feed record and the user's own info. ActivityListRefresh fetches the
 * feeds and the interactions through IFeedClient. It refills the shared feedList and writes the
 * count of other people's interactions onto the page model, so the bound bubble label updates. The
 * refresh runs every time the page appears and whenever PostPage sends "SubmitPostCompleted". The
 * right button and the bubble each push a new page with its own freshly built page model.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// The activity feed: the posts, newest first, each in an ActivityFeedCell. The right button
    /// starts a new post, the bubble (interactions on my posts) opens RecentActivityPage; the list
    /// loads again when the page appears and when a new post is uploaded.
    /// </summary>
    public class ActivityFeedPage : TemplatedBasePage
    {
        /// <summary>
        /// The ListView is bound to this one collection instance, so the refresh clears and refills
        /// it in place and never replaces it.
        /// </summary>
        readonly ObservableCollection<ActivityFeedViewModel> feedList = new ObservableCollection<ActivityFeedViewModel>();

        public ActivityFeedPage()
        {
            SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            NavigationPage.SetHasNavigationBar(this, false);
            // These bindings read Title, RightButton and the bubble properties from whatever page
            // model the caller assigns as BindingContext.
            this.SetBinding(Page.TitleProperty, new Binding("Title"));
            this.SetBinding(RightButtonProperty, new Binding("RightButton"));
            this.SetBinding(BubbleCountLabelProperty, new Binding("BubbleCountLabel"));
            this.SetBinding(IsVisibleBubbleCountProperty, new Binding("IsVisibleBubbleCount"));

            var listView = new ListView
            {
                ItemsSource = feedList,
                ItemTemplate = new DataTemplate(typeof(ActivityFeedCell)),
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None
            };
            Content = listView;

            // The handler marshals to the main thread because the refresh edits feedList, which
            // the ListView is bound to.
            MessagingCenter.Subscribe<PostPage, BaseResponseModel>(this, "SubmitPostCompleted", (page, response) =>
                Device.BeginInvokeOnMainThread(async () => await ActivityListRefresh()));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await ActivityListRefresh();
        }

        /// <summary>
        /// Both fetches are awaited before the list is cleared, so the old posts stay on screen
        /// until new data has arrived. If the context is not an ActivityFeedPageModel, the count is
        /// computed and then dropped.
        /// </summary>
        public async Task ActivityListRefresh()
        {
            var feeds = await DependencyService.Get<IFeedClient>().GetActivityFeeds();
            var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
            feedList.Clear();
            // A stable descending sort on CreatedOn, so posts with equal times keep the order the
            // client returned them in.
            foreach (var feed in feeds.OrderByDescending(x => x.CreatedOn))
                feedList.Add(FeedHelper.GetFeedVM(feed, myInfo));

            var interactions = await DependencyService.Get<IFeedClient>().GetFeedInteractions();
            // Only interactions by other participants count. For example, 5 interactions of which
            // 2 are mine give the label "3" and a visible bubble; 0 hides the bubble.
            int count = interactions.Count(x => x.ParticipantId != myInfo.participantId);
            if (BindingContext is ActivityFeedPageModel model)
            {
                model.BubbleCountLabel = count.ToString();
                model.IsVisibleBubbleCount = count > 0;
            }
        }

        /// <summary>
        /// Opens PostPage in new-post mode: Attach is set and no edit fields are filled, unlike the
        /// comment-edit path in SinglePostPage.
        /// </summary>
        protected override void RightIconTapped()
        {
            Navigation.PushAsync(new PostPage
            {
                BindingContext = new PostPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("NewPost"),
                    OverrideBackButton = true,
                    Attach = true,
                    SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper()
                }
            });
        }

        protected override void BubbleTapped()
        {
            // The recent-activity page gets a new ActivityFeedPageModel of its own, not this
            // page's model, so its title and back-button setting are separate.
            Navigation.PushAsync(new RecentActivityPage
            {
                BindingContext = new ActivityFeedPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("RecentActivity"),
                    OverrideBackButton = true
                }
            });
        }
    }
}
