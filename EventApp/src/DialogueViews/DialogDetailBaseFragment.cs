/*
 * Shows dialogue items one page at a time in a ViewPager2. It works in two modes: a survey mode
 * that rebuilds its pages from the parent item's child records in the local database, and a list
 * mode that opens a supplied list at a chosen item. Constructor values, or values restored from
 * the saved-instance bundle, must be in place before OnCreateView calls InitViews. InitViews then
 * themes the screen, binds the pager and wires the back button and the access-code gate. The host
 * activity drives page navigation and the gamification and state-sync calls through the public
 * methods.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Android.OS;
using Android.Content;
using Java.Lang.Reflect;
using Android.App;
using Android.Text.Method;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Android.Graphics;
using Newtonsoft.Json;
using Android.Widget;
using EventApp.Adapter;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Models;
using Android.Views;
using Android.Views.InputMethods;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Analytics;
using RenleDex.Standard.ViewModels.EventHub;
using RenleDex.Standard.ViewModels.Dialogues;
using System.Net.Http;
using Square.Picasso;
using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using Android;
using Android.Graphics.Drawables;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using AndroidX.RecyclerView.Widget;
using EventApp.Core.HelperClasses.UserStateAPI;
using AndroidX.ConstraintLayout.Widget;
using Object = Java.Lang.Object;
using Notification = RenleDex.Standard.Model.Notification;
using Android.Views.Accessibility;
using static Android.Widget.TextView;
using Android.Animation;
using Newtonsoft.Json.Converters;
using Android.Graphics.Drawables.Shapes;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Wraps an Action in a Java IRunnable. The runnable holds the action itself: a delegate made
    /// from a lambda has no other owner, so a weak hold would lose it at the next collection.
    /// </summary>
    public class MyRunnable : Java.Lang.Object, Java.Lang.IRunnable
    {
        private readonly Action action;

        public MyRunnable(Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            // A null action makes Run a no-op instead of throwing.
            action?.Invoke();
        }
    }

    /// <summary>
    /// The parameterless constructor is the one used when the fragment is recreated, so every field
    /// it leaves unset must come back from the bundle read in OnCreateView.
    /// </summary>
    public class DialogDetailBaseFragment : AndroidX.Fragment.App.Fragment
    {

        #region properties and views

        AndroidX.ViewPager2.Widget.ViewPager2 ViewPager;
        AndroidX.ConstraintLayout.Widget.ConstraintLayout MainConstraintLayout;
        View AccessCodeLayout;
        EditText AccessCodeEditText;
        Button AccessCodeSubmitButton;
        CardView AccesscardView;
        TextView TxtBackIcon, TxtHeading;
        TextView CodeIcon;
        /// <summary>
        /// These are the pages the pager shows, in order. In survey mode getSurvey replaces the
        /// list on every view creation, so only list mode relies on the saved copy.
        /// </summary>
        public List<DialogueItemModel> DialogueTopLevelList = new List<DialogueItemModel>();
        /// <summary>
        /// This is non-null only in survey mode or after a survey restore. Its presence decides
        /// whether BindViewPager pins the first page, whether the heading shows, and whether the
        /// access-code card can appear.
        /// </summary>
        public DialogueItemModel DialogueItem;
        public SurveyManager SurveyManager;
        /// <summary>
        /// In list mode DialogueItemId names the page to open first. In survey mode BindViewPager
        /// overwrites it with the survey's own id.
        /// </summary>
        public int _eventId, DialogueItemId, _appId;
        public string AuthToken = string.Empty;
        public DialogActivity Ctx;
        /// <summary>
        /// This is the zero-based index of the current page. Being private, it changes only in
        /// BindViewPager, NextBtnClick and PreviousBtnClick, and GetTextCount reports it one-based.
        /// </summary>
        int Position;
        DialoguesPagerAdapter PagerAdapter;
        bool _isSurvey;
        /// <summary>
        /// These are the bundle keys written by OnSaveInstanceState and read back in OnCreateView.
        /// </summary>
        private const string SURVEY_DIALOGUE_ITEM_KEY = "surveyDialogueItemKey";
        private const string DIALOGUE_ITEM_ID_KEY = "dialogueItemIdKey";
        private const string DIALOGUE_LIST_KEY = "dialogueListKey";
        private const string AUTHTOKEN_KEY = "authtokenKey";
        private const string EVENT_ID_KEY = "eventIdKey";
        private const string IS_SURVEY_KEY = "isSurveyKey";
        #endregion

        #region constructor
        public DialogDetailBaseFragment()
        {
            DialogueTopLevelList = new List<DialogueItemModel>();
        }

        /// <summary>
        /// Survey mode: the page list is built later from the database by getSurvey.
        /// </summary>
        public DialogDetailBaseFragment(DialogueItemModel dialogueItem, int globleEventId, string AuthToken)
        {
            DialogueItem = dialogueItem;
            this.AuthToken = AuthToken;
            _eventId = globleEventId;
            _isSurvey = true;
        }

        /// <summary>
        /// List mode: the caller supplies every page plus the id of the one to open.
        /// </summary>
        public DialogDetailBaseFragment(int DialogueItemId, List<DialogueItemModel> dialogueTopLevelList, int globleEventId, string AuthToken)
        {
            this.DialogueItemId = DialogueItemId;
            this._eventId = globleEventId;
            this.AuthToken = AuthToken;
            this.DialogueTopLevelList = dialogueTopLevelList;
            this._isSurvey = false;
        }
        #endregion

        #region Lifecycle

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // A survey saves only its parent item, because its children are reloaded from the
            // database. A list saves both the id and the full list, because nothing here can
            // rebuild them.
            if (_isSurvey)
            {
                outState.PutString(SURVEY_DIALOGUE_ITEM_KEY, JsonConvert.SerializeObject(DialogueItem));
            }
            else
            {
                // The id is stored as a string and parsed back with Convert.ToInt32 in
                // OnCreateView.
                outState.PutString(DIALOGUE_ITEM_ID_KEY, DialogueItemId.ToString());
                outState.PutString(DIALOGUE_LIST_KEY, JsonConvert.SerializeObject(DialogueTopLevelList));
            }
            outState.PutString(AUTHTOKEN_KEY, AuthToken);
            outState.PutInt(EVENT_ID_KEY, _eventId);
            outState.PutBoolean(IS_SURVEY_KEY, _isSurvey);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Ctx stays null when the host is another activity type. InitViews, SetColors and the
            // reward toasts all use Ctx, so the host must be a DialogActivity.
            if (context is DialogActivity)
            {
                Ctx = (DialogActivity)context;
            }
        }

        /// <summary>
        /// Blocks on the database query, keeps the Notification records whose ParentQuestionnaireId
        /// matches the survey, and orders them by SortOrder. For example, children with SortOrder
        /// 3, 1 and 2 become pages in the order 1, 2, 3. Every child copies IsAnswered from the
        /// parent item, not from its own record.
        /// </summary>
        public void getSurvey()
        {
            DialogueTopLevelList = new List<DialogueItemModel>();
            var dialoguesList = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Notification>(c => c.ParentQuestionnaireId == DialogueItem.DialogueItemId, "").Result.OrderBy((x) => x.SortOrder).ToList();
            dialoguesList.ForEach((item) =>
            {
                DialogueItemModel dialogueItemModel = new DialogueItemModel
                {
                    DialogueItemId = item.Id,
                    Title = item.Title,
                    DialogueType = item.NotificationType,
                    IsAnswered = DialogueItem.IsAnswered,
                    SubItemsCount = 0,
                    ItemFolderName = item.Group,
                    IsRead = item.IsRead,
                    PublishedUTCDate = item.PublishedUTCDate ?? DateTime.MinValue,
                    Code = item.Code,
                    ImageUrl = item.ImageUrl,
                    ThumbnailUrl = item.ThumbnailUrl,
                    Description = item.Description,
                    EnableClientShowResults = item.EnableClientShowResults,
                    EnableResponseAnonymously = item.EnableResponseAnonymously,
                    IsAllowNoResponse = item.IsAllowNoResponse,
                    IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                    ParentQuestionnaireId = item.ParentQuestionnaireId,
                    ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                    NotificationCorrectOption = item.NotificationCorrectOption,
                    UserEnteredText = item.TextAnswer,
                    NotificationLinkedItems = item.NotificationLinkedItems
                };

                // PublishedTime and SpeakableText are set only when a publish date exists. A
                // missing date otherwise just becomes DateTime.MinValue above.
                if (item.PublishedUTCDate.HasValue)
                {
                    (dialogueItemModel.PublishedTime, dialogueItemModel.SpeakableText) = DialogHelper.DiffDateTime(Ctx, item.PublishedUTCDate.Value);
                }
                DialogueTopLevelList.Add(dialogueItemModel);
            });

            // Created after the list is built and keyed by the parent survey's id, not by any
            // child's id.
            SurveyManager = new SurveyManager(DialogueItem.DialogueItemId, Util.DBManagerParams);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dialog_detail, container, false);
            // Read synchronously here because SetColors, called from InitViews, looks up the
            // application record by this id.
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // Restores only from a non-empty bundle. On a first creation the constructor values
            // stand.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty)
            {                
                AuthToken = savedInstanceState.GetString(AUTHTOKEN_KEY, string.Empty);
                _eventId = savedInstanceState.GetInt(EVENT_ID_KEY, 0);
                _isSurvey = savedInstanceState.GetBoolean(IS_SURVEY_KEY, false);

                if (_isSurvey)
                {
                    var dialogueItemStr = savedInstanceState.GetString(SURVEY_DIALOGUE_ITEM_KEY, null);
                    if (!string.IsNullOrWhiteSpace(dialogueItemStr))
                    {
                        DialogueItem = JsonConvert.DeserializeObject(dialogueItemStr, typeof(DialogueItemModel)) as DialogueItemModel;
                    }
                }
                else
                {
                    var dialogueItemIdStr = savedInstanceState.GetString(DIALOGUE_ITEM_ID_KEY, string.Empty);
                    // An empty saved string gives 0 rather than a parse exception.
                    DialogueItemId = dialogueItemIdStr.IsValidString()? Convert.ToInt32(dialogueItemIdStr) : 0;
                    var dialogueListStr = savedInstanceState.GetString(DIALOGUE_LIST_KEY, null);
                    if (!string.IsNullOrWhiteSpace(dialogueListStr))
                    {
                        DialogueTopLevelList = JsonConvert.DeserializeObject(dialogueListStr, typeof(List<DialogueItemModel>)) as List<DialogueItemModel>;
                    }
                }
            }

            // Runs after the restore so that getSurvey sees the restored DialogueItem.
            if (_isSurvey)
            {
                getSurvey();
            }

            // Must follow the restore and getSurvey, since binding reads DialogueTopLevelList and
            // DialogueItem.
            InitViews(view);
            return view;
        }
        #endregion

        #region Initialization

        private void InitViews(View view)
        {
            MainConstraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.MainConstraintLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.AccessCodeLayout);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeSubmitButton);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeEditText);
            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.CodeIcon);
            CodeIcon.Text = "\uF023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            AccesscardView = view.FindViewById<CardView>(Resource.Id.AccesscardView);
            TxtHeading = view.FindViewById<TextView>(Resource.Id.TxtHeading);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.TxtBackIcon);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            TxtBackIcon.Text = "\uF104";
            ViewPager = view.FindViewById<ViewPager2>(Resource.Id.ViewPager);
            SetColors();
            // Turns off the host's sliding menu while this fragment is shown, so horizontal drags
            // reach the pager.
            Ctx.SlidingMenu.IsSlidingEnabled = false;
            Ctx.fromLeftMenu = false;
            // With an empty list the pager gets no adapter, and Position and the navigation
            // methods are left untouched.
            if (DialogueTopLevelList.Any())
            {
                BindViewPager();
            }
            ButtonClick();
            if (DialogueItem != null)
            {
                TxtHeading.Text = DialogueItem.Title;
                TxtHeading.Visibility = Android.Views.ViewStates.Visible;
                // The access-code card covers the content only when the item has a Code. A
                // matching entry in AccessCodeSubmitButtonClick hides it.
                AccesscardView.Visibility = String.IsNullOrEmpty(DialogueItem.Code) ? ViewStates.Gone : ViewStates.Visible;
                AnalyticsClient.Instance.TrackDialogueView(DialogueItem.DialogueItemId, AuthToken, "Dialogue");
            }
            else
            {
                TxtHeading.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Themes the status bar, root layout, heading, back icon and submit button from the app's
        /// top-navigation colors. When the background color is not dark, the two colors swap roles:
        /// the foreground color becomes the fill and the background color becomes the text.
        /// </summary>
        private void SetColors()
        {
            try
            {
                var applicationInformation = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                if (applicationInformation != null)
                {
                    string topBarBackgroundColor = applicationInformation.colorProfile.TopNavBackgroundColor;
                    string topBarForegroundColor = applicationInformation.colorProfile.TopNavForegroundColor;
                    bool IsBackgroundColorDark = Util.IsColorDark(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                    if (!IsBackgroundColorDark)
                    {
                        Ctx.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                        AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                        AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                        MainConstraintLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                        TxtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                        TxtHeading.SetTextColor(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                    }
                    else
                    {
                        Ctx.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                        AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                        AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                        MainConstraintLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(topBarBackgroundColor));
                        TxtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                        TxtHeading.SetTextColor(Android.Graphics.Color.ParseColor(topBarForegroundColor));
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception stackTrace: " + exc.StackTrace);
            }
        }

        void ButtonClick()
        {
            TxtBackIcon.Click += (sender,e) =>
            {
                BackPressed();
            };
            AccessCodeSubmitButton.Click += AccessCodeSubmitButtonClick;
        }

        #endregion
        /// <summary>
        /// Pops the fragment back stack. It is public so the activity can route its own back
        /// handling here as well as the back icon's.
        /// </summary>
        public void BackPressed()
        {
            Activity.SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// The comparison with DialogueItem.Code is exact and case-sensitive, so "ab12" does not
        /// match "AB12". The field is cleared after every non-empty attempt, right or wrong, and an
        /// empty entry only shows a prompt.
        /// </summary>
        void AccessCodeSubmitButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
            {
                if (AccessCodeEditText.Text.Equals(DialogueItem.Code))
                {
                    AccesscardView.Visibility = Android.Views.ViewStates.Gone;
                    Util.HideKeyBoard(AccessCodeEditText, Ctx);
                }
                else
                {
                    Android.Widget.Toast.MakeText(Context, this.Resources.GetString(Resource.String.enterCorrectCode), Android.Widget.ToastLength.Long).Show();
                }
                AccessCodeEditText.Text=string.Empty;
            }
            else
            {
                Android.Widget.Toast.MakeText(Context, this.Resources.GetString(Resource.String.enterCodeMsg), Android.Widget.ToastLength.Long).Show();
            }
        }

        #region Binding ViewPager

        /// <summary>
        /// Attaches the adapter, raises the drag threshold, then picks the starting page according
        /// to the mode.
        /// </summary>
        void BindViewPager()
        {
            PagerAdapter = new DialoguesPagerAdapter(this, DialogueTopLevelList);
            ViewPager.Adapter = PagerAdapter;
            reduceDragSensitivity();
            // Survey mode: always starts at page 0 with swiping disabled, so pages change only
            // through NextBtnClick and PreviousBtnClick. It also marks the survey as read in the
            // local database.
            if (DialogueItem != null)
            {
                Position = 0;
                DialogueItemId = DialogueItem.DialogueItemId;
                ViewPager.UserInputEnabled = false;
                DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(DialogueItemId);
                ViewPager.SetCurrentItem(Position, true);
            }
            else
            {
                // List mode: opens on the item whose id matches DialogueItemId, without animation.
                // FindIndex yields -1 when no item matches.
                Position = DialogueTopLevelList.FindIndex(x => x.DialogueItemId == DialogueItemId);
                ViewPager.SetCurrentItem(Position, false);
            }
        }

        /// <summary>
        /// Returns a one-based position and the total, for example (3, 5) when Position is 2 in a
        /// five-item list.
        /// </summary>
        public Tuple<int,int> GetTextCount()
        {
            return new Tuple<int, int>(Position+1, DialogueTopLevelList.Count);
        }
        public void NextBtnClick()
        {
            // Stops at the last page. For example, with 4 pages and CurrentItem 3 nothing happens.
            if (ViewPager.CurrentItem < DialogueTopLevelList.Count - 1)
            {
                // Position is updated before the animated move so that GetTextCount already
                // reports the target page.
                Position = ViewPager.CurrentItem + 1;
                ViewPager.SetCurrentItem(ViewPager.CurrentItem + 1, true);
            }
        }

        public void PreviousBtnClick()
        {
            // Stops at the first page, mirroring NextBtnClick.
            if (ViewPager.CurrentItem > 0)
            {
                Position = ViewPager.CurrentItem - 1;
                ViewPager.SetCurrentItem(ViewPager.CurrentItem - 1, true);
            }
        }  

        public async void PostStateEntityToServer()
        {
            // Builds a fresh StateManager on each call over the local state database. The server
            // URL comes from the STATE_MANAGEMENT_URL environment variable, with the shown default
            // when it is unset.
            IUserStateManagement userState = new StateManager(new StateManagerParams(new UserStateLocalDB(), Environment.GetEnvironmentVariable("STATE_MANAGEMENT_URL") ?? "https://statemanagement.example/", "YOUR_STATE_MANAGEMENT_KEY"));
            userState.PostStateEntityToServer(AuthToken, _eventId);
        }

        /// <summary>
        /// Does nothing unless gamification is enabled for this event. Otherwise it records
        /// OpenedDialogue points for the notification id as a string with a value of 1. When a
        /// threshold is reached, the reward toast waits 3 seconds before showing.
        /// </summary>
        public async void GamificationUpdates(int NotificationId)
        {
            if(GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
            {
                GamificationClass.Instance.SavePointsToDB(RenleDex.Standard.ViewModels.Gamification.GetPointsForItem.OpenedDialogue, _eventId, Convert.ToString(NotificationId), true, 1);
                if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                {
                    await Task.Delay(3000);
                    CustomToastMessageRewards.DisplayRewardsToast(Ctx);
                }

            }
        }

        /// <summary>
        /// The survey counterpart scores the submitted sub-item responses through
        /// UpdateSurveyPoints. It shows the reward toast at once, with no delay.
        /// </summary>
        public void GamificationUpdatesInSurvey(int NotificationId, List<Item> subItemsResponseList)
        {
            if (GamificationClass.Instance.GetIfGamificationEnabled(_eventId))
            {
                GamificationClass.Instance.UpdateSurveyPoints(_eventId, NotificationId, subItemsResponseList);
                if (GamificationClass.Instance.IsAThresHoldAchieved(_eventId))
                {
                    CustomToastMessageRewards.DisplayRewardsToast(Ctx);
                }

            }
        }

        /// <summary>
        /// Uses Java reflection on ViewPager2's private mRecyclerView and that RecyclerView's
        /// private mTouchSlop, multiplying the slop by 4, so a 16 px slop becomes 64 px before a
        /// drag counts as a swipe. If either field name is absent, GetDeclaredField throws
        /// NoSuchFieldException.
        /// </summary>
        void reduceDragSensitivity()
        {
            var recyclerViewField = Java.Lang.Class.FromType(typeof(ViewPager2)).GetDeclaredField("mRecyclerView");
            recyclerViewField.Accessible = true;
            var mRecyclerView = recyclerViewField.Get(ViewPager) as RecyclerView;

            var touchSlopField = Java.Lang.Class.FromType(typeof(RecyclerView)).GetDeclaredField("mTouchSlop");
            touchSlopField.Accessible = true;
            int touchSlop = (int)touchSlopField.Get(mRecyclerView);
            touchSlopField.Set(mRecyclerView, touchSlop * 4);
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Maps one Notification to a page and appends it, much like the loop in getSurvey but
        /// without NotificationLinkedItems. IsAnswered is read from DialogueItem, so this needs
        /// survey mode.
        /// </summary>
        private void AddDialogueItem(Notification item)
        {
            DialogueItemModel dialogueItemModel = new DialogueItemModel
            {
                DialogueItemId = item.Id,
                Title = item.Title,
                DialogueType = item.NotificationType,
                IsAnswered = DialogueItem.IsAnswered,
                SubItemsCount = 0,
                ItemFolderName = item.Group,
                IsRead = item.IsRead,
                PublishedUTCDate = item.PublishedUTCDate ?? DateTime.MinValue,
                Code = item.Code,
                ImageUrl = item.ImageUrl,
                ThumbnailUrl = item.ThumbnailUrl,
                Description = item.Description,
                EnableClientShowResults = item.EnableClientShowResults,
                EnableResponseAnonymously = item.EnableResponseAnonymously,
                IsAllowNoResponse = item.IsAllowNoResponse,
                IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                ParentQuestionnaireId = item.ParentQuestionnaireId,
                ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                NotificationCorrectOption = item.NotificationCorrectOption,
                UserEnteredText = item.TextAnswer
            };

            if (item.PublishedUTCDate.HasValue)
            {
                (dialogueItemModel.PublishedTime, dialogueItemModel.SpeakableText) = DialogHelper.DiffDateTime(Ctx, item.PublishedUTCDate.Value);
            }
            DialogueTopLevelList.Add(dialogueItemModel);
        }

        #endregion
    }
}
