/*
 * Binds a list of answer options to row views for a pick-the-correct-option question. Each row's
 * background, radio dot, mark icon and text style depend on three things: whether the question is
 * answered, whether the option is selected, and, when feedback is visible, whether the option
 * matches the feedback's correct-option hash. Callers change that state through ResponseSubmitted,
 * SetIsAnswered and ResetCellUI. GetView reads the state only when a row is bound, so changes show
 * only on rows bound after the call. Each bound row also gets an accessibility description built
 * from its selection state, title and correctness.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp.Adapter
{
    internal class PickCorrectAdapter : BaseAdapter<DialogOptionBaseClass>
    {
        /// <summary>
        /// The caller's list is kept, not copied. GetView writes "false" into the Selected value of
        /// items that are not "true", so binding changes the caller's objects.
        /// </summary>
        List<DialogOptionBaseClass> items;
        Activity context;
        /// <summary>
        /// IsEnabled returns this one flag for every position, so all rows are enabled or disabled
        /// together.
        /// </summary>
        bool isEnabled = false;
        /// <summary>
        /// These view fields are reassigned on every GetView call, so they refer to the views of
        /// the row bound most recently.
        /// </summary>
        LinearLayout mLinBg;
        TextView checkIcon, txtCheck;

        /// <summary>
        /// Stays null until the second constructor or ResponseSubmitted sets it. ResetCellUI sets
        /// it back to null.
        /// </summary>
        PickCorrectFeedbackUI feedback;
        /// <summary>
        /// isAnswered starts false and changes through SetIsAnswered. isRespondOnlyOnce is fixed at
        /// construction and decides whether rows stay enabled after a submission.
        /// </summary>
        bool isAnswered, isRespondOnlyOnce;

        public PickCorrectAdapter(Activity context, List<DialogOptionBaseClass> items, bool isEnabled, bool isRespondOnlyOnce) : base()
        {
            this.context = context;
            this.items = items;
            this.isEnabled = isEnabled;
            this.isRespondOnlyOnce = isRespondOnlyOnce;
        }

        /// <summary>
        /// Chains to the first constructor and then stores the feedback. Because isAnswered is
        /// still false, this feedback affects no row until SetIsAnswered(true) or ResponseSubmitted
        /// is called.
        /// </summary>
        public PickCorrectAdapter(Activity context, List<DialogOptionBaseClass> items, bool isEnabled, bool isRespondOnlyOnce, PickCorrectFeedbackUI feedback) : this(context, items, isEnabled, isRespondOnlyOnce)
        {
            this.feedback = feedback;
        }

        public override bool IsEnabled(int position)
        {
            return isEnabled;
        }

        public override long GetItemId(int position)
        {
            // The id is the row position, so an item's id changes if the list is reordered.
            return position;
        }

        public override DialogOptionBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        TextView imageCheck;

        /// <summary>
        /// Reuses the recycled view when one is given and inflates a new one otherwise. It then
        /// fills the row and picks one visual state through UpdateCellUI.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            try
            {
                string stateChecked = string.Empty;
                RelativeLayout rltRadio;
                TextView txtRadio;
                RelativeLayout rltCheckBox;
                TextView txtCheckText;

                // A local function that assigns the captured view and row locals. The typefaces
                // are set again on every bind, recycled views included.
                void InitializeViews()
                {
                    view = view ?? this.context.LayoutInflater.Inflate(Resource.Layout.CardItemPickCorrectOption, null);

                    rltRadio = view.FindViewById<RelativeLayout>(Resource.Id.cl_textHolder);
                    imageCheck = view.FindViewById<TextView>(Resource.Id.checkIcon1);
                    txtRadio = view.FindViewById<TextView>(Resource.Id.txtRadio);

                    rltCheckBox = view.FindViewById<RelativeLayout>(Resource.Id.cl_texthholder2);
                    txtCheckText = view.FindViewById<TextView>(Resource.Id.txtCheckText);

                    mLinBg = view.FindViewById<LinearLayout>(Resource.Id.mainLin);

                    checkIcon = view.FindViewById<TextView>(Resource.Id.checkIcon);
                    txtCheck = view.FindViewById<TextView>(Resource.Id.txtCheck);

                    txtCheckText.SetTypeface(FontFactory.GetFontRegular(this.context), TypefaceStyle.Normal);
                    checkIcon.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                    txtRadio.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                    imageCheck.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                    txtCheck.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                }

                // Each case sets the text color, alpha, radio dot and mark icon, then chooses a
                // background drawable. The background is applied after the switch.
                // AnsweredSelected shares its look with UnansweredSelected.
                void UpdateCellUI(ItemBackGround type)
                {
                    int drawableId = -1;

                    switch (type)
                    {
                        case ItemBackGround.Unanswered:
                            drawableId = Resource.Drawable.unanswered_unselected;
                            txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                            txtRadio.Text = string.Empty;
                            txtCheckText.Alpha = 1f;
                            checkIcon.Visibility = ViewStates.Gone;
                            break;

                        case ItemBackGround.UnansweredSelected:
                        case ItemBackGround.AnsweredSelected:
                            checkIcon.Visibility = ViewStates.Gone;
                            drawableId = Resource.Drawable.unanswered_unselected;
                            txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                            txtRadio.Text = FontAwesomeCodeHelper.SolidCircle;
                            txtCheckText.Alpha = 1f;
                            checkIcon.Visibility = ViewStates.Gone;
                            break;

                        case ItemBackGround.AnsweredUnselected:
                            checkIcon.Visibility = ViewStates.Gone;
                            drawableId = Resource.Drawable.answered_unselected;
                            txtCheckText.SetTextColor(Color.ParseColor("#858585"));
                            txtRadio.Text = string.Empty;
                            txtCheckText.Alpha = 0.7f;
                            checkIcon.Visibility = ViewStates.Gone;
                            break;

                        case ItemBackGround.AnsweredSelectedCorrect:
                            drawableId = Resource.Drawable.correct_selected;
                            txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                            txtRadio.Text = FontAwesomeCodeHelper.SolidCircle;
                            txtCheckText.Alpha = 1f;

                            checkIcon.Visibility = ViewStates.Visible;
                            checkIcon.Text = FontAwesomeCodeHelper.REDCHECKICON;
                            checkIcon.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.color_red));
                            break;

                        case ItemBackGround.AnsweredSelectedInCorrect:
                            checkIcon.Visibility = ViewStates.Visible;
                            checkIcon.Text = FontAwesomeCodeHelper.CircularCrossIcon;
                            checkIcon.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.imgCricleCross));

                            drawableId = Resource.Drawable.incorrect_selected;
                            txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                            txtRadio.Text = FontAwesomeCodeHelper.SolidCircle;
                            txtCheckText.Alpha = 1f;
                            break;

                        case ItemBackGround.AnsweredUnselectedCorrect:
                            drawableId = Resource.Drawable.correct_unselected;
                            txtCheckText.SetTextColor(Color.ParseColor("#858585"));
                            txtRadio.Text = string.Empty;
                            txtCheckText.Alpha = 0.7f;

                            checkIcon.Visibility = ViewStates.Visible;
                            checkIcon.Text = FontAwesomeCodeHelper.REDCHECKICON;
                            checkIcon.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.color_red));
                            break;

                        // Unlike AnsweredUnselectedCorrect, this variant uses the correct_selected
                        // background and full alpha with darker text, and shows no radio dot. It
                        // is chosen only when answers may be changed again.
                        case ItemBackGround.AnsweredUnselectedCorrect2:

                            drawableId = Resource.Drawable.correct_selected;
                            txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                            txtRadio.Text = string.Empty;
                            txtCheckText.Alpha = 1f;

                            checkIcon.Visibility = ViewStates.Visible;
                            checkIcon.Text = FontAwesomeCodeHelper.REDCHECKICON;
                            checkIcon.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.color_red));
                            break;

                        default:
                            checkIcon.Visibility = ViewStates.Visible;
                            checkIcon.Text = FontAwesomeCodeHelper.REDCHECKICON;
                            checkIcon.SetTextColor(ContextCompat.GetColorStateList(context, Resource.Color.color_red));
                            break;
                    }

                    mLinBg.SetBackgroundResource(drawableId);
                }

                InitializeViews();

                //adding data
                var item = items[position];

                // Every row shows the radio layout and hides the checkbox layout.
                txtCheckText.Text = item.OptionTitle;
                txtRadio.SetTextColor(Color.ParseColor("#858585"));

                txtCheck.SetTextColor(Color.White);

                imageCheck.Text = FontAwesomeCodeHelper.HollowCircle;

                rltRadio.Visibility = ViewStates.Visible;
                rltCheckBox.Visibility = ViewStates.Gone;

                // Selected is a string, and only exactly "true" counts as selected. Any other
                // value, such as null or "True", is rewritten to "false". That leaves
                // Convert.ToBoolean below with only "true" or "false" to parse.
                if (item.Selected == "true")
                {
                    stateChecked = context.Resources.GetString(Resource.String.selected_talkback);
                }
                else
                {
                    stateChecked = context.Resources.GetString(Resource.String.not_selected_talkback);
                    item.Selected = "false";
                }
                // Stays empty unless a correctness label applies, so the description then ends
                // with a trailing space.
                string stateCorrect = string.Empty;
                // Before an answer, rows show only selection. After an answer, the look depends on
                // whether feedback is present and visible.
                if (!isAnswered)
                {
                    if (System.Convert.ToBoolean(item.Selected))
                        UpdateCellUI(ItemBackGround.UnansweredSelected);
                    else
                        UpdateCellUI(ItemBackGround.Unanswered);
                }
                else
                {
                    if (feedback != null && feedback.IsVisible)
                    {
                        // Compares this item's Id with the feedback's correct-option hash through
                        // DialogueHelper.
                        if (DialogueHelper.IsOptionCorrect(items[position].Id, feedback.CorrectOptionHash))
                        {
                            // A selected correct option gets the selected-correct look. An
                            // unselected correct option gets AnsweredUnselectedCorrect2 when
                            // answers can change, or the dimmed AnsweredUnselectedCorrect when
                            // only one response is allowed.
                            if (System.Convert.ToBoolean(item.Selected))
                                UpdateCellUI(ItemBackGround.AnsweredSelectedCorrect);
                            else
                                if (!isRespondOnlyOnce)
                                UpdateCellUI(ItemBackGround.AnsweredUnselectedCorrect2);
                            else
                                UpdateCellUI(ItemBackGround.AnsweredUnselectedCorrect);
                            // The correct label is spoken for every correct option, selected or
                            // not.
                            stateCorrect = context.Resources.GetString(Resource.String.correct_talkback);
                        }
                        else
                        {
                            // For a wrong option, only a selected one gets the cross icon and the
                            // incorrect label.
                            if (System.Convert.ToBoolean(item.Selected))
                            {
                                UpdateCellUI(ItemBackGround.AnsweredSelectedInCorrect);
                                stateCorrect = context.Resources.GetString(Resource.String.incorrect_talkback);
                            }
                            else
                            {
                                // An unselected wrong option looks unanswered when the user may
                                // respond again, and dimmed when only one response is allowed.
                                if (!isRespondOnlyOnce)
                                    UpdateCellUI(ItemBackGround.Unanswered);
                                else
                                    UpdateCellUI(ItemBackGround.AnsweredUnselected);
                            }
                        }
                    }
                    else
                    {
                        // With no feedback or hidden feedback, answered rows show just the
                        // selection, with the same look as before answering.
                        if (System.Convert.ToBoolean(item.Selected))
                            UpdateCellUI(ItemBackGround.AnsweredSelected);
                        else
                        {
                            if (!isRespondOnlyOnce)
                                UpdateCellUI(ItemBackGround.Unanswered);
                            else
                                UpdateCellUI(ItemBackGround.AnsweredUnselected);
                        }
                    }
                }


                // For example, a selected correct option titled "Paris" reads as the selected
                // label, "Paris" and the correct label, joined by single spaces.
                view.ContentDescription = stateChecked + " " + item.OptionTitle + " " + stateCorrect;
            }
            catch (System.Exception)
            {
            }
            return view;
        }

        /// <summary>
        /// Only stores the flag. Rows already on screen keep their look until they are bound again.
        /// </summary>
        public void SetIsAnswered(bool value)
        {
            this.isAnswered = value;
        }

        /// <summary>
        /// Clears the feedback but leaves isAnswered unchanged. Rows bound afterwards in the
        /// answered state take the no-feedback branch and show only their selection.
        /// </summary>
        public void ResetCellUI()
        {
            feedback = null;
        }

        /// <summary>
        /// Stores the feedback, marks the question answered and updates row enablement in that
        /// order. The next bind of any row therefore shows correctness if the feedback is visible.
        /// </summary>
        public void ResponseSubmitted(PickCorrectFeedbackUI feedback)
        {
            this.feedback = feedback;
            SetIsAnswered(true);
            // For example, when isRespondOnlyOnce is true, isEnabled becomes false and every row
            // is disabled. Otherwise the rows stay enabled for another response.
            isEnabled = !isRespondOnlyOnce;
        }
    }
}
