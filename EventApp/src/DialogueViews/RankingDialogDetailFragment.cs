/*
 * Shows a single ranking question whose options come from the local database, lets the user
 * reorder them by dragging, and submits the order. It works either alone or as one step of a
 * survey, which is the case when ParentQuestionnaireId is above zero. The card has two faces: the
 * question, and a results page in a WebView. flip() animates between them and IsQuestionLayout
 * records which face is showing. After every state change, RemoveClicks detaches the button
 * handlers and then ChangeButtonText or HandleSurvey relabels the buttons and attaches new ones.
 * The setup order is OnAttach (sets Ctx), then OnCreateView (restores Dialogueitem, then
 * InitViews), then OnResume (survey counters, then HandleSurvey).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.Common;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.DialogueViews;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.Analytics;
using Newtonsoft.Json;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// The fragment is also its RecyclerView's pre-draw and scroll-changed listener, so it can show
    /// or hide the "more" card that points to options below the visible area.
    /// </summary>
    public class RankingDialogDetailFragment: AndroidX.Fragment.App.Fragment,ViewTreeObserver.IOnPreDrawListener,ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// The options in their current ranked order. The adapter and the ItemMoveCallback are
        /// built from this list. Cancel_Click refills this same list object instead of assigning a
        /// new one.
        /// </summary>
        private List<NotificationOption> MasterlistItems = new List<NotificationOption>();
        /// <summary>
        /// Copies of the options, taken when an edit starts, that Cancel_Click restores. Each entry
        /// is a new NotificationOption, so reordering or re-ranking MasterlistItems does not change
        /// this snapshot.
        /// </summary>
        private List<NotificationOption> ListItems = new List<NotificationOption>();
        /// <summary>
        /// AuthToken comes from the parent fragment. AccessCode holds the item's code until the
        /// user enters it correctly; it is then cleared so later checks treat the gate as passed.
        /// </summary>
        private string AuthToken = string.Empty, AccessCode = string.Empty;
        private CardView MoreIndicatorCardView;
        private AndroidX.Core.Widget.NestedScrollView nestedScrollView;
        private EditText AccessCodeEditText;
        private TextView ResponseTimeTextView, ResponseTittleTextView,HeaderTextView, CrossTextView, CodeIcon,TxtPosition, TxtCount;
        View ResponseHeaderLayout, ResponseWebLayout, ResponseBottomLayout, BottomLayout, AccessCodeLayout, MoreIndicatorLayout;
        private ConstraintLayout ResponseLayout, QuestionLayout, AnonymousLayout, AccessCodeMainLayout, CountLayout,
       SubmitButtonLayout, ResponseSubmitButtonLayout;
        private ProgressBar SimpleProgressBar;
        private Android.Webkit.WebView MainWebView;
        private RecyclerView RecyclerView;
        private Button SubmitButton, ViewResponseButton, ResponseSubmitButton, ResponseViewResponseButton, AccessCodeSubmitButton;
        private RankingDialogueAdapter ListAdapter;
        /// <summary>
        /// IsCardEnabled decides whether dragging is attached. IsQuestionLayout is true while the
        /// question face is in front. IsEditResponseClick is a one-shot flag that ChangeButtonText
        /// consumes. AnswerOnce hides the edit controls once an answer exists.
        /// </summary>
        private bool IsCardEnabled = false, IsQuestionLayout = true, IsAnswered = false, ShowResultInApp = false, IsEditResponseClick = false, AnswerOnce = true;
        public ItemMoveCallback Callback;
        public ItemTouchHelper ItemTouchHelper;
        public DialoguesItemType DialogueType;
        /// <summary>
        /// The four flip animators are loaded in InitViews; flip() sets their targets before each
        /// run.
        /// </summary>
        private Android.Animation.AnimatorSet LeftFrontAnimation;
        private Android.Animation.AnimatorSet LeftBackAnimation;
        private Android.Animation.AnimatorSet RightFrontAnimation;
        private Android.Animation.AnimatorSet RightbackAnimation;
        DialogueItemModel Dialogueitem;
        /// <summary>
        /// Bundle key under which Dialogueitem is stored as JSON across recreation.
        /// </summary>
        private const string CONTENT_KEY = "DialogueModel";
        /// <summary>
        /// The parent fragment. Every submit, survey and navigation call casts it to
        /// DialogDetailBaseFragment.
        /// </summary>
        private AndroidX.Fragment.App.Fragment Fragment;
        /// <summary>
        /// Pair of (current position, total count) for a survey item, filled in OnResume and read
        /// by HandleSurvey.
        /// </summary>
        Tuple<int, int> SurveyItemCount;
		/// <summary>
		/// Activity captured in OnAttach. It is used for the layout manager, RunOnUiThread, toasts
		/// and dialogs.
		/// </summary>
		Android.App.Activity Ctx;
		LinearLayoutManager LayoutManager;
		private int _appId;
		/// <summary>
		/// Parameterless constructor that Android needs when it recreates the fragment;
		/// Dialogueitem is then restored from saved state in OnCreateView.
		/// </summary>
		public RankingDialogDetailFragment()
        {
        }
        public RankingDialogDetailFragment(DialogueItemModel Dialogueitem)
        {
            this.Dialogueitem = Dialogueitem;
        }
        /// <summary>
        /// Serializes the whole item to JSON so that a fragment rebuilt through the empty
        /// constructor still has its data.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(CONTENT_KEY, JsonConvert.SerializeObject(Dialogueitem));
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is Android.App.Activity)
            {
                Ctx = (Android.App.Activity)context;
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// The item is restored before InitViews because BindViews, which InitViews calls, reads
        /// Dialogueitem straight away.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_ranking_dialog_detail, container, false);
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(CONTENT_KEY))
            {
                Dialogueitem = JsonConvert.DeserializeObject(savedInstanceState.GetString(CONTENT_KEY), typeof(DialogueItemModel)) as DialogueItemModel;
            }
            InitViews(view);
            return view;
        }
        /// <summary>
        /// Looks up every view, styles and configures them, then binds the data and wires the
        /// clicks. SetColors must run after the buttons are found, and ButtonsClick runs last.
        /// </summary>
        private void InitViews(View view)
        {
            nestedScrollView = view.FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.nestedScrollView);
            AccessCodeMainLayout = view.FindViewById<ConstraintLayout>(Resource.Id.accessCodeMainLayout);
            AnonymousLayout = view.FindViewById<ConstraintLayout>(Resource.Id.anonymousLayout);
            ResponseLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cardview_back);
            QuestionLayout = view.FindViewById<ConstraintLayout>(Resource.Id.cardview_front);
            ResponseWebLayout = view.FindViewById<View>(Resource.Id.responseWebLayout);
            BottomLayout = view.FindViewById<View>(Resource.Id.bottomLayout);
            AccessCodeLayout = view.FindViewById<View>(Resource.Id.accessCodeLayout);
            MoreIndicatorLayout = view.FindViewById<View>(Resource.Id.moreIndicatorLayout);
            ResponseBottomLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.responseBottomLayout);
            ResponseHeaderLayout = ResponseWebLayout.FindViewById<View>(Resource.Id.responseHeaderLayout);
            ResponseTittleTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.responseTittleTextView);
            ResponseTimeTextView = (TextView)ResponseHeaderLayout.FindViewById(Resource.Id.responseTimeTextView);
            MainWebView = (Android.Webkit.WebView)ResponseWebLayout.FindViewById(Resource.Id.mainWeb);
            CodeIcon = (TextView)AccessCodeLayout.FindViewById(Resource.Id.codeIcon);
            HeaderTextView = (TextView)AccessCodeLayout.FindViewById(Resource.Id.headerTextView);
            AccessCodeSubmitButton = (Button)AccessCodeLayout.FindViewById(Resource.Id.accessCodeSubmitButton);
            AccessCodeEditText = (EditText)AccessCodeLayout.FindViewById(Resource.Id.accessCodeEditText);
            // Glyph drawn with the FontAwesome typeface that is set on the next line.
            CodeIcon.Text = "\uF023";
            CodeIcon.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            MoreIndicatorCardView = (CardView)MoreIndicatorLayout.FindViewById(Resource.Id.moreCardView);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.crossText);
            CountLayout =(ConstraintLayout)BottomLayout.FindViewById(Resource.Id.countLayout);
            TxtPosition = (TextView)BottomLayout.FindViewById(Resource.Id.txtPosition);
            TxtCount = (TextView)BottomLayout.FindViewById(Resource.Id.txtCount);
            SubmitButton = (Button)BottomLayout.FindViewById(Resource.Id.submitButton);
            ViewResponseButton = (Button)BottomLayout.FindViewById(Resource.Id.viewResponseButton);
            SubmitButtonLayout = (ConstraintLayout)BottomLayout.FindViewById(Resource.Id.submitButtonLayout);
            SimpleProgressBar = (ProgressBar)BottomLayout.FindViewById(Resource.Id.SimpleProgressBar);

            // These ids are the same as the bottom layout's buttons. Searching inside
            // ResponseBottomLayout picks the copies on the results face.
            ResponseSubmitButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.submitButton);
            ResponseViewResponseButton = (Button)ResponseBottomLayout.FindViewById(Resource.Id.viewResponseButton);
            ResponseSubmitButtonLayout = (ConstraintLayout)ResponseBottomLayout.FindViewById(Resource.Id.submitButtonLayout);
            SetColors();

            // WebView settings for the results page: scripts and DOM storage are on, zoom is off,
            // and the page is fitted to the screen width.
            MainWebView.Settings.JavaScriptEnabled = true;
            MainWebView.Settings.SetSupportZoom(false);
            MainWebView.Settings.DomStorageEnabled = true;
            MainWebView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            MainWebView.Settings.BuiltInZoomControls = false;

            MainWebView.Settings.LoadWithOverviewMode = true;
            MainWebView.Settings.UseWideViewPort = true;

            // Mixed content mode is only set above API level 21: a secure results page loads no
            // insecure sub-resources.
            if (Build.VERSION.SdkInt > BuildVersionCodes.Lollipop)
            {
                MainWebView.Settings.MixedContentMode = Android.Webkit.MixedContentHandling.NeverAllow;
            }
            // Fixed white background behind the results page.
            MainWebView.SetBackgroundColor(Util.GetColorEx(Context,Resource.Color.white ));

            // Right-hand animators turn the card from question to results; left-hand animators
            // turn it back.
            LeftFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animator.left_front_animator) as AnimatorSet;
            LeftBackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animator.left_back_animator) as AnimatorSet;
            RightbackAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animator.right_back_animator) as AnimatorSet;
            RightFrontAnimation = AnimatorInflater.LoadAnimator(Context, Resource.Animator.right_front_animator) as AnimatorSet;

            BindViews();
            ButtonsClick();
        }

		/// <summary>
		/// Themes the buttons from the app's colour profile. If the top bar background is light,
		/// buttons are tinted with the foreground colour and their text uses the background colour;
		/// if it is dark, the two are swapped. Outline buttons and counters always take the
		/// opposite colour to the solid buttons.
		/// </summary>
		private void SetColors()
		{
			try
			{
				// .Result blocks the UI thread until the secure storage and database lookups
				// finish.
				_appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
				var appinfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams)
					.GetRecordById<ApplicationInformation>(_appId).Result;
				// With no app record the views keep their layout colours. Any parse or lookup
				// exception is caught below and only logged, which can leave the views partly
				// themed.
				if (appinfo == null)
					return;
               
                var backgroundcolor = appinfo.colorProfile.TopNavBackgroundColor;
                var foreroundcolor = appinfo.colorProfile.TopNavForegroundColor;
				// Example: a white background is not dark, so solid buttons get the foreground
				// tint and text in the background colour.
				if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(backgroundcolor)))
				{
					AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(foreroundcolor));
					AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(backgroundcolor));
					SubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					SubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(foreroundcolor));
					ResponseSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					ResponseSubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(foreroundcolor));
					ViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					ResponseViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
				}
				else
				{
					AccessCodeSubmitButton.Background.SetTint(Android.Graphics.Color.ParseColor(backgroundcolor));
					AccessCodeSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					SimpleProgressBar.IndeterminateTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(foreroundcolor));
					SubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					SubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(backgroundcolor));
					ResponseSubmitButton.SetTextColor(Android.Graphics.Color.ParseColor(foreroundcolor));
					ResponseSubmitButtonLayout.Background.SetTint(Android.Graphics.Color.ParseColor(backgroundcolor));
					ViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					ResponseViewResponseButton.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					TxtPosition.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
					TxtCount.SetTextColor(Android.Graphics.Color.ParseColor(backgroundcolor));
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Loads the options, sets their order, copies flags from the item and chooses the first
		/// screen: the access code gate, the question, the results, or a survey step.
		/// </summary>
		private void BindViews()
        {
            // The fragment must be a child of DialogDetailBaseFragment; otherwise the cast on the
            // next line throws.
            Fragment = ParentFragment as DialogDetailBaseFragment;
            AuthToken = ((DialogDetailBaseFragment)Fragment).AuthToken;
            MasterlistItems.Clear();
            // Synchronously reads every option whose NotificationId matches this item.
            MasterlistItems = DialogueSQLClient.GetInstance(Util.DBManagerParams).GetRecords<NotificationOption>(x => x.NotificationId == this.Dialogueitem.DialogueItemId).Result;
            // If no option has a given rank of 0, the saved ranking is complete and is used as it
            // is. Example: given ranks {2,1,3} produce the order 1,2,3. A single 0 means no full
            // answer exists, so every given rank is reset to its initial rank and the list is
            // sorted by that.
            if (MasterlistItems.Count(x => x.NotificationItemGivenRank == 0) == 0)
            {
                MasterlistItems = MasterlistItems.OrderBy(x => x.NotificationItemGivenRank).ToList();
            }

            else
            {
                // The Select changes the option objects themselves, so the reset ranks are what
                // gets bound and later submitted.
                MasterlistItems = MasterlistItems.Select(x =>
                {
                    x.NotificationItemGivenRank = x.NotificationItemInitialRank;
                    return x;
                }).ToList();
                MasterlistItems = MasterlistItems.OrderBy(x => x.NotificationItemInitialRank).ToList();
            }
            if (Dialogueitem != null)
            {
                IsAnswered = Dialogueitem.IsAnswered;
                AnswerOnce = Dialogueitem.IsRespondOnlyOnce;
                ShowResultInApp = Dialogueitem.EnableClientShowResults;
                DialogueType = EnumUtil.ParseItemType(Dialogueitem.DialogueType);
                AccessCode = Dialogueitem.Code;
                // An answered item whose results are shown in the app opens on the results face.
                if (ShowResultInApp)
                {
                    IsQuestionLayout = !IsAnswered;

                }
                    // The publish time follows the device's 12/24-hour setting.
                    ResponseTimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetPublishDateTimeInDialog(Android.Text.Format.DateFormat.Is24HourFormat(Context), Dialogueitem.PublishedUTCDate);
                    ResponseTittleTextView.Text = Dialogueitem.Title;
                // Only standalone items send a view event; survey steps do not.
                if (Dialogueitem.ParentQuestionnaireId == 0)
                {
                    AnalyticsClient.Instance.TrackDialogueView(Dialogueitem.DialogueItemId,AuthToken,"Dialogue");
                }
            }
            // Runs before SetVisibility, because ChangeButtonText then calls DisableItems, which
            // uses ListAdapter and ItemTouchHelper.
            BindItemView();
            CrossTextView.Text = "\uF00D";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(Context), Android.Graphics.TypefaceStyle.Normal);
            SubmitButton.Enabled = true;
            ResponseSubmitButton.Enabled = true;
            // Hidden by default; only the survey branch below shows the position counter.
            CountLayout.Visibility = Android.Views.ViewStates.Gone;

            if (Dialogueitem.ParentQuestionnaireId == 0)
            {
                // When a code is set, both faces stay hidden behind the code entry. Marking as
                // read, button setup and the results load are deferred to AccessCodeSubmitButton's
                // handler.
                if (ExtensionHelper.IsValidString(AccessCode))
                {
                    ResponseLayout.Visibility = Android.Views.ViewStates.Gone;
                    QuestionLayout.Visibility = Android.Views.ViewStates.Gone;
                    AccessCodeMainLayout.Visibility = Android.Views.ViewStates.Visible;
                   

                    
                }
               
                else
                {
                    QuestionLayout.Visibility = IsQuestionLayout ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                    ResponseLayout.Visibility = IsQuestionLayout ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                    SetVisibility();
                    // The results page is loaded even when the question face is in front, so it is
                    // ready before any flip.
                    GetResponseUrl();
                }
            }
            else
            {
                // Survey steps get their buttons later, when OnResume calls HandleSurvey.
                CountLayout.Visibility = Android.Views.ViewStates.Visible;
                ResponseLayout.Visibility = Android.Views.ViewStates.Gone;
                QuestionLayout.Visibility = Android.Views.ViewStates.Visible;
            }
            LayoutManager = new LinearLayoutManager(Ctx); ;
            RecyclerView.SetLayoutManager(LayoutManager);
            // The pre-draw listener fires once for the initial state of the indicator; the scroll
            // listener keeps it updated afterwards.
            RecyclerView.ViewTreeObserver.AddOnPreDrawListener(this);
            RecyclerView.ViewTreeObserver.AddOnScrollChangedListener(this);
        }
        /// <summary>
        /// Opens the option image in a full fragment over fragmentFrame. It is added to the back
        /// stack, so Back closes it and returns here.
        /// </summary>
        private void ImageClick(object sender, EventArgs e)
        {
            DialogImageDetailFragment dialogImageDetailFragment = new DialogImageDetailFragment(Dialogueitem.ImageUrl);
            
            Activity.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animator.slide_in_up,Resource.Animator.slide_out_up,Resource.Animator.slide_in_down,Resource.Animator.slide_out_down).Add(Resource.Id.fragmentFrame, dialogImageDetailFragment)
            .AddToBackStack(null)
                    .Commit();
        }
        /// <summary>
        /// Compares the first visible position plus the number of visible children with the total.
        /// Example: first visible 3, 5 children, 8 items means 3 + 5 = 8, so the last option is on
        /// screen. The indicator is then hidden and this listener unregisters itself, so it does
        /// not come back.
        /// </summary>
        public void OnScrollChanged()
        {
            var visibleItemCount = LayoutManager.ChildCount;
            var totalItemCount = LayoutManager.ItemCount;

            if ((LayoutManager.FindFirstVisibleItemPosition() + visibleItemCount) == totalItemCount)
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Gone;
                RecyclerView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            }
            else
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Visible;
            }
        }
        private void ButtonsClick()
        {
            // Tapping the indicator scrolls toward the end and retires the indicator for good, the
            // same way reaching the end by scrolling does.
            MoreIndicatorCardView.Click += delegate
            {
                RecyclerView.SmoothScrollToPosition(MasterlistItems.Count);
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Gone;
                RecyclerView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
            };
            // The flag is stored on the item so that ChangeButtonText and HandleSurvey keep the
            // anonymous banner hidden.
            CrossTextView.Click +=  delegate
            {
                AnonymousLayout.Visibility = Android.Views.ViewStates.Gone;
                Dialogueitem.IsCrossClicked = true;
            };
            // An empty entry shows a prompt. A wrong code shows an alert. The comparison is exact
            // and case-sensitive. In both non-empty cases the field is cleared.
            AccessCodeSubmitButton.Click += delegate
            {
                if (!string.IsNullOrEmpty(AccessCodeEditText.Text))
                {
                    if (AccessCodeEditText.Text.Equals(AccessCode))
                    {
                        // The correct code runs the same sequence as BindViews' ungated branch:
                        // mark as read, show the right face, set the buttons, load the results.
                        AccessCodeMainLayout.Visibility = Android.Views.ViewStates.Gone;
                        Util.HideKeyBoard(AccessCodeEditText, Ctx);
                        DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateIsReadDialogue(Dialogueitem.DialogueItemId);
                        ResponseLayout.Visibility = IsQuestionLayout ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                        QuestionLayout.Visibility = IsQuestionLayout ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                        SetVisibility();
                        GetResponseUrl();
                        // Clearing the code makes setWCAGFocus move focus to the content instead
                        // of the code header.
                        AccessCode = string.Empty;
                        setWCAGFocus();
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.AccessCodeAleart), ToastLength.Long).Show();
                    }
                    AccessCodeEditText.Text = string.Empty;
                }
                else
                {
                    Toast.MakeText(Context, Resources.GetString(Resource.String.access_code_message), ToastLength.Long).Show();
                   
                }
            };
        }

        /// <summary>
        /// Starts an edit. It snapshots the options for Cancel, turns on dragging and sets
        /// IsEditResponseClick, so ChangeButtonText shows Submit and Cancel instead of Edit.
        /// </summary>
        private void Edit_Click(object sender, EventArgs e)
        {

            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (NotificationOption option in MasterlistItems)
            {
                ListItems.Add(new NotificationOption()
                {
                    Id = option.Id,
                    Text = option.Text,
                    SortOrder = option.SortOrder,
                    NotificationId = option.NotificationId,
                    IsSelected = option.IsSelected,
                    NotificationItemInitialRank = option.NotificationItemInitialRank,
                    NotificationItemGivenRank = option.NotificationItemGivenRank,
                    GivenScaleValue = option.GivenScaleValue
                });
            }
            ChangeButtonText();
        }

        private void Submit_Click(object sender, EventArgs e)
        {

            // Dragging is switched off before the request so the order cannot change while it is
            // sent.
            IsCardEnabled = false;
            SendResponse();
        }

        /// <summary>
        /// Final survey step: stores this ranking with the SurveyManager, then submits the whole
        /// survey.
        /// </summary>
        private void Finish_Click(object sender, EventArgs e)
        {
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId,DialogueType,MasterlistItems);
            SendSurveyResponse();
        }
        /// <summary>
        /// Submits the survey's collected responses in the background, with a spinner in place of
        /// the submit button. With no network, a retry dialog calls back into
        /// HandleSendSurveyResponse.
        /// </summary>
        private void SendSurveyResponse()
        {
            if (Networking.IsNetworkAvailable(Context))

            {
                SubmitButton.Visibility = Android.Views.ViewStates.Invisible;
                SimpleProgressBar.Visibility = Android.Views.ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {

                        await ((DialogDetailBaseFragment)Fragment).SurveyManager.SubmitSurveyResponse(AuthToken).ContinueWith(response =>
                        {
                            // The continuation runs off the UI thread, so all view changes are
                            // posted to Ctx.
                            Ctx.RunOnUiThread(async () =>
                            {
                                SimpleProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                SubmitButton.Visibility = Android.Views.ViewStates.Visible;
                                if (response.Result == ResponseStatus.Success)
                                {
                                    // On success, the item is marked answered in memory and in the
                                    // database, and the survey closes through BackPressed.
                                    RemoveClicks();
                                    Dialogueitem.IsAnswered = true;
                                    IsAnswered = true;
                                    IsQuestionLayout = true;
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C", Resources.GetString(Resource.String.response_recorded));
                                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(((DialogDetailBaseFragment)Fragment).DialogueItemId);
                                    ((DialogDetailBaseFragment)Fragment).BackPressed();
                                    // The state post and the gamification update run three seconds
                                    // after leaving the survey, not straight away.
                                    await Task.Delay(3000);
                                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();
                                    ((DialogDetailBaseFragment)Fragment).GamificationUpdatesInSurvey(Dialogueitem.DialogueItemId, ((DialogDetailBaseFragment)Fragment).SurveyManager.PickCorrectResponseList);
                                }
                                else
                                {
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D", Resources.GetString(Resource.String.something_went_wrong));
                                }
                            });

                        });
                    });
                }
                catch (Exception ex)
                {
                    SimpleProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                    SubmitButton.Visibility = Android.Views.ViewStates.Visible;
                    Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.connectionrequired)
                                    , Resources.GetString(Resource.String.RetryDialog), Resources.GetString(Resource.String.RetryCancel), HandleSendSurveyResponse, false);
            }
        }

        /// <summary>
        /// Saves the current ranking with the SurveyManager before the parent moves to the next
        /// step, so Finish later submits it.
        /// </summary>
        private void Next_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).SurveyManager.AddOrUpdateResponse(Dialogueitem.DialogueItemId, DialogueType, MasterlistItems);
            ((DialogDetailBaseFragment)Fragment).NextBtnClick();
        }

        /// <summary>
        /// Moves back without storing the current ranking.
        /// </summary>
        private void Previous_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            ((DialogDetailBaseFragment)Fragment).PreviousBtnClick();
        }

        private void ViewResponse_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Restores the snapshot taken when the edit started. ChangeButtonText then shows the
        /// answered state again; DisableItems sees the Edit label and turns dragging off, even
        /// though IsCardEnabled was true during the edit.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            // The view-results button is hidden when results are not shown in the app and the item
            // can be edited repeatedly.
            if (!ShowResultInApp && !AnswerOnce)
            {
                ViewResponseButton.Visibility = Android.Views.ViewStates.Gone;
            }
            MasterlistItems.Clear();
            MasterlistItems.AddRange(ListItems);
            ChangeButtonText();

        }

        /// <summary>
        /// The results face's Edit or Done button. It snapshots the options like Edit_Click and
        /// sets the edit flag, then flips, so the question face appears with Submit and Cancel.
        /// </summary>
        private void ResponseSubmitButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            IsCardEnabled = true;
            IsEditResponseClick = true;
            ListItems.Clear();
            foreach (NotificationOption option in MasterlistItems)
            {
                ListItems.Add(new NotificationOption()
                {
                    Id = option.Id,
                    Text = option.Text,
                    SortOrder = option.SortOrder,
                    NotificationId = option.NotificationId,
                    IsSelected = option.IsSelected,
                    NotificationItemInitialRank = option.NotificationItemInitialRank,
                    NotificationItemGivenRank = option.NotificationItemGivenRank,
                    GivenScaleValue = option.GivenScaleValue
                });
            }
            flip();
        }

        private void ResponseViewResponseButton_Click(object sender, EventArgs e)
        {
            RemoveClicks();
            flip();
        }

        /// <summary>
        /// Removes every handler this fragment attaches to the bottom buttons. Removing a handler
        /// that is not attached does nothing, so this runs before every rebinding. Without it,
        /// handlers would pile up and one tap would fire several actions.
        /// </summary>
        private void RemoveClicks()
        {
            ResponseViewResponseButton.Click -= ResponseViewResponseButton_Click;
            ResponseSubmitButton.Click -= ResponseSubmitButton_Click;
            ViewResponseButton.Click -= Cancel_Click;
            ViewResponseButton.Click -= ViewResponse_Click;
            ViewResponseButton.Click -= Previous_Click;
            SubmitButton.Click -= Submit_Click;
            SubmitButton.Click -= Edit_Click;
            SubmitButton.Click -= Next_Click;
            SubmitButton.Click -= Finish_Click;

        }
        /// <summary>
        /// Resets to the question face unless the item is answered and its results are shown in the
        /// app, then rebuilds the buttons.
        /// </summary>
        private void SetVisibility()
        {
            IsQuestionLayout = true;
            if (ShowResultInApp)
            {
                if (IsAnswered) IsQuestionLayout = false;
            }

            ChangeButtonText();
        }

        /// <summary>
        /// The adapter and the move callback are both built over MasterlistItems. The
        /// ItemTouchHelper is created unattached; DisableItems decides when to attach it.
        /// </summary>
        private void BindItemView()
        {
            Utils.ShowMoreBind = true;
            ListAdapter = new RankingDialogueAdapter(MasterlistItems, Dialogueitem);
            RecyclerView.SetAdapter(ListAdapter);
            RecyclerView.HasFixedSize = true;
            // With no off-screen view cache, every row that comes back into view is bound again by
            // the adapter.
            RecyclerView.SetItemViewCacheSize(0);
            Callback = new ItemMoveCallback(ListAdapter, MasterlistItems);
            ItemTouchHelper = new ItemTouchHelper(Callback);
            ListAdapter.ImageClick += ImageClick;

        }
        /// <summary>
        /// Decides from the submit button's label whether dragging is allowed. Done or Edit means
        /// read-only; any other label means editable, except for a survey step that is already
        /// answered. If the submit layout is not visible, IsCardEnabled keeps its previous value.
        /// </summary>
        public void DisableItems()
        {
            if (SubmitButtonLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                if (SubmitButton.Text.Equals(Resources.GetString(Resource.String.done)) || SubmitButton.Text.Equals(Resources.GetString(Resource.String.AnswerEdit)))
                {
                    IsCardEnabled = false;
                }
                else
                {
                    IsCardEnabled = true;
                    ItemTouchHelper.AttachToRecyclerView(RecyclerView);
                    if (Dialogueitem.ParentQuestionnaireId > 0 && IsAnswered)
                    {
                        IsCardEnabled = false;
                        ItemTouchHelper.AttachToRecyclerView(null);
                    }
                }
            }
            // Detaching first means the helper ends up attached only when IsCardEnabled is true.
            ItemTouchHelper.AttachToRecyclerView(null);
            if (IsCardEnabled)
            {
                ItemTouchHelper.AttachToRecyclerView(RecyclerView);
            }
            // The adapter receives both flags and rebinds every row to match them.
            ListAdapter.setIsCardEnabled(IsCardEnabled, IsQuestionLayout);
            ListAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Animates the card to its other face. Both faces are visible while it turns. The flag is
        /// toggled and the buttons rebuilt at once, and after one second LayoutVisibility hides the
        /// face now at the back.
        /// </summary>
        public async void flip()
        {
            ResponseLayout.Visibility = Android.Views.ViewStates.Visible;
            QuestionLayout.Visibility = Android.Views.ViewStates.Visible;
            var scale = Context.Resources.DisplayMetrics.Density;
            // Camera distance scales with screen density. Example: density 2 gives 90000, which
            // keeps the rotated card from looking distorted on dense screens.
            float camera_distance = 45000f * scale;
            QuestionLayout.SetCameraDistance(camera_distance);
            ResponseLayout.SetCameraDistance(camera_distance);
            // From the question face the right-hand pair runs; from the results face the left-hand
            // pair brings the question back.
            if (IsQuestionLayout)
            {

                RightFrontAnimation.SetTarget(QuestionLayout);
                RightbackAnimation.SetTarget(ResponseLayout);
                RightFrontAnimation.Start();
                RightbackAnimation.Start();

            }
            else
            {

                LeftFrontAnimation.SetTarget(ResponseLayout);
                LeftBackAnimation.SetTarget(QuestionLayout);
                LeftBackAnimation.Start();
                LeftFrontAnimation.Start();


            }
            IsQuestionLayout = !IsQuestionLayout;
            ChangeButtonText();

            await Task.Delay(1000);
            LayoutVisibility();
        }
        /// <summary>
        /// Builds the buttons for the current face. The question face goes to HandleSurvey for
        /// survey steps; standalone items get one of three states: editing, unanswered, or
        /// answered. The results face gets View Question plus Edit or Done.
        /// </summary>
        public void ChangeButtonText()
        {
            RemoveClicks();
            if (IsQuestionLayout)
            {
                if (Dialogueitem.ParentQuestionnaireId > 0)
                {
                    HandleSurvey();
                }
                else
                {
                    // View Response is offered only when results may be shown in the app.
                    ViewResponseButton.Visibility = ShowResultInApp? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                    ViewResponseButton.Text = Resources.GetString(Resource.String.view_response);

                    // The edit state is used once; the flag is cleared so the next rebuild falls
                    // back to the answered state.
                    if (IsEditResponseClick)
                    {
                        SubmitButtonLayout.Visibility = Android.Views.ViewStates.Visible;
                        ViewResponseButton.Visibility = Android.Views.ViewStates.Visible;
                        SubmitButton.Text = Resources.GetString(Resource.String.response_upper).ToUpper();
                        ViewResponseButton.Text = Resources.GetString(Resource.String.cancelbutton).ToUpper();
                        ViewResponseButton.Click += Cancel_Click;
                        SubmitButton.Click += Submit_Click;
                        IsEditResponseClick = false;
                    }
                    else
                    {
                        ViewResponseButton.Click += ViewResponse_Click;
                        if (!IsAnswered)
                        {
                            SubmitButtonLayout.Visibility = Android.Views.ViewStates.Visible;
                            SubmitButton.Text = Resources.GetString(Resource.String.response_upper).ToUpper();
                            SubmitButton.Click += Submit_Click;
                        }
                        else
                        {
                            SubmitButton.Text = Resources.GetString(Resource.String.AnswerEdit);
                            SubmitButton.Click += Edit_Click;
                            // Once answered, AnswerOnce hides Edit completely.
                            SubmitButtonLayout.Visibility = AnswerOnce ? Android.Views.ViewStates.Gone: Android.Views.ViewStates.Visible;

                        }

                    }
                }
                if (Dialogueitem.EnableResponseAnonymously)
                {
                    AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                }
                DisableItems();
            }
            else
            {
                // On the results face the title wraps to at most two lines and ends in an
                // ellipsis.
                ResponseTittleTextView.SetSingleLine(false);
                ResponseTittleTextView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                ResponseTittleTextView.SetMaxLines(2);

                ResponseViewResponseButton.Text = Resources.GetString(Resource.String.view_question);
                // Answered items show Edit; otherwise Done.
                ResponseSubmitButton.Text = IsAnswered ? Resources.GetString(Resource.String.AnswerEdit) : Resources.GetString(Resource.String.done);
                ResponseViewResponseButton.Visibility = Android.Views.ViewStates.Visible;
                ResponseViewResponseButton.Click += ResponseViewResponseButton_Click;
                ResponseSubmitButton.Click += ResponseSubmitButton_Click;
                if (!IsAnswered)
                {
                    ResponseSubmitButtonLayout.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    ResponseSubmitButtonLayout.Visibility = AnswerOnce ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

                }
            }
        }

        /// <summary>
        /// Sets the survey navigation from (position, total). Example: 1/3 hides Previous and shows
        /// Next; 2/3 shows both; 3/3 shows Finish. 1/1 matches the last-step branch: Finish is
        /// shown and Previous is hidden. On an answered last step the submit button is hidden.
        /// </summary>
        public void HandleSurvey()
        {
            RemoveClicks();
            SubmitButton.Text = Resources.GetString(Resource.String.next).ToUpper();
            ViewResponseButton.Text = Resources.GetString(Resource.String.previous);
            ViewResponseButton.Click += Previous_Click;
            if (Dialogueitem.EnableResponseAnonymously)
            {
                AnonymousLayout.Visibility = Dialogueitem.IsCrossClicked ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }
            // SurveyItemCount is only assigned in OnResume, so this method must not run before
            // OnResume has set it.
            if (SurveyItemCount.Item1 == SurveyItemCount.Item2)
            {
                if(IsAnswered)
                {
                    SubmitButtonLayout.Visibility = Android.Views.ViewStates.Invisible;
                }
                SubmitButton.Text = Resources.GetString(Resource.String.finish).ToUpper();
                SubmitButton.Click += Finish_Click;
                if(SurveyItemCount.Item2 == 1) {
                    ViewResponseButton.Visibility = Android.Views.ViewStates.Invisible;
                    }
            }

            else if (SurveyItemCount.Item1 == 1)
            {
                ViewResponseButton.Visibility = Android.Views.ViewStates.Invisible;
                SubmitButton.Click += Next_Click;
                
                
            }
            else
            {
                SubmitButton.Click += Next_Click;
                
            }
            DisableItems();
        }
        /// <summary>
        /// Submits a standalone ranking in its current order. On success, the item is marked
        /// answered, state and gamification updates go to the parent, and the view either resets to
        /// the question face or flips to the results.
        /// </summary>
        private void SendResponse()
        {
            if (Networking.IsNetworkAvailable(Context))
            {
                SubmitButton.Visibility = Android.Views.ViewStates.Invisible;
                SimpleProgressBar.Visibility = Android.Views.ViewStates.Visible;
                try
                {
                    Task.Run(async () =>
                    {
                        await DialogueHelper.SubmitOptionsDialogueReponse(AuthToken, DialogueType, MasterlistItems, Util.DBManagerParams).ContinueWith(response =>
                        {
                            Ctx.RunOnUiThread(() =>
                            {
                                SimpleProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                                SubmitButton.Visibility = Android.Views.ViewStates.Visible;
                                if (response.Result == ResponseStatus.Success)
                                {
                                    RemoveClicks();
                                    Dialogueitem.IsAnswered = true;
                                    ((DialogDetailBaseFragment)Fragment).PostStateEntityToServer();

                                    IsAnswered = true;
                                    DialogueSQLClient.GetInstance(Util.DBManagerParams).UpdateNotificationAnswred(Dialogueitem.DialogueItemId);
                                    IsQuestionLayout = true;
                                    // IsQuestionLayout was set to true just above, so flip()
                                    // always turns from the question to the results here.
                                    if (!ShowResultInApp) SetVisibility(); else { flip(); }
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00C", Resources.GetString(Resource.String.response_recorded));
                                    ((DialogDetailBaseFragment)Fragment).GamificationUpdates(Dialogueitem.DialogueItemId);
                                }
                                else
                                {
                                    CustomToastMessageRewards.DisplayDialogueToast(Ctx, "\uF00D", Resources.GetString(Resource.String.something_went_wrong));
                                }

                            });
                        });

                    });

                }
                catch (Exception ex)
                {
                    SimpleProgressBar.Visibility = Android.Views.ViewStates.Invisible;
                    SubmitButton.Visibility = Android.Views.ViewStates.Visible;
                    Android.Widget.Toast.MakeText(Context, ex.Message, Android.Widget.ToastLength.Short).Show();
                }
            }
            else
            {
                DialogHelper.RetryOrCancel(Ctx, Resources.GetString(Resource.String.connectionrequired)
                                    , Resources.GetString(Resource.String.RetryDialog), Resources.GetString(Resource.String.RetryCancel), HandleSendResponse, false);
            }
        }
        
        /// <summary>
        /// Retry-dialog callback: true means the user chose to retry; false does nothing.
        /// </summary>
        public void HandleSendResponse(bool isClick)
        {
		    try
		    {
			    if (isClick)
			    {
				    SendResponse();
			    }
		    }
		    catch(Exception ex)
		    {
			    Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
		    }
        }

        /// <summary>
        /// Retry-dialog callback for the survey submission; true retries, false does nothing.
        /// </summary>
        public void HandleSendSurveyResponse(bool isClick)
        {
		    try
		    {
			    if (isClick)
			    {
				    SendSurveyResponse();
			    }
		    }
		    catch(Exception ex)
		    {
			    Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
		    }
        }
        /// <summary>
        /// Builds the results address from a base URL taken from an environment variable (with a
        /// built-in fallback), followed by the item id and the URL-encoded token. The decoded token
        /// is also passed as an Authorization header to the WebView client.
        /// </summary>
        private void GetResponseUrl()
        {
            var uri = (Environment.GetEnvironmentVariable("RESULTS_BASE_URL") ?? "https://results.example/") + "api/GetResultsClient/Dialogue/" + Dialogueitem.DialogueItemId.ToString() + "/" + System.Web.HttpUtility.UrlEncode(AuthToken);
            if (ExtensionHelper.IsValidString(uri))
            {
                var token = System.Web.HttpUtility.UrlDecode(AuthToken);
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("Authorization", token);
                MainWebView.SetWebViewClient(new WebViewClientClass(headers, Context));
                MainWebView.LoadUrl(uri);
            }
            else
            {
                Toast.MakeText(Context, Resources.GetString(Resource.String.something_went_wrong), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Runs after a flip: only the face now in front stays visible. Focus is moved only when
        /// the question face is showing.
        /// </summary>
        private void LayoutVisibility()
        {
            QuestionLayout.Visibility = Android.Views.ViewStates.Visible;
            ResponseLayout.Visibility = Android.Views.ViewStates.Gone;
            if (!IsQuestionLayout)
            {
                QuestionLayout.Visibility = Android.Views.ViewStates.Gone;
                ResponseLayout.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                setWCAGFocus();
            }

        }

        /// <summary>
        /// Survey steps refresh their counter and buttons each time the fragment resumes. Example:
        /// position 2 of 5 shows "2" and "/5", and the content description joins them with the "of"
        /// string.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (Dialogueitem.ParentQuestionnaireId > 0)
            {

				CountLayout.Visibility = Android.Views.ViewStates.Visible;
				ResponseLayout.Visibility = Android.Views.ViewStates.Gone;
                QuestionLayout.Visibility = Android.Views.ViewStates.Visible;
				if (Fragment != null)
                {
                    SurveyItemCount =  ((DialogDetailBaseFragment)Fragment).GetTextCount();
					TxtPosition.Text = SurveyItemCount.Item1.ToString();
					TxtCount.Text = "/" + SurveyItemCount.Item2.ToString();
                    var result = GetString(Resource.String.of);
					CountLayout.ContentDescription = TxtPosition.Text  + result + TxtCount.Text;
				}

                HandleSurvey();
               
            }
            setWCAGFocus();
        }
 
        /// <summary>
        /// Sets accessibility focus. While a code is pending, focus goes to the code header. On the
        /// results face it goes to the time text. On the question face the list is rebound.
        /// </summary>
        public void setWCAGFocus()
        {
            if (!ExtensionHelper.IsValidString(AccessCode))
            {
                if (!IsQuestionLayout)
                {
                    ResponseTimeTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
                }
                else
                {
                    ListAdapter.NotifyDataSetChanged();
                }
            }
            else {
                HeaderTextView.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewFocused);
            }
        }

        /// <summary>
        /// Shows the indicator while the scroll view can still scroll down (direction 1) and hides
        /// it otherwise.
        /// </summary>
        public void OnDraw()
        {
            if (nestedScrollView.CanScrollVertically(1))
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Visible;
                System.Console.WriteLine("201");
            }
            else
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Gone;

            }
        }
        /// <summary>
        /// Removes itself on the first call, so it runs only once. Example: with 6 options and a
        /// last visible position of 5, the list fits and the indicator is hidden; if the last
        /// visible position is 3, it is shown. Returning true lets the drawing go ahead.
        /// </summary>
        public bool OnPreDraw()
        {
            RecyclerView.ViewTreeObserver.RemoveOnPreDrawListener(this);
            var lastVisibleItemPosition = LayoutManager.FindLastVisibleItemPosition();
            if (MasterlistItems.Count - 1 == lastVisibleItemPosition)
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                MoreIndicatorCardView.Visibility = Android.Views.ViewStates.Visible;
            }
            return true;
        }
    }
}
