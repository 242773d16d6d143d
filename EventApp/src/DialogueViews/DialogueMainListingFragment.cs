/*
 * Shows the dialogue screen for the current event: a list of top-level items and a short list of
 * folders, both read from a local database that is refilled from the server. When the view is
 * created it reads the app id, auth token and event id from secure storage and applies the app's
 * color profile. It then wires two RecyclerView adapters and the click handlers, and either
 * fetches from the server (if the last notification request is more than 15 minutes old) or reads
 * local records. Filter and sort choices live on the host activity, so the bottom sheet, the
 * clear-filter button and every finished load end in GetValuesFromDataBase, which rebuilds both
 * lists and then calls SetVisibility. When the fragment was opened from a push with a dialogue id,
 * SetVisibility routes once to that item or folder and then clears the push state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.Adapter.Common;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Newtonsoft.Json;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.ConstraintLayout.Widget;
using EventApp.Core.HelperClasses;
namespace EventApp.DialogueViews
{
    /// <summary>
    /// Needs a DialogActivity host: Ctx is set in OnAttach only for that type, and OnViewCreated,
    /// the loaders and the click handlers all use it directly.
    /// </summary>
    public class DialogueMainListingFragment : Fragment
    {
        private ImageView imgAdvertise, FilterRedDot,TxtFilterIcon;
        private LinearLayout linearLayoutbottom;
        private ConstraintLayout RelativeTopNav;
        private int _eventId = 0;
        private int appId = 0;
        /// <summary>
        /// Holds the folder total before the list is cut down, so with 5 folders and only 2 rows
        /// shown, SetVisibility and NotificationClick still see 5; it is 0 under the answered and
        /// not-answered filters.
        /// </summary>
        private int FolderCount = 0;
        private RecyclerView TopLevelItemRecycleView,FolderRecyclerView;
        private TextView TxtSliderIcon, TxtHeading,TxtViewAllLevel,TxtFolderLevel,TxtShowFolderLevel,TxtTopLevel,TxtEmptyList,TxtClearFilter;
        private SwipeRefreshLayout SwipeRefresher;
        FolderDialogueAdapter FolderListAdapter;
        TopLevelDialogueAdapter TopLevelListAdapter;
        DialogActivity Ctx;
        private Fragment fragment;
        /// <summary>
        /// The exact list last given to the top-level adapter, after filtering and sorting; item
        /// clicks index into it by adapter position, so it must only change together with
        /// updateList.
        /// </summary>
        private List<DialogueItemModel> DialogueTopLevelList = new List<DialogueItemModel>();
        /// <summary>
        /// Folders last given to the folder adapter, possibly trimmed to the first two; folder
        /// clicks and the push lookup both read from it.
        /// </summary>
        private List<DialogueItemModel> DialogueFolderList = new List<DialogueItemModel>();
        /// <summary>
        /// Stops a second filter sheet from opening while one is showing; it is cleared again in
        /// onBottomSheetClosed.
        /// </summary>
        private bool isBottomSheetVisible;
        /// <summary>
        /// "Push" here, together with a non-zero dialogueId, means the screen was opened from a
        /// notification; NotificationClick clears both so the routing happens only once.
        /// </summary>
        private string pushEvent = string.Empty;
        string _authToken = string.Empty;
        int dialogueId;
        AllEvents currentEventInfo;
        /// <summary>
        /// The push marker and dialogue id given here drive notification routing in SetVisibility
        /// and OnResume; without the "Push" marker and a non-zero id, the fragment opens as a plain
        /// listing.
        /// </summary>
        public DialogueMainListingFragment(string pushEvent, int dialogueId)
        {
            this.pushEvent = pushEvent;
            this.dialogueId = dialogueId;
        }

        /// <summary>
        /// Keeps the host activity, which owns the sliding menu, the filter and sort indexes and
        /// the database list loaders.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is DialogActivity)
            {
                Ctx = (DialogActivity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent view; the fragment framework attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.fragment_dialoguemainlisting, null);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Enable the sliding menu.
            Ctx.SlidingMenu.IsSlidingEnabled = true;
            Ctx.fromLeftMenu = true;
            // InitViews must come before the load, because every load path ends by updating the
            // adapters and views that InitViews creates.
            InitViews(view);
            RefreshIfGreaterThan15();
        }
        private void InitViews(View view)
        {
            TxtSliderIcon = view.FindViewById<TextView>(Resource.Id.txtSliderIcon);
            // The typeface is set before the text, so the escape in the next line draws as an icon
            // from that font.
            TxtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            TxtSliderIcon.Text = "\uF0C9";
            TxtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
            TxtFilterIcon = view.FindViewById<ImageView>(Resource.Id.txtFilter);
            TxtEmptyList = view.FindViewById<TextView>(Resource.Id.txtEmptyList);
            TxtViewAllLevel = view.FindViewById<TextView>(Resource.Id.txtViewAll);
            TxtFolderLevel = view.FindViewById<TextView>(Resource.Id.txtFolder1Level);
            TxtClearFilter = view.FindViewById<TextView>(Resource.Id.txtClearFilter);
            TxtShowFolderLevel = view.FindViewById<TextView>(Resource.Id.txtShowFolderLevel);
            TxtTopLevel = view.FindViewById<TextView>(Resource.Id.txtTopLevel);
            FilterRedDot = view.FindViewById<ImageView>(Resource.Id.filterRedDot);
            SwipeRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefresher);
            TopLevelItemRecycleView = view.FindViewById<RecyclerView>(Resource.Id.topLevelList);
            FolderRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.folder1ListRecyclerView);
            imgAdvertise = view.FindViewById<ImageView>(Resource.Id.imgAdvt);
            linearLayoutbottom = view.FindViewById<LinearLayout>(Resource.Id.LayoutAdver);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);
            var metrics = Resources.DisplayMetrics;
            // On tablets the advert image is scaled to fit inside its bounds.
            if (Util.IsTablet(Ctx, metrics))
            {
                imgAdvertise.SetScaleType(ImageView.ScaleType.FitCenter);
            }
            // These reads block on Result; appId comes first because the token and event id keys
            // are built from it.
            appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
            // If the stored event id is missing or not a number, TryParse leaves _eventId at 0.
            int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result, out _eventId);
            Util.GenerateAdvertisement(Context, null, _eventId, imgAdvertise, linearLayoutbottom, _authToken);
            currentEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
            // currentEventInfo can be null; the null-conditional then passes null translations,
            // and the heading falls back to the Dialogue string when no custom menu name is
            // returned.
            TxtHeading.Text = EventHelper.GetBaseMenuName(currentEventInfo?.CustomMenuItemTranslations, CustomMenuItemType.Dialogue) ?? Resources.GetString(Resource.String.Dialogue);
            SetColors();
            // Both adapters must exist before any load runs, because GetValuesFromDataBase calls
            // updateList on them.
            BindTopLevelViews();
            BindFolderViews();
            BindViews();
        }
        private void SetColors()
        {
            try
            {
                // Reads the application record for appId; when it is null the layout's default
                // colors stay.
                var result = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(appId, string.Empty).Result;
                if (result != null)
                {
                    //Top Nav
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(result.colorProfile.TopNavBackgroundColor));
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(result.colorProfile.TopNavBackgroundColor));
                    TxtSliderIcon.SetTextColor(Color.ParseColor(result.colorProfile.TopNavForegroundColor));
                    TxtHeading.SetTextColor(Color.ParseColor(result.colorProfile.TopNavForegroundColor));
                    TxtFilterIcon.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(result.colorProfile.TopNavForegroundColor), PorterDuff.Mode.SrcIn));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void BindViews()
        {
            TxtSliderIcon.Click += delegate
            {
                Ctx.Toggle();
            };
            TxtFilterIcon.Click += delegate
            {
                // The flag is set right after Show, so repeated taps before the sheet closes do
                // nothing.
                if (!isBottomSheetVisible)
                {
                    var bottomSheetFragment = new BottomSheetFragment();
                    bottomSheetFragment.BottomSheetClosed += onBottomSheetClosed;
                    bottomSheetFragment.Show(FragmentManager, Tag);
                    isBottomSheetVisible = true;
                }
            };
            
            TxtClearFilter.Click += delegate
            {
                // Clearing resets both filter and sort on the activity to 0 and reloads from the
                // local database only, with no server call.
                Ctx.FilterSelectedIndex = 0;
                Ctx.SortSelectedIndex = 0;
                GetValuesFromDataBase();
            };

            SwipeRefresher.Refresh += HandleRefresh;
            // "View all" opens the folder listing without a group, unlike the push path, which
            // passes the notification's group.
            TxtViewAllLevel.Click += OpenFolderListFragment;
        }

        /// <summary>
        /// Whatever the user picked in the sheet is already on the activity, so a local reload is
        /// enough to apply it.
        /// </summary>
        private void onBottomSheetClosed(object sender, EventArgs e)
        {
            isBottomSheetVisible = false;
            GetValuesFromDataBase();
        }

        /// <summary>
        /// Looks up the pushed notification by dialogueId. With a group, it opens that folder's
        /// items or a folder listing; without one, it opens the item itself.
        /// </summary>
        private void NotificationClick()
        {
            var result = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RenleDex.Standard.Model.Notification>(this.dialogueId, string.Empty).Result;
            if (result != null)
            {
                if (ExtensionHelper.IsValidString(result.Group))
                {
                    // The search only covers DialogueFolderList, which may hold just the first two
                    // folders. For example, with 5 folders and the group in the third, nothing
                    // matches here and the FolderCount branch below opens the folder listing.
                    var SelectedFolder = DialogueFolderList.Find(x => x.Title.Equals(result.Group));
                    if (SelectedFolder != null)
                    {
                        if(ExtensionHelper.IsValidString(SelectedFolder.Title))
                        {
                            Utils.FolderName = SelectedFolder.Title;
                            fragment = new DialogFolderItemListingFragment(dialogueId,pushEvent);
                        }
                        else
                        {
                            fragment = new DialogFolderListingFragment(result.Group, dialogueId, pushEvent);
                        }
                    }
                    else
                    {
                        // More than two folders means the user must pick from a listing; with one
                        // or two, the group's items open directly.
                        if (FolderCount > 2)
                        {
                            fragment = new DialogFolderListingFragment(result.Group, dialogueId, pushEvent);
                        }
                        else
                        {
                            Utils.FolderName = result.Group;
                            fragment = new DialogFolderItemListingFragment(dialogueId, pushEvent);
                        }
                    }
                    NavigationFragment(fragment);                  
                }
                else
                {
                    NotificationProceed(result);
                }
                // Clearing the push state stops later reloads, and OnResume, from routing to the
                // same notification again.
                pushEvent = null;
                dialogueId = 0;
              
            }
        }
        /// <summary>
        /// Builds a list item model from a notification so it opens the same way a tapped top-level
        /// row does.
        /// </summary>
        public void NotificationProceed(RenleDex.Standard.Model.Notification item)
        {
            DialogueItemModel dialogueItemModel = new DialogueItemModel
            {
                DialogueItemId = item.Id,
                Title = item.Title,
                DialogueType = item.NotificationType,
                IsAnswered = item.IsAnswered,
                SubItemsCount = 0,
                ItemFolderName = item.Group,
                IsRead = item.IsRead,
                PublishedUTCDate = item.PublishedUTCDate.GetValueOrDefault(),
                Code = item.Code,
                ImageUrl = item.ImageUrl,
                ThumbnailUrl = item.ThumbnailUrl,
                Description = item.Description,
                EnableClientShowResults = item.EnableClientShowResults,
                EnableResponseAnonymously = item.EnableResponseAnonymously,
                IsRespondOnlyOnce = item.IsRespondOnlyOnce,
                IsAllowNoResponse = item.IsAllowNoResponse,
                ParentQuestionnaireId = item.ParentQuestionnaireId,
                ShowCorrectFeedbackToClients = item.ShowCorrectFeedbackToClients,
                NotificationCorrectOption = item.NotificationCorrectOption,
                UserEnteredText = item.TextAnswer
            };
            if (item.PublishedUTCDate.HasValue)
            {
                (dialogueItemModel.PublishedTime, dialogueItemModel.SpeakableText) = DialogHelper.DiffDateTime(Ctx, item.PublishedUTCDate.Value);
            }
            // A questionnaire opens on its own from the full model. Any other type opens by id,
            // together with the non-questionnaire items in the current top-level list, which may
            // already be filtered and sorted.
            if (dialogueItemModel.DialogueType == "Questionnaire")
            {
                fragment = new DialogDetailBaseFragment(dialogueItemModel, _eventId, _authToken);
            }
            else
            {
                var ListValues = DialogueTopLevelList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(dialogueItemModel.DialogueItemId,ListValues, _eventId,_authToken);
            }
            NavigationFragment(fragment);
        }
        /// <summary>
        /// Rebuilds both lists from the activity's loaders, using filter index 0 for all, 1 for
        /// answered and 2 for not answered, and sort index 1 for newest first.
        /// </summary>
        private void GetValuesFromDataBase()
        {
            DialogueTopLevelList = Ctx.GetTopLevelValuesFromDataBase();
            // Reset first so that under the answered and not-answered filters the folder section
            // is hidden; those branches never reload folders, and the folder adapter keeps its old
            // rows.
            FolderCount = 0;
            if (Ctx.FilterSelectedIndex == 0) //all
            {
                TxtTopLevel.Text = Resources.GetString(Resource.String.di_list_top_level_heading).ToUpper();
                TxtTopLevel.ContentDescription = GetString(Resource.String.di_list_top_level_heading);
                DialogueFolderList = Ctx.GetFolderValuesFromDataBase();
                TxtClearFilter.Visibility = ViewStates.Gone;
                if (Ctx.SortSelectedIndex == 1) // date
                {
                    // The red dot marks any non-default filter or sort, so it is shown here even
                    // though the filter is "all".
                    DialogueFolderList = DialogueFolderList.OrderByDescending(c => c.PublishedUTCDate).ToList();
                    FilterRedDot.Visibility = ViewStates.Visible;
                }
                else
                {
                    FilterRedDot.Visibility = ViewStates.Gone;
                }
                if (DialogueFolderList?.Any() == true)
                {
                    FolderCount = DialogueFolderList.Count;
                    // Trims only when there are top-level items and more than two folders. For
                    // example, 3 items and 5 folders show the first 2 folders under a heading like
                    // "Folders (2 of 5)", while 0 items and 5 folders show all 5.
                    if (DialogueTopLevelList.Any() && DialogueFolderList.Count > 2)
                    {
                        string folderLocalizedString = GetString(Resource.String.di_list_folders);
                        string firstLocalizedString = GetString(Resource.String.di_list_first);
                        TxtShowFolderLevel.Text = folderLocalizedString + " (2 " + firstLocalizedString + " " + DialogueFolderList.Count.ToString() + ")";
                        DialogueFolderList = DialogueFolderList.Take(2).ToList();
                    }
                }
                FolderListAdapter.updateList(DialogueFolderList);
            }
            else if (Ctx.FilterSelectedIndex == 1) // answered
            {
                TxtClearFilter.Visibility = ViewStates.Visible;
                TxtTopLevel.Text = Resources.GetString(Resource.String.Answered);
                TxtTopLevel.ContentDescription = GetString(Resource.String.Answered);
                // Filtering works on the fresh list from the loader, so switching filters never
                // compounds an earlier one.
                DialogueTopLevelList = DialogueTopLevelList.Where(c => c.IsAnswered).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }
            else if (Ctx.FilterSelectedIndex == 2) // not answered
            {
                TxtClearFilter.Visibility = ViewStates.Visible;
                TxtTopLevel.Text = Resources.GetString(Resource.String.NotAnswered);
                TxtTopLevel.ContentDescription = GetString(Resource.String.NotAnswered);
                DialogueTopLevelList = DialogueTopLevelList.Where(c => !c.IsAnswered).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }
            // Sorting runs after filtering, on whichever subset is left, and applies under every
            // filter.
            if (Ctx.SortSelectedIndex == 1) // date
            {
                DialogueTopLevelList = DialogueTopLevelList.OrderByDescending(c => c.PublishedUTCDate).ToList();
                FilterRedDot.Visibility = ViewStates.Visible;
            }
            TopLevelListAdapter.updateList(DialogueTopLevelList);
            // Jumps back to the top, since the rows may be completely different after a filter
            // change.
            TopLevelItemRecycleView.ScrollToPosition(0);
            // Visibility depends on the counts just computed, so it must run after both lists are
            // set.
            SetVisibility();
        }

        private void BindTopLevelViews()
        {
            TopLevelListAdapter = new TopLevelDialogueAdapter();
            TopLevelListAdapter.ItemClick += TopLevelListAdapter_ItemClick;
            TopLevelItemRecycleView.SetAdapter(TopLevelListAdapter);
        }

        /// <summary>
        /// e is the adapter position and must match DialogueTopLevelList, which is why that list
        /// and the adapter are always updated together.
        /// </summary>
        private void TopLevelListAdapter_ItemClick(object sender, int e)
        {
            var item = DialogueTopLevelList[e];
            if (item.DialogueType == "Questionnaire")
            {
                fragment = new DialogDetailBaseFragment(item, _eventId,_authToken);
            }
            else
            {
                var ListValues = DialogueTopLevelList.Where(x => x.DialogueType != "Questionnaire").ToList();
                fragment = new DialogDetailBaseFragment(item.DialogueItemId, ListValues, _eventId, _authToken);
            }
            NavigationFragment(fragment);
        }

        private void BindFolderViews()
        {
            FolderListAdapter = new FolderDialogueAdapter();
            FolderListAdapter.ItemClick += FolderListAdapter_ItemClick;
            FolderRecyclerView.SetAdapter(FolderListAdapter);
        }

        private void FolderListAdapter_ItemClick(object sender, int e)
        {
            // Positions index the possibly trimmed folder list, matching what the folder adapter
            // shows.
            var item = DialogueFolderList[e];
            Utils.FolderName = item.Title;
            // The folder's own item id is passed as the id for the item listing, together with the
            // current push marker.
            fragment = new DialogFolderItemListingFragment(item.DialogueItemId,pushEvent);
            NavigationFragment(fragment);
        }

        private void OpenFolderListFragment(object sender, EventArgs e)
        {
            NavigationFragment(new DialogFolderListingFragment("", dialogueId, pushEvent));
        }
        /// <summary>
        /// Replaces the activity's root frame, with slide animations for entering, leaving and
        /// popping back; the back-stack entry lets Back return to this listing. It uses Activity,
        /// so it needs the fragment to be attached.
        /// </summary>
        private void NavigationFragment(Fragment fragment)
        {
            Activity.SupportFragmentManager
             .BeginTransaction()
             .SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left, Resource.Animation.slide_in_right, Resource.Animation.slide_out_right)
             .Replace(Resource.Id.root_frame, fragment)
             .AddToBackStack(null)
             .Commit();
        }

        public void HandleRefresh(object sender, EventArgs e)
        {
            // The fetch runs in the background behind its own progress dialog, so the
            // pull-to-refresh spinner is stopped right away.
            AddValuesToDatabase();
            SwipeRefresher.Refreshing = false;
        }

        public void SetVisibility()
        {
            if (Ctx.FilterSelectedIndex == 0) //all
            {
                // Under "all", the filter icon is hidden when there is nothing at all to filter.
                TxtFilterIcon.Visibility = DialogueTopLevelList.Count > 0 || FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                // With no custom menu name the generic empty text is shown; with one, the
                // search-style empty text is used instead.
                TxtEmptyList.Text = string.IsNullOrEmpty(EventHelper.GetBaseMenuName(currentEventInfo?.CustomMenuItemTranslations, CustomMenuItemType.Dialogue)) ? Resources.GetString(Resource.String.di_list_empty_all) : Resources.GetString(Resource.String.empty_list_search);
                TxtEmptyList.ContentDescription = TxtEmptyList.Text;
            }
            else
            {
                // Under a filter the icon always stays visible, even with no results, so the
                // filter can be changed or cleared.
                TxtFilterIcon.Visibility = ViewStates.Visible;

                TxtEmptyList.Text = Resources.GetString(Resource.String.di_list_empty_filtered);
            }
            // The heading stays under any filter, even with zero items, so the active filter name
            // is still shown.
            TxtTopLevel.Visibility = DialogueTopLevelList.Count > 0 || Ctx.FilterSelectedIndex > 0 ? ViewStates.Visible : ViewStates.Gone;
            // Invisible rather than Gone keeps the list's space in the layout.
            TopLevelItemRecycleView.Visibility = DialogueTopLevelList.Count > 0 ? ViewStates.Visible : ViewStates.Invisible;
            TxtFolderLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            FolderRecyclerView.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            TxtEmptyList.Visibility = FolderCount > 0 || DialogueTopLevelList.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            TxtViewAllLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            TxtShowFolderLevel.Visibility = FolderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
            // With top-level items present, "view all" and the count heading appear only beyond 2
            // folders, since 1 or 2 are already shown in full; with no top-level items the whole
            // list is shown, so both are hidden.
            if (FolderCount > 0)
            {
                if (DialogueTopLevelList.Any())
                {
                    TxtViewAllLevel.Visibility = FolderCount > 2 ? ViewStates.Visible : ViewStates.Gone;
                    TxtShowFolderLevel.Visibility = FolderCount > 2 ? ViewStates.Visible : ViewStates.Gone;
                }
                else
                {
                    TxtViewAllLevel.Visibility = ViewStates.Gone;
                    TxtShowFolderLevel.Visibility = ViewStates.Gone;
                }
            }
            // Push routing runs at the end of a visibility pass because NotificationClick needs
            // the freshly loaded folder list and FolderCount.
            if (ExtensionHelper.IsValidString(pushEvent) && pushEvent.Equals("Push") && dialogueId != 0)
            {
                NotificationClick();
            }
        }
        /// <summary>
        /// Reads local records when any notification for this event is stored, and fetches from the
        /// server otherwise.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            if (DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<RenleDex.Standard.Model.Notification>(x => x.eventId == _eventId).Result.Any())
            {
                GetValuesFromDataBase();
            }
            else
            {
                AddValuesToDatabase();
            }
        }
        public void AddValuesToDatabase()
        {
            try
            {
                // The progress dialog is shown before the network check, and every branch below
                // dismisses it, including the error paths.
                CustomAndHudDialog.Shared.Show(Context, "Please wait...");
                if (Networking.IsNetworkAvailable(Context))
                {
                    // The API calls run off the UI thread; the list reload is then posted back
                    // with RunOnUiThread because it touches views and adapters. It reloads from the
                    // local database whether the calls succeed or fail, unless the user has left
                    // this screen meanwhile.
                    Task.Run(async () =>
                    {
                        try
                        {
                            List<RenleDex.Standard.Model.Notification> result = await DialogueAPI.GetInstance(Util.DBManagerParams).GetNotifications(_authToken, Convert.ToString(_eventId));
                            // Server state is synced only when notifications came back; an empty
                            // or null result just closes the dialog.
                            if (result != null && result.Any())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                await APIClient.getInstance().SetStateFromServer(_authToken, _eventId);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        }
                        catch (Exception ex)
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Console.WriteLine(ex.Message);
                        }
                        // This runs whether the fetch succeeded or failed, so the screen always
                        // reloads from whatever the database now holds.
                        Ctx.RunOnUiThread(() =>
                        {
                            // Skips the reload when the fragment has been detached in the
                            // meantime, because GetValuesFromDataBase reads resources and views.
                            if (IsAdded)
                            {
                                GetValuesFromDataBase();
                            }
                        });
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    // Offline, the user is offered retry or cancel; the choice comes back through
                    // HandleGetDialogues.
                    DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.error_no_internet), Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel), HandleGetDialogues, false);
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                System.Console.WriteLine("Exception stackTrace3: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fetches when the last notification request for the event is more than 15 minutes old,
        /// and reads local data otherwise.
        /// </summary>
        private void RefreshIfGreaterThan15()
        {
            // The default DateTime is year 1, so with no stored record the difference is huge and
            // a fetch always runs.
            DateTime sqlLastNRTime = new DateTime();
            try
            {
                var time = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<RequestedTimeUtility>(_eventId, string.Empty).Result;
                if (time != null)
                {
                    sqlLastNRTime = time.LastNotificationRequestTime;
                }
                System.Console.Error.WriteLine("DateTime.Now : " + DateTime.UtcNow.ToString());
                System.Console.Error.WriteLine("SqlLastTime : " + sqlLastNRTime.ToString());
                // For example, a request 10 minutes ago reads local records, while one 20 minutes
                // ago triggers a fetch.
                if ((DateTime.UtcNow - sqlLastNRTime).TotalMinutes > 15)
                {
                    //Check for Sync State
                    if(Utils.SyncStateWithStateManagement)
                    {
                        // Clears the stored LastModified of the user state store in the background
                        // when state sync is on; it is not awaited, so the fetch below starts
                        // straight away.
                        Task.Run(() =>
                        {
                            var userStateStore = SQLClient.getInstance().getUserStateStore(_eventId);
                            if (userStateStore != null)
                            {
                                userStateStore.LastModified = string.Empty;
                                SQLClient.getInstance().SetUserStateStore(userStateStore);
                            }
                        });
                    }
                    AddValuesToDatabase();
                }
                else
                {
                    SetValuesFromDatabase();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace1: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// isClick is true when the user chose retry on the offline prompt, which starts the fetch
        /// again; cancel does nothing.
        /// </summary>
        public void HandleGetDialogues(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    AddValuesToDatabase();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(Ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // While push routing is still pending, each resume refetches; once NotificationClick
            // has cleared the push marker and id, this does nothing.
            if (ExtensionHelper.IsValidString(pushEvent) && pushEvent.Equals("Push") && dialogueId != 0)
            {
                AddValuesToDatabase();
            }
        }
    }
}
