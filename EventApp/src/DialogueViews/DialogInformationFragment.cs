/*
 * Shows one dialogue item inside a parent DialogDetailBaseFragment: a header with time and title,
 * an optional image, an HTML description with clickable links, and a list of linked program or
 * custom-category entries. OnCreateView first restores the item from the saved bundle as JSON.
 * InitViews then finds the views, SetColors loads the app id, token, event id and color profile,
 * and BindViews fills the content. A standalone item (ParentQuestionnaireId 0) is either locked
 * behind an access code or marked read and reported at once. A questionnaire step instead gets a
 * position counter and Next, Previous or Finish handlers, wired in OnResume, that pass navigation
 * and survey submission to the parent fragment.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Format;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.DialogueHelper;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Models;
using ImageViews.Rounded;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Much of the code casts Fragment to DialogDetailBaseFragment, so this fragment must be hosted
    /// as a child of one.
    /// </summary>
    public class DialogInformationFragment : Fragment
    {
        /// <summary>
        /// Holds the code the user must type before the content is shown. It is copied from
        /// Dialogueitem.Code in BindViews and cleared once matched, and setWCAGFocus reads it to
        /// pick which view gets accessibility focus.
        /// </summary>
        string AccessCode = string.Empty;
        /// <summary>
        /// Bundle key under which Dialogueitem is stored as JSON in OnSaveInstanceState and read
        /// back in OnCreateView.
        /// </summary>
        private const string CONTENT_KEY = "DialogueModel";
        ConstraintLayout CountLayout;
        ConstraintLayout ButtonsLayout;
        ConstraintLayout QuestionLayout;
        ConstraintLayout SubmitButtonLayout;
        TextView TimeTextView;
        TextView TittleTextView;
        TextView InfoTextView;
        TextView HeaderTextView;
        TextView CodeIcon;
        TextView TxtPosition;
        TextView TxtCount;
        TextView LinkedItemHeader;
        ProgressBar SimpleProgressBar;
        RoundedImageView MainImageView;
        View HeaderLayout, AccessCodeLayout, BottomLayout;
        Button AccessCodeSubmitButton, SubmitButton, ViewResponseButton;
        EditText AccessCodeEditText;
        /// <summary>
        /// The item being shown. It comes from the constructor, or from the saved bundle when
        /// Android recreates the fragment through the parameterless constructor.
        /// </summary>
        DialogueItemModel Dialogueitem;
        /// <summary>
        /// Parent fragment reference, assigned in BindViews and again in OnResume; the navigation,
        /// state-posting and gamification calls go through it.
        /// </summary>
        Fragment Fragment;
        DialogueLinkedProgramOrInfoAdapter LinkedAdapter;
        /// <summary>
        /// Hosting activity, captured in OnAttach and used for RunOnUiThread, intents, toasts and
        /// transitions; it stays null if the attach context is not an Activity.
        /// </summary>
        private Activity Ctx;
        /// <summary>
        /// _appId, _eventId and _authToken are filled by SetColors; if it throws before reaching a
        /// value, that value keeps its default (0 or empty).
        /// </summary>
        private int _appId = 0;
        private int _eventId = 0;
        RecyclerView recyclerView;
        private string _authToken = string.Empty;
        /// <summary>
        /// Every list passed to BindAdapter is appended here, and LinkedItem_Click reads the tapped
        /// entry from it by the position the adapter reports.
        /// </summary>
        private readonly List<DialogueLinkedItemModel> _dialogueLinkedItemsList = new List<DialogueLinkedItemModel>();

        /// <summary>
        /// Used when Android recreates the fragment; Dialogueitem is then restored from the saved
        /// bundle in OnCreateView.
        /// </summary>
        public DialogInformationFragment()
        {
        }

        public DialogInformationFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }

        /// <summary>
        /// Keeps the context only when it is an Activity, since the later code needs activity
        /// members such as RunOnUiThread and OverridePendingTransition.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is Activity)
            {
                Ctx = (Activity)context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// Serializes the whole item so that a recreated instance, built without constructor
        /// arguments, can rebuild the same screen.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }

        /// <summary>
        /// The item is restored before InitViews runs, because InitViews ends in BindViews, which
        /// reads Dialogueitem straight away.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.DialogInformationFragmentView, container, false);
            if (savedInstanceState != null)
            {
                if (!savedInstanceState.IsEmpty)
                {
                    if (savedInstanceState.ContainsKey(CONTENT_KEY))
                    {
                        // The as cast yields null if the stored JSON does not produce a
                        // DialogueItemModel.
                        Dialogueitem = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;
                    }
                }
            }
            InitViews(view);
            return view;
        }

        /// <summary>
        /// The order matters: SetColors must run before BindViews, because it fills _authToken and
        /// _eventId, which the analytics call and the linked-item fetch in BindViews use.
        /// </summary>
        private void InitViews(View view)
        {
            HeaderLayout = view.FindViewById<View>(Resource.Id.HeaderLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.AccessCodeLayout);
            BottomLayout = view.FindViewById<View>(Resource.Id.BottomLayout);
            QuestionLayout = view.FindViewById<ConstraintLayout>(Resource.Id.QuestionLayout);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            // The bottom-bar controls are looked up inside BottomLayout rather than the whole
            // view, so they must be children of that layout.
            ButtonsLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.Layoutbuttons);
            CountLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.CountLayout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.TxtPosition);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.TxtCount);
            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.SubmitButton);
            // The PreviousButton view is kept as ViewResponseButton; OnResume attaches
            // Previous_Click to it.
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.PreviousButton);
            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.SubmitButtonLayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.simpleProgressBar);

            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.HeaderTextView);
            TimeTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TimeTxt);
            TittleTextView = (TextView)HeaderLayout.FindViewById(Resource.Id.TitleTxt);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeSubmitButton);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.AccessCodeEditText);
            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.CodeIcon);
            // The glyph character only renders as an icon because the FontAwesome typeface from
            // FontFactory is applied on the next line.
            CodeIcon.Text = "\uf023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);
            LinkedItemHeader = view.FindViewById<TextView>(Resource.Id.linkedItemHeader);
            InfoTextView = view.FindViewById<TextView>(Resource.Id.DescriptionView);
            MainImageView = view.FindViewById<RoundedImageView>(Resource.Id.MainImageView);

            SetColors();

            SubmitButton.Text = Resources.GetString(Resource.String.DialogSubmitBtnText).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.DialogViewReponseBtnText);

            // The bottom bar starts hidden; BindViews and OnResume show it only for questionnaire
            // steps.
            CountLayout.Visibility = ViewStates.Gone;
            ButtonsLayout.Visibility = ViewStates.Gone;
            BottomLayout.Visibility = ViewStates.Gone;

            BindViews();
        }

        /// <summary>
        /// Assigns color set
        /// </summary>
        private void SetColors()
        {
            // Each storage and database call blocks on .Result. Any exception, such as a
            // non-numeric event id string or a color string that Color.ParseColor rejects, is
            // logged, and the remaining assignments and tints are skipped.
            try
            {
                _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                var appInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId, "").Result;
                var stringGlobalEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
                // Convert.ToInt32 returns 0 for a null string and throws for non-numeric text,
                // which jumps to the catch before any color is applied.
                _eventId = Convert.ToInt32(stringGlobalEventId);
                if (appInfo != null)
                {
                    string topNavBackground = appInfo.colorProfile.TopNavBackgroundColor;
                    string topNavForeground = appInfo.colorProfile.TopNavForegroundColor;

                    // On a dark nav background the access-code button uses the nav colors as they
                    // are (fill = background, text = foreground). On a light one the pair is
                    // swapped, so a white background with black foreground gives a black button
                    // with white text. The progress bar, submit button and counter follow the same
                    // swap.
                    bool isColorDark = Util.IsColorDark(Color.ParseColor(topNavBackground));
                    if (!isColorDark)
                    {
                        //AccessCodeSubmitButton
                        AccessCodeSubmitButton.Background.SetTint(Color.ParseColor(topNavForeground));
                        AccessCodeSubmitButton.SetTextColor(Color.ParseColor(topNavBackground));

                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(topNavBackground));
                        //Pre Task Submit Button
                        SubmitButton.SetTextColor(Color.ParseColor(topNavBackground));
                        SubmitButtonLayout.Background.SetTint(Color.ParseColor(topNavForeground));
                        ViewResponseButton.SetTextColor(Color.ParseColor(topNavForeground));

                        TxtPosition.SetTextColor(Color.ParseColor(topNavForeground));
                        TxtCount.SetTextColor(Color.ParseColor(topNavForeground));
                    }
                    else
                    {
                        //AccessCodeSubmitButton
                        AccessCodeSubmitButton.Background.SetTint(Color.ParseColor(topNavBackground));
                        AccessCodeSubmitButton.SetTextColor(Color.ParseColor(topNavForeground));

                        SimpleProgressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.ParseColor(topNavForeground));

                        SubmitButton.SetTextColor(Color.ParseColor(topNavForeground));
                        SubmitButtonLayout.Background.SetTint(Color.ParseColor(topNavBackground));
                        ViewResponseButton.SetTextColor(Color.ParseColor(topNavBackground));

                        TxtPosition.SetTextColor(Color.ParseColor(topNavBackground));
                        TxtCount.SetTextColor(Color.ParseColor(topNavBackground));
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Fills the header and body from Dialogueitem and decides between the standalone and
        /// questionnaire paths; it runs on every view creation.
        /// </summary>
        private void BindViews()
        {
            // The publish time is formatted by the helper using the device's 24-hour setting.
            TimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
            TittleTextView.Text = Dialogueitem.Title;
            TittleTextView.ContentDescription = Dialogueitem.Title;
            AccessCode = Dialogueitem.Code;
            // The as cast gives null when the parent is not a DialogDetailBaseFragment; the direct
            // casts further down rely on this field.
            Fragment = ParentFragment as DialogDetailBaseFragment;
            // The image view is made visible, and Picasso loads the image with a placeholder, only
            // when the item has a valid image URL.
            if (Dialogueitem.ImageUrl.IsValidString())
            {
                MainImageView.Visibility = ViewStates.Visible;
                MyApp.picassoWithCache.Load(Dialogueitem.ImageUrl).Placeholder(Resource.Drawable.default_banner).Into(MainImageView);
            }
            if (Dialogueitem.Description.IsValidString())
            {
                InfoTextView.Visibility = ViewStates.Visible;
                // The plain text and ContentDescription are set first; the text is then replaced
                // by the formatted spans, while the ContentDescription stays plain.
                InfoTextView.Text = Dialogueitem.Description;
                // accessibility text
                InfoTextView.ContentDescription = Dialogueitem.Description;
                // Newlines become <br> because Html.FromHtml treats raw newlines as whitespace;
                // Linkify then adds URL spans for links found in the plain text.
                SpannableString s = new SpannableString(Html.FromHtml(Dialogueitem.Description.Replace("\n", "<br>")));
                Linkify.AddLinks(s, MatchOptions.All);
                // The shared UrlsLinkSpan.UrlDictionary is cleared before this description's spans
                // are built.
                UrlsLinkSpan.UrlDictionary.Clear();

                // Each URLSpan is swapped for a UrlsLinkSpan over the same range, given its start
                // offset. Removing the original leaves exactly one span per link to handle taps,
                // and ExclusiveExclusive keeps the span from growing with text added at its edges.
                foreach (URLSpan span in s.GetSpans(0, s.Length(), Java.Lang.Class.FromType(typeof(URLSpan))).Cast<URLSpan>())
                {
                    int start = s.GetSpanStart(span);
                    int end = s.GetSpanEnd(span);
                    UrlsLinkSpan urlSpan = new UrlsLinkSpan(Ctx, span.URL, start);
                    s.SetSpan(urlSpan, start, end, SpanTypes.ExclusiveExclusive);
                    s.RemoveSpan(span);
                }

                InfoTextView.TextFormatted = s;
                // Without LinkMovementMethod the TextView would not pass taps to the spans.
                InfoTextView.MovementMethod = LinkMovementMethod.Instance;
            }

            // A ParentQuestionnaireId of 0 marks a standalone item, and only those send the view
            // analytics event here.
            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                //analytics
                AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId, _authToken, "Dialogue");

                // With a code set, the question content stays hidden until
                // AccessCodeSubmitButtonClick matches it. Without a code, the item is marked read
                // and answered at once, and the parent posts state and gamification updates.
                if (AccessCode.IsValidString())
                {
                    QuestionLayout.Visibility = ViewStates.Gone;
                    AccessCodeLayout.Visibility = ViewStates.Visible;
                    AccessCodeSubmitButton.Click += AccessCodeSubmitButtonClick;
                }
                else
                {
                    //Mark Dialogue As Read Start 
                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    // The in-memory flag is set alongside the database update so that later checks
                    // of IsAnswered in this fragment agree with it.
                    Dialogueitem.IsAnswered = true;
                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, null);

                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                    ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                }
            }
            else
            {
                // Questionnaire steps show the bottom bar here; the button handlers are wired in
                // OnResume.
                CountLayout.Visibility = ViewStates.Visible;
                BottomLayout.Visibility = ViewStates.Visible;
                ButtonsLayout.Visibility = ViewStates.Visible;
            }
            SubmitButton.Enabled = true;
            // The null-conditional check binds only a non-null, non-empty list.
            if (Dialogueitem.NotificationLinkedItems?.Any() == true)
            {
                BindNotificationLinkedItems(Dialogueitem.NotificationLinkedItems);
            }

            // Tapping the image adds a detail fragment on top of dialog_fragment_container;
            // because it is added to the back stack, Back removes it and returns here.
            MainImageView.Click += delegate
            {
                DialogImageDetailFragment dialogImageDetailFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
                Activity.SupportFragmentManager
                    .BeginTransaction()
                    .SetCustomAnimations(Resource.Animation.SlideInUpForPopUps, Resource.Animation.SlideOutDownForPopUps, Resource.Animation.SlideInUp, Resource.Animation.SlideOutUp)
                    .Add(Resource.Id.dialog_fragment_container, dialogImageDetailFragment)
                    .AddToBackStack(null)
                    .Commit();
            };
        }

        private void BindNotificationLinkedItems(List<NotificationLinkedItems> entities)
        {
            // Participant groups and the event's time zone feed the helper, which uses them to
            // judge each linked entity's status.
            var entityAccessList = SQLClient.getInstance().GetParticipantInformation();
            var evntDetail = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_eventId).Result;
            // The event's IANA time zone is passed to the helper; with the event not in the local
            // list (or event id 0) it is null.
            var dialogueLinkedItemHelper = new DialogueLinkedItemHelper(entityAccessList?.ParticipantGroups, evntDetail?.IanaTimeZone);
            var linkedEntitiesStatus = dialogueLinkedItemHelper.GetAllLinkedEntitiesStatus(entities);
            //check that every linked entity exists locally
            if (!linkedEntitiesStatus.Any(x => x.EntityStatus == EntityStatus.NotExists))
            {
                var linkedItems = dialogueLinkedItemHelper.GetLinkedItemsFromDB(entities);
                if (linkedItems?.Any() == true)
                {
                    BindAdapter(linkedItems);
                }
            }
            else
            {
                //Show progress indicator
                CustomAndHudDialog.Shared.Show((Context), "Please wait...", -1, CustomAndHudDialog.MaskType.Black);
                // The API call runs off the UI thread. Both branches below dismiss the HUD through
                // Ctx.RunOnUiThread, so an empty or failed result still clears the progress
                // indicator.
                Task.Run(async () =>
                {
                    List<DialogueLinkedItemModel> linkedItems = null;
                    try
                    {
                        linkedItems = await dialogueLinkedItemHelper.GetLinkedItemsFromAPI(_authToken, _eventId, linkedEntitiesStatus);
                    }
                    catch (Exception ex)
                    {
                        // A failed fetch binds nothing; the HUD is still dismissed below.
                        System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                    }
                    if (linkedItems?.Any() == true)
                    {
                        Ctx.RunOnUiThread(() =>
                        {
                            BindAdapter(linkedItems);
                            //hide progress indicator
                            CustomAndHudDialog.Shared.Dismiss();
                        });
                    }
                    else
                    {
                        Ctx.RunOnUiThread(() =>
                        {
                            //hide progress indicator
                            CustomAndHudDialog.Shared.Dismiss();
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Must run on the UI thread because it touches views; the API path reaches it through
        /// RunOnUiThread. A new adapter is created and hooked to LinkedItem_Click on each call.
        /// </summary>
        private void BindAdapter(List<DialogueLinkedItemModel> dialogueLinkedItemsList)
        {
            _dialogueLinkedItemsList.AddRange(dialogueLinkedItemsList);

            LinkedItemHeader.Visibility = ViewStates.Visible;
            recyclerView.Visibility = ViewStates.Visible;

            LinkedAdapter = new DialogueLinkedProgramOrInfoAdapter(dialogueLinkedItemsList);
            LinkedAdapter.ItemClick += LinkedItem_Click;
            recyclerView.SetAdapter(LinkedAdapter);
            LinkedAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// e is the tapped position. A Program opens the program details with ProgramId. A
        /// CustomCategory found in the local DB opens the information details with subId, plus
        /// title and URL when its ContentType is ExternalUrl. Any other type, or a category missing
        /// from the DB, leaves intent null and nothing opens.
        /// </summary>
        private void LinkedItem_Click(object sender, int e)
        {
            var item = _dialogueLinkedItemsList[e];
            var type = item.EntityType;
            var id = item.EntityId;
            Intent intent = null;
            if (type == EntityType.Program)
            {
                intent = new Intent(Ctx, typeof(ProgramDetailsSingleActivity));
                intent.PutExtra("ProgramId", id);
            }
            else if (type == EntityType.CustomCategory)
            {
                var customCategory = CustomCategorySQLClient.GetInstance(Util.DBManagerParams).GetItemFromCustomCategoryList(id);
                if (customCategory != null)
                {
                    intent = new Intent(Ctx, typeof(InformationDetailsSingleActivity));
                    intent.PutExtra("subId", id);
                    if (customCategory.ContentType.Equals("ExternalUrl"))
                    {
                        intent.PutExtra("InfoTitle", customCategory.Name);
                        intent.PutExtra("ExternalUrl", customCategory.ContentUrl);
                    }
                }
            }
            if (intent == null)
            {
                return;
            }
            StartActivity(intent);
            // The slide-up animation is applied to the activity just started.
            Ctx.OverridePendingTransition(Resource.Animation.SlideInUpForPopUps, Resource.Animation.SlideOutDownForPopUps);
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this can safely run before each
        /// rewiring in OnResume and keeps handlers from stacking across resumes.
        /// </summary>
        void RemoveClicks()
        {
            ViewResponseButton.Click -= Previous_Click;
            SubmitButton.Click -= Next_Click;
            SubmitButton.Click -= Finish_Click;
        }

        void Next_Click(object sender, EventArgs e)
        {
            // This step's handlers are unhooked first, so a second tap cannot start another
            // navigation from it.
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }

        void Previous_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }

        void Finish_Click(object sender, EventArgs e)
        {
            // With no response items there is nothing to submit, so Finish only closes the
            // questionnaire through the parent.
            if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems)
            {
                ((DialogDetailBaseFragment)Fragment).BackPressed();
                return;
            }
            SendSurveyResponse();
        }

        /// <summary>
        /// When offline, a retry/cancel dialog is shown, and its callback calls this method again.
        /// When online, the submit button is hidden behind the progress bar, the survey is sent on
        /// a background task, and the continuation switches to the UI thread to restore the button
        /// and show the outcome.
        /// </summary>
        private void SendSurveyResponse()
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = ViewStates.Invisible;
                this.SimpleProgressBar.Visibility = ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {
                        await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(_authToken).ContinueWith(response =>
                         {
                             Ctx.RunOnUiThread(async () =>
                             {
                                 this.SimpleProgressBar.Visibility = ViewStates.Invisible;
                                 SubmitButton.Visibility = ViewStates.Visible;
                                 // A faulted submit task has no status, so it is shown as a
                                 // failure like any other status but Success.
                                 if (response.IsCompletedSuccessfully && response.Result == ResponseStatus.Success)
                                 {
                                     // On success the handlers are removed and the parent is
                                     // closed. After a 3-second delay the notification is marked
                                     // answered under the parent's DialogueItemId, state is
                                     // posted, and gamification runs with the parent's
                                     // picked-correct responses.
                                     RemoveClicks();
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00c", Resources.GetString(Resource.String.dialog_survey_response_sent));
                                     ((DialogDetailBaseFragment)Fragment).BackPressed();
                                     Dialogueitem.IsAnswered = true;
                                     await Task.Delay(3000);
                                     DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId, null);
                                     ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                     ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                     Dialogueitem.IsAnswered = true;
                                 }
                                 else
                                 {
                                     CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uf00d", Resources.GetString(Resource.String.Something_went_wrong));
                                 }
                             });
                         });
                    });
                }
                catch (Exception ex)
                {
                    this.SimpleProgressBar.Visibility = ViewStates.Invisible;
                    SubmitButton.Visibility = ViewStates.Visible;
                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                // HandleSendSurveyResponse is passed as the callback that decides whether the send
                // is retried.
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.NetworkErrorDialogMessage), Resources.GetString(Resource.String.retry_button_title), Resources.GetString(Resource.String.cancel), this.HandleSendSurveyResponse, false);
            }
        }

        /// <summary>
        /// Handles the action event of Retry dialog button
        /// </summary>
        public void HandleSendSurveyResponse(bool isClick)
        {
            // Only a true argument retries the send; false does nothing.
            try
            {
                if (isClick)
                {
                    SendSurveyResponse();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// An empty field or a wrong code only shows a toast. The comparison is exact and
        /// case-sensitive, so for code "ABC" the entry "abc" is rejected. The field is cleared
        /// after every non-empty attempt.
        /// </summary>
        private void AccessCodeSubmitButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
            {
                if (AccessCodeEditText.Text.Equals(AccessCode))
                {
                    // A match reveals the question content and marks the item read and answered,
                    // the same as a standalone item without a code.
                    AccessCodeLayout.Visibility = ViewStates.Gone;
                    QuestionLayout.Visibility = ViewStates.Visible;
                    Util.HideKeyBoard(AccessCodeEditText, Ctx);

                    //Mark Dialogue As Read Start 
                    Dialogueitem.IsAnswered = true;
                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    Dialogueitem.IsAnswered = true;
                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId, null);

                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                    ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                    // Clearing AccessCode makes setWCAGFocus move focus to the time text instead
                    // of the access-code header.
                    AccessCode = string.Empty;
                    setWCAGFocus();
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.NotMatchAccesscodeMessage), ToastLength.Long).Show();
                }
                AccessCodeEditText.Text = string.Empty;
            }
            else
            {
                Toast.MakeText(Context, Resources.GetString(Resource.String.Please_enter_access_code), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Only questionnaire steps are handled here. GetTextCount returns (position, total), so
        /// step 2 of 5 shows "2" and "/5". On the last step: a single-step 1/1 hides both buttons;
        /// an answered step hides submit; otherwise the button becomes FINISH with Finish_Click and
        /// is hidden when there are no response items. The first of several steps hides Previous
        /// and gets Next, and middle steps get Next.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (Dialogueitem.ParentQuestionnaireId > 0)
            {
                RemoveClicks();
                CountLayout.Visibility = ViewStates.Visible;
                BottomLayout.Visibility = ViewStates.Visible;
                ButtonsLayout.Visibility = ViewStates.Visible;

                Fragment = ParentFragment as DialogDetailBaseFragment;
                if (Fragment != null)
                {
                    Tuple<int, int> CountTulpe = ((DialogDetailBaseFragment)Fragment).GetTextCount();
                    TxtPosition.Text = CountTulpe.Item1.ToString();
                    TxtCount.Text = "/" + CountTulpe.Item2.ToString();

                    var message = GetString(Resource.String.of_total);
                    // The counter's content description joins the position, the of_total string
                    // and the count text for screen readers.
                    CountLayout.ContentDescription = TxtPosition.Text + message + TxtCount.Text;

                    if (CountTulpe.Item1 == CountTulpe.Item2)
                    {
                        if (CountTulpe.Item1 == 1 && CountTulpe.Item2 == 1)
                        {
                            ViewResponseButton.Visibility = ViewStates.Invisible;
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                        }
                        /* condition applicable if the question is answerded and user comes back again to answer the questions.
                           in last question he/she will not see the submit button as the questions are already answered. */
                        else if (Dialogueitem.IsAnswered)
                        {
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                        }
                        else
                        {
                            if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems)
                            {
                                SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            }

                            SubmitButton.Text = Resources.GetString(Resource.String.DialogFinishBtnText).ToUpper();
                            SubmitButton.Click += Finish_Click;
                            if (CountTulpe.Item2 == 1)
                            {
                                ViewResponseButton.Visibility = ViewStates.Invisible;
                                SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            }
                        }

                        /*No need to submit response if user have no respone to submit as this will lead to many empty response. 
                          i.e. if a card(Question without response Item) comes in questionaire and user either filled response in previous card or not.
                          Once the step is answered, a later resume sends nothing again. */
                        if (!((DialogDetailBaseFragment)Fragment).SurveyManager.HasResponseItems && !Dialogueitem.IsAnswered)
                        {
                            // Uses the parent's DialogueItemId for the notification update but
                            // this item's id for gamification.
                            Dialogueitem.IsAnswered = true;
                            SubmitButtonLayout.Visibility = ViewStates.Invisible;
                            DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId, null);
                            ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                            ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                        }
                    }
                    else if (CountTulpe.Item1 == 1)
                    {
                        ViewResponseButton.Visibility = ViewStates.Invisible;
                        SubmitButton.Click += Next_Click;
                    }
                    else
                    {
                        SubmitButton.Click += Next_Click;
                    }
                }
                // Previous_Click is attached to every questionnaire step, including ones where the
                // button is hidden, which receive no taps.
                ViewResponseButton.Click += Previous_Click;
            }
            setWCAGFocus();
        }

        /// <summary>
        /// Sends a focus accessibility event to the time text when no code is pending, or to the
        /// access-code header while the code is still required.
        /// </summary>
        private void setWCAGFocus()
        {
            if (string.IsNullOrEmpty(AccessCode))
            {
                TimeTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
                return;
            }
            HeaderTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }
    }
}
