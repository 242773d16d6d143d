using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using EventApp.DialogueViews;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using SlidingMenuSharp;

namespace EventApp
{
    /// <summary>
    /// The dialogue screens of the joined event. A push opens it with the extras pushEvent ("Push")
    /// and dialogueId (the dialogue to show); a plain start has neither. It keeps the filter and sort
    /// chosen on the list and reads the event's stored dialogues for its screens.
    /// </summary>
    [Activity(Label = "DialogActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DialogActivity : AppCompatActivity
    {
        public const string PUSH_EVENT = "pushEvent";
        public const string DIALOGUE_ID = "dialogueId";

        /// <summary>
        /// 0 all, 1 answered, 2 not answered.
        /// </summary>
        public int FilterSelectedIndex { get; set; }

        /// <summary>
        /// 0 the dialogues' own order, 1 newest first.
        /// </summary>
        public int SortSelectedIndex { get; set; }

        public SlidingMenu SlidingMenu;

        public bool fromLeftMenu;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.dialog_activity);
            SlidingMenu = FindViewById<SlidingMenu>(Resource.Id.slidingMenu);
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            var colors = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(appId).Result?.colorProfile;
            Utils.topNavBackgroundColor = colors?.TopNavBackgroundColor ?? "#FFFFFF";
            Utils.topNavForegroundColor = colors?.TopNavForegroundColor ?? "#000000";
            SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.root_frame, new DialogueMainListingFragment(Intent.GetStringExtra(PUSH_EVENT), Intent.GetIntExtra(DIALOGUE_ID, 0)))
                .Commit();
        }

        public void Toggle()
        {
            SlidingMenu.Toggle();
        }

        /// <summary>
        /// The dialogues outside folders, surveys included, their steps not.
        /// </summary>
        public List<DialogueItemModel> GetTopLevelValuesFromDataBase()
        {
            return GetDialogues(x => !x.Group.IsValidString());
        }

        /// <summary>
        /// One row per folder: its name, how many dialogues it holds and when the newest was
        /// published; it counts as answered (or read) when all of them are.
        /// </summary>
        public List<DialogueItemModel> GetFolderValuesFromDataBase()
        {
            return GetDialogues(x => x.Group.IsValidString())
                .GroupBy(x => x.ItemFolderName)
                .Select(g => new DialogueItemModel
                {
                    Title = g.Key,
                    DialogueType = DialoguesItemType.Folder.ToString(),
                    ItemFolderName = g.Key,
                    SubItemsCount = g.Count(),
                    PublishedUTCDate = g.Max(x => x.PublishedUTCDate),
                    IsAnswered = g.All(x => x.IsAnswered),
                    IsRead = g.All(x => x.IsRead)
                })
                .ToList();
        }

        /// <summary>
        /// The dialogues of the folder named by Utils.FolderName.
        /// </summary>
        public List<DialogueItemModel> GetFolderItemsFromDataBase()
        {
            return GetDialogues(x => x.Group == Utils.FolderName).Select(x => { x.IsItemInsideFolder = true; return x; }).ToList();
        }

        private List<DialogueItemModel> GetDialogues(Func<Notification, bool> predicate)
        {
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result, out int eventId);
            return DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<Notification>(x => x.eventId == eventId && x.ParentQuestionnaireId == 0).Result
                .Where(predicate)
                .OrderBy(x => x.SortOrder)
                .Select(item =>
                {
                    var model = new DialogueItemModel
                    {
                        DialogueItemId = item.Id,
                        Title = item.Title,
                        DialogueType = item.NotificationType,
                        IsAnswered = item.IsAnswered,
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
                    if (item.PublishedUTCDate.HasValue)
                    {
                        (model.PublishedTime, model.SpeakableText) = DialogHelper.DiffDateTime(this, item.PublishedUTCDate.Value);
                    }
                    return model;
                })
                .ToList();
        }
    }
}
