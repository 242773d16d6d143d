/*
 * Lists the dialogue folders in a RecyclerView and opens the item listing for the chosen folder,
 * or opens it at once when a push notification named an item. It restores the push id, flag and
 * title the same way as the item listing, then InitViews colours the top bar, binds the adapter
 * and loads the folders. Before navigating, the folder title is written to Utils.FolderName, which
 * the item listing reads for its heading, and the push id and flag are passed along so the item
 * listing opens the item itself. The host must be a DialogActivity, since Ctx is only set for one.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.DialogueViews;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EventApp.DialogueViews
{
    public class DialogFolderListingFragment : Fragment
    {
        private const string DIALOG_ID = "dialogueId";
        private const string PUSH_EVENT = "pushEvent";
        private const string TITLE = "title";

        public TextView TxtBackIcon, TxtHeading;
        private ConstraintLayout RelativeTopNav;
        private RecyclerView FolderRecyclerView;
        public DialogActivity Ctx;
        private FolderDialogueAdapter FolderListAdapter;
        private List<DialogueItemModel> DialogueFolderList;
        /// <summary>
        /// dialogueId is the item a push named, or 0; _appId is filled in SetColor.
        /// </summary>
        private int dialogueId, _appId;
        /// <summary>
        /// title is the folder name passed on to the item listing; it comes from the constructor on
        /// a push, or from the tapped folder.
        /// </summary>
        public string title = string.Empty, pushEvent = string.Empty;

        public DialogFolderListingFragment()
        {
            DialogueFolderList = new List<DialogueItemModel>();
        }

        public DialogFolderListingFragment(string title, int dialogueId, string pushEvent) : this()
        {
            this.title = title;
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
            outState.PutString(DIALOG_ID, dialogueId.ToString());
            outState.PutString(PUSH_EVENT, pushEvent);
            // The title is saved too, so a folder opened by a push keeps its name after
            // recreation.
            outState.PutString(TITLE, title);

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.dialogue_folder_listing_layout, container, false);

            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(DIALOG_ID))
            {
                var _dialogueId = savedInstanceState.GetString(DIALOG_ID, string.Empty);
                // Text that IsValidString rejects gives 0, which turns off the push path in
                // BindViews.
                dialogueId = _dialogueId.IsValidString() ? Convert.ToInt32(_dialogueId) : 0;
                pushEvent = savedInstanceState.GetString(PUSH_EVENT, string.Empty);
                title = savedInstanceState.GetString(TITLE, string.Empty);
            }

            InitViews(view);
            Ctx.SlidingMenu.IsSlidingEnabled = false;
            Ctx.fromLeftMenu = false;
            return view;
        }

        private void InitViews(View view)
        {
            TxtBackIcon = view.FindViewById<TextView>(Resource.Id.TxtBackIcon);
            TxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);

            TxtHeading = view.FindViewById<TextView>(Resource.Id.TxtHeading);
            FolderRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.FolderRecyclerView);
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.RelativeTopNav);
            TxtBackIcon.Text = "\uf104";

            // The heading keeps the layout's text and only has its casing changed by the Utils
            // helper.
            TxtHeading.Text = Utils.CapitalFirstLetterAndLowerOthers(TxtHeading.Text);

            TxtBackIcon.Click += (sender, e) =>
            {
                Activity.SupportFragmentManager.PopBackStack();
            };

            SetColor();
            BindViews();
            GetValuesFromDataBase();
        }

        private void SetColor()
        {
            try
            {
                // Read inside the try, so if storage throws, _appId keeps its default of 0.
                _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                var app = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;

                if (app != null)
                {
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(app.colorProfile.TopNavBackgroundColor));
                    Ctx.Window.SetStatusBarColor(Color.ParseColor(app.colorProfile.TopNavBackgroundColor));
                    TxtBackIcon.SetTextColor(Color.ParseColor(app.colorProfile.TopNavForegroundColor));
                    TxtHeading.SetTextColor(Color.ParseColor(app.colorProfile.TopNavForegroundColor));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void GetValuesFromDataBase()
        {
            DialogueFolderList.Clear();
            DialogueFolderList = Ctx.GetFolderValuesFromDataBase();

            // Newest first only for filter index 0 with sort index 1; otherwise the activity's
            // order is kept.
            if (Ctx.FilterSelectedIndex == 0 && Ctx.SortSelectedIndex == 1)
            {
                DialogueFolderList = DialogueFolderList.OrderByDescending(c => c.PublishedUTCDate).ToList();
            }

            // The adapter gets the same list instance that ItemClick indexes into.
            FolderListAdapter.updateList(DialogueFolderList);
        }

        private void BindViews()
        {
            FolderListAdapter = new FolderDialogueAdapter();
            FolderListAdapter.ItemClick += FolderListAdapter_ItemClick;

            FolderRecyclerView.SetAdapter(FolderListAdapter);

            // A push skips the folder tap and goes straight to the item listing, before
            // GetValuesFromDataBase has filled this list.
            if (pushEvent.IsValidString() && pushEvent.Equals("Push") && dialogueId != 0)
            {
                OpenFolderItemList();
            }
        }

        private void FolderListAdapter_ItemClick(object sender, int e)
        {
            // e is the adapter position in DialogueFolderList.
            DialogueItemModel dialogueItem = DialogueFolderList[e];
            title = dialogueItem.Title;

            // dialogueId and pushEvent are passed on as they are; after a handled push they are 0
            // and null, so the item listing opens without jumping to an item.
            OpenFolderItemList();
        }

        public void OpenFolderItemList()
        {
            // Utils.FolderName is static and must be set before the new fragment builds its view,
            // which happens after this commit.
            Utils.FolderName = title;
            var fragment = new DialogFolderItemListingFragment(dialogueId, pushEvent);

            Activity.SupportFragmentManager.BeginTransaction()
                .SetCustomAnimations(EventApp.Resource.Animation.abc_fade_in, EventApp.Resource.Animation.abc_fade_out, EventApp.Resource.Animation.fade_in, EventApp.Resource.Animation.fade_out)
                .Replace(Resource.Id.content_frame, fragment)
                .AddToBackStack(null)
                .Commit();

            // Cleared after the commit so later taps and saved state do not repeat the push.
            pushEvent = null;
            dialogueId = 0;
        }
    }
}
