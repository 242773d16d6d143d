/*
 * Shows the items of one dialogue folder in a RecyclerView and opens a detail fragment, either
 * when an item is tapped or when a push notification named one. OnCreateView restores the push
 * item id and flag from the saved bundle, then InitViews finds the views, reads the app id, auth
 * token and event id from secure storage, colours the top bar, binds the adapter and loads the
 * list, in that order. The heading comes from Utils.FolderName, set by the folder listing before
 * it navigates here. The host must be a DialogActivity, because Ctx is only set for one and is
 * then used without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Analytics;
using AndroidX.RecyclerView.Widget;

namespace EventApp.DialogueViews
{
    public class DialogFolderItemListingFragment : Fragment
    {
        /// <summary>
        /// Bundle keys that OnSaveInstanceState writes and OnCreateView reads back to restore the
        /// push item id and flag.
        /// </summary>
        private const string DIALOG_ID = "dialogueId";
        private const string PUSH_EVENT = "pushEvent";

        private ConstraintLayout RelativeTopNav;
        private RecyclerView FolderItemRecycleView;
        private TopLevelDialogueAdapter FolderListItemAdapter;
        /// <summary>
        /// Items in the adapter's order; ItemClick uses the clicked position as an index into this
        /// list, so it has to be the same list the adapter was last given.
        /// </summary>
        private List<DialogueItemModel> DialogueFolderItemList;
        private TextView TxtViewTitle, TxtBackIcon;
        public DialogActivity Ctx;
        private Fragment fragment;
        /// <summary>
        /// _eventId and appId are read from secure storage in InitViews; dialogueId is the item a
        /// push named, or 0 when there is none.
        /// </summary>
        private int _eventId, appId, dialogueId;
        private string pushEvent = string.Empty;
        string _authToken = string.Empty;
        /// <summary>
        /// Used when the fragment is recreated; dialogueId and pushEvent then come from the saved
        /// bundle.
        /// </summary>
        public DialogFolderItemListingFragment()
        {
            DialogueFolderItemList = new List<DialogueItemModel>();
        }

        /// <summary>
        /// A pushEvent of "Push" with a non-zero dialogueId makes BindViews open that item at once.
        /// </summary>
        public DialogFolderItemListingFragment(int dialogueId, string pushEvent) : this()
        {
            this.dialogueId = dialogueId;
            this.pushEvent = pushEvent;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is DialogActivity) Ctx = (DialogActivity)context;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The id is stored as text and parsed back in OnCreateView, e.g. 42 becomes "42" and
            // then 42; after a handled push it is stored as "0", so the item is not opened again.
            outState.PutString(DIALOG_ID, dialogueId.ToString());
            outState.PutString(PUSH_EVENT, pushEvent);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialogue_folder_layout, container, false);

            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(DIALOG_ID))
            {
                var _dialogueId = savedInstanceState.GetString(DIALOG_ID, string.Empty);
                // If IsValidString rejects the stored text, the id falls back to 0, which turns
                // off the push path in BindViews.
                dialogueId = _dialogueId.IsValidString() ? Convert.ToInt32(_dialogueId) : 0;
                pushEvent = savedInstanceState.GetString(PUSH_EVENT, string.Empty);
            }

            InitViews(view);
            // The activity's sliding menu stays disabled and fromLeftMenu cleared while this
            // screen is shown.
            Ctx.SlidingMenu.IsSlidingEnabled = false;
            Ctx.fromLeftMenu = false;

            return view;
        }

        private void InitViews(View view)
        {
            FolderItemRecycleView = view.FindViewById<RecyclerView>(Resource.Id.FolderItemRecycleView);
            TxtViewTitle = view.FindViewById<TextView>(Resource.Id.TxtViewTitle);
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.TxtBackIcon);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);
            // Glyph drawn with the Font Awesome typeface set just above.
            TxtBackIcon.Text = "\uf104";

            TxtViewTitle.Text = Utils.FolderName;
            TxtViewTitle.ContentDescription = Utils.FolderName;

            // Popping the back stack returns to the fragment that added this one with
            // AddToBackStack.
            TxtBackIcon.Click += (sender, e) =>
            {
                Activity.SupportFragmentManager.PopBackStack();
            };

            // Each .Result blocks the calling thread until storage answers; the token and event id
            // keys are built from appId, so appId must be read first.
            appId = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            _authToken = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;

            var eventId = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;
            // Convert.ToInt32 gives 0 for a null string and throws for non-numeric text.
            _eventId = Convert.ToInt32(eventId);

            // BindViews must run before GetValuesFromDataBase, which calls updateList on the
            // adapter BindViews creates.
            SetColors();
            BindViews();
            GetValuesFromDataBase();
        }

        private void SetColors()
        {
            // Any failure, such as a colour string Color.ParseColor cannot read, is caught and
            // logged, so the screen still opens with the layout's own colours.
            try
            {
                var app = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(appId).Result;

                if (app != null)
                {
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(app.colorProfile.TopNavBackgroundColor));
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(app.colorProfile.TopNavBackgroundColor));
                    TxtBackIcon.SetTextColor(Color.ParseColor(app.colorProfile.TopNavForegroundColor));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void GetValuesFromDataBase()
        {
            // The activity loads its folder values first; the returned value is not used here.
            Ctx.GetFolderValuesFromDataBase();

            DialogueFolderItemList = Ctx.GetFolderItemsFromDataBase();

            // Only filter index 0 together with sort index 1 sorts newest first by
            // PublishedUTCDate; every other combination keeps the order the activity returned.
            if (Ctx.FilterSelectedIndex == 0 && Ctx.SortSelectedIndex == 1)
            {
                DialogueFolderItemList = DialogueFolderItemList.OrderByDescending(c => c.PublishedUTCDate).ToList();
            }

            FolderListItemAdapter.updateList(DialogueFolderItemList);
        }

        private void BindViews()
        {
            FolderListItemAdapter = new TopLevelDialogueAdapter();

            FolderListItemAdapter.ItemClick += FolderListItemAdapter_ItemClick;
            FolderItemRecycleView.SetAdapter(FolderListItemAdapter);

            // Runs before GetValuesFromDataBase, so the list is still empty; NotificationProceed
            // loads it itself.
            if (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0)
            {
                NotificationProceed();
            }
        }

        private void FolderListItemAdapter_ItemClick(object sender, int e)
        {
            // e is the adapter position, used directly as an index into DialogueFolderItemList.
            DialogueItemModel dialogueItem = DialogueFolderItemList[e];

            // A questionnaire is opened by itself; any other item opens with its id plus the list
            // of all non-questionnaire items, so the detail view gets the whole set.
            if (dialogueItem.DialogueType == "Questionnaire")
            {
                fragment = new DialogDetailBaseFragment(dialogueItem, _eventId, _authToken);
            }
            else
            {
                var filterListDialogues = DialogueFolderItemList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(dialogueItem.DialogueItemId, filterListDialogues, _eventId, _authToken);
            }

            NavigationFragment(fragment);
        }

        /// <summary>
        /// Opens the item a push notification named. The list is reloaded here without the sort,
        /// because this runs from BindViews, before GetValuesFromDataBase. If the id is not in the
        /// list (deleted, or not one of this folder's items), the folder's list stays shown.
        /// </summary>
        public void NotificationProceed()
        {
            DialogueFolderItemList = Ctx.GetFolderItemsFromDataBase();
            DialogueItemModel dialogueItem = DialogueFolderItemList.Find(x => x.DialogueItemId == dialogueId);
            if (dialogueItem == null)
            {
                return;
            }

            if (dialogueItem.DialogueType == "Questionnaire")
            {
                // Only the questionnaire branch records a view here, tagged "Survey".
                AnalyticsClient.Instance.TrackDialogueView(dialogueItem.DialogueItemId, _authToken, "Survey");
                fragment = new DialogDetailBaseFragment(dialogueItem, _eventId, _authToken);
            }
            else
            {
                var filterListDialogues = DialogueFolderItemList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(dialogueItem.DialogueItemId, filterListDialogues, _eventId, _authToken);
            }

            NavigationFragment(fragment);
            // Cleared so a later save stores no push, and a recreated fragment does not open the
            // item again.
            pushEvent = null;
            dialogueId = 0;
        }

        private void NavigationFragment(Fragment fragment)
        {
            // Replaces content_frame and adds to the back stack so Back returns here; the four
            // animations are enter, exit, pop-enter and pop-exit.
            Activity.SupportFragmentManager.BeginTransaction()
                .SetCustomAnimations(EventApp.Resource.Animation.abc_fade_in, EventApp.Resource.Animation.abc_fade_out, EventApp.Resource.Animation.fade_in, EventApp.Resource.Animation.fade_out)
            .Replace(Resource.Id.content_frame, fragment)
            .AddToBackStack(null)
            .Commit();
        }
    }
}
