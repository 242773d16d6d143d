/*
 * A bottom sheet where the user picks a filter (all, answered or unanswered) and a sort order
 * (default or published) for the hosting DialogActivity. Each radio change is written at once into
 * the activity's FilterSelectedIndex or SortSelectedIndex, and the indices found when the view is
 * built are kept so the cross button can restore them. Reset sets both to 0, and Apply keeps what
 * is already written. Every button ends in onBottomSheetClosed, which unhooks the buttons,
 * dismisses and raises BottomSheetClosed, and OnDestroy raises the event only if no button already
 * did. OnResume checks the radio buttons from the activity's current indices.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using EventApp.HelperClasses;
using Google.Android.Material.BottomSheet;
using System;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace EventApp.DialogueViews
{
    public class BottomSheetFragment : BottomSheetDialogFragment
    {
        TextView HeaderTextView;
        Button ApplyButton, ResetButton;
        ImageView CrossButton;
        /// <summary>
        /// Host activity. InitViews and all three click handlers read and write the selection
        /// through it, so the sheet expects to be attached to a DialogActivity.
        /// </summary>
        DialogActivity Ctx;

        RadioGroup FilterRadioGroup, SortRadioGroup;
        RadioButton AllRadioButton, AnsweredRadioButton, UnansweredRadioButton;
        RadioButton PublishedRadioButton, DefaultRadioButton;
        /// <summary>
        /// Indices as they were when the view was built. CrossButton_Click puts them back to undo
        /// changes made while the sheet was open.
        /// </summary>
        private int TempFilterIndex;
        private int TempSortIndex;
        /// <summary>
        /// Set by onBottomSheetClosed so that OnDestroy does not raise BottomSheetClosed a second
        /// time.
        /// </summary>
        private bool IsClosed;
        public event EventHandler BottomSheetClosed;

        public BottomSheetFragment()
        {
        }

        public override void OnAttach(Android.Content.Context context)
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
            View view = inflater.Inflate(Resource.Layout.sessionsfilter, container, false);
            InitViews(view);

            return view;
        }

        private void InitViews(View view)
        {
            FilterRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.filter_group);
            SortRadioGroup = view.FindViewById<RadioGroup>(Resource.Id.sort_group);
            AllRadioButton = view.FindViewById<RadioButton>(Resource.Id.filter_all);
            AnsweredRadioButton = view.FindViewById<RadioButton>(Resource.Id.filter_answered);
            UnansweredRadioButton = view.FindViewById<RadioButton>(Resource.Id.filter_unanswered);
            DefaultRadioButton = view.FindViewById<RadioButton>(Resource.Id.sort_default);
            PublishedRadioButton = view.FindViewById<RadioButton>(Resource.Id.sort_published);

            // Taken before the listeners are hooked and before SetChecks runs in OnResume, so the
            // snapshot holds the opening values and not values written back by checking buttons.
            TempFilterIndex = Ctx.FilterSelectedIndex;
            TempSortIndex = Ctx.SortSelectedIndex;
            FilterRadioGroup.CheckedChange += (sender, e) =>
            {
                // A CheckedId of -1 means the group was cleared, which has no child index to
                // store.
                if (e.CheckedId != -1)
                {
                    View radioButton = FilterRadioGroup.FindViewById(e.CheckedId);
                    // The child position becomes the activity's index. SetChecks reads 1 as
                    // Answered and 2 as Unanswered, so the layout must keep All, Answered,
                    // Unanswered in that child order.
                    Ctx.FilterSelectedIndex = FilterRadioGroup.IndexOfChild(radioButton);
                }
            };

            SortRadioGroup.CheckedChange += (sender, e) =>
            {
                if (e.CheckedId != -1)
                {
                    View radioButton = SortRadioGroup.FindViewById(e.CheckedId);
                    Ctx.SortSelectedIndex = SortRadioGroup.IndexOfChild(radioButton);
                }
            };


            ApplyButton = view.FindViewById<Button>(Resource.Id.apply_button);
            ResetButton = view.FindViewById<Button>(Resource.Id.reset_button);
            CrossButton = view.FindViewById<ImageView>(Resource.Id.crossImage);
            HeaderTextView = view.FindViewById<TextView>(Resource.Id.dialogTitle);

            // On a light nav background, Apply takes the background colour as its text and the
            // foreground colour as its tint. On a dark one the two colours swap.
            if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
            {
                ApplyButton.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                ApplyButton.Background.SetTint(Color.ParseColor(Utils.topNavForegroundColor));
                ResetButton.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            }
            else
            {
                ApplyButton.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ApplyButton.Background.SetTint(Color.ParseColor(Utils.topNavBackgroundColor));
                ResetButton.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
            }
            
            // Uses method groups rather than lambdas so RemoveClick can detach the same handlers.
            ButtonClick();
        }
        private void SetChecks()
        {
            // Setting Checked fires CheckedChange, which writes the child index back into the
            // activity. An out-of-range value such as 5 checks All, and the activity's value is
            // then replaced by All's child index.
            if (Ctx.FilterSelectedIndex == 1)
            {
                AnsweredRadioButton.Checked = true;
            }
            else if (Ctx.FilterSelectedIndex == 2)
            {
                UnansweredRadioButton.Checked = true;
            }
            else
            {
                AllRadioButton.Checked = true;
            }

            if (Ctx.SortSelectedIndex == 1)
            {
                PublishedRadioButton.Checked = true;
            }
            else
            {
                DefaultRadioButton.Checked = true;
            }
        }

        private void ButtonClick()
        {
            CrossButton.Click += CrossButton_Click;
            ResetButton.Click += ResetButton_Click;
            ApplyButton.Click += ApplyButton_Click;
        }
        private void RemoveClick()
        {
            CrossButton.Click -= CrossButton_Click;
            ResetButton.Click -= ResetButton_Click;
            ApplyButton.Click -= ApplyButton_Click;
        }


        /// <summary>
        /// Zero maps to All and Default in SetChecks, and the snapshot is not restored.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            Ctx.FilterSelectedIndex = 0;
            Ctx.SortSelectedIndex = 0;
            onBottomSheetClosed();
        }

        /// <summary>
        /// Discards every selection made since the view was built, then closes.
        /// </summary>
        private void CrossButton_Click(object sender, EventArgs e)
        {

            Ctx.FilterSelectedIndex = TempFilterIndex;
            Ctx.SortSelectedIndex = TempSortIndex;
            onBottomSheetClosed();
        }

        /// <summary>
        /// Keeps the indices the radio listeners have already written.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            onBottomSheetClosed();
        }

        public override int Theme => Resource.Style.AppBottomSheetDialogThemeNoFloating;

        /// <summary>
        /// Handlers are unhooked before dismissing, so a second click cannot close the sheet twice.
        /// Listeners still get BottomSheetClosed after the sheet is dismissed, once.
        /// </summary>
        public void onBottomSheetClosed()
        {
            // Set before dismissing so the OnDestroy that follows the dismissal skips its own call
            // here.
            IsClosed = true;
            RemoveClick();
            this.Dismiss();
            // Raised after Dismiss. It does nothing when there are no subscribers.
            BottomSheetClosed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so the radios always mirror the activity's indices, including
            // after a Reset or Cross made elsewhere.
            SetChecks();
            // Moves accessibility focus to the title when the sheet appears.
            HeaderTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Destroying the sheet (swiped away or backed out of) raises BottomSheetClosed too,
            // unless a button already did so.
            if (!IsClosed)
            {
                onBottomSheetClosed();
            }
        }
    }
}
