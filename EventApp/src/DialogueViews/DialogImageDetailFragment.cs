/*
 * A full-screen fragment that shows one image from a URL with pinch zoom up to 4x, under a top bar
 * with a back glyph that pops the fragment back stack. The URL comes from the constructor and is
 * saved in the instance state, so a fragment recreated through the parameterless constructor reads
 * it back in OnCreateView. The app id read there lets SetColors fetch the app's colour profile
 * from the local database and tint the bar and glyph.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using EventApp.HelperClasses;
using RenleDex.Standard.DB;
using RenleDex.Standard.Model;
using Square.Picasso;
using System;

namespace EventApp.DialogueViews
{
    public class DialogImageDetailFragment : AndroidX.Fragment.App.Fragment
    {
        
        public TextView CrossTextView;
        public TouchImageView ImageView;
        public ConstraintLayout RelativeTopNav;
        public string ImageUrl = string.Empty;

        /// <summary>
        /// Bundle key under which ImageUrl survives recreation.
        /// </summary>
        private const string IMAGE_URL = "imageUrl";
        private ApplicationInformation _applicationInfo = new ApplicationInformation();
        private int _appId;

        public DialogImageDetailFragment()
        {

        }

        /// <summary>
        /// The framework recreates fragments through the parameterless constructor, so a URL given
        /// here lasts only because OnSaveInstanceState stores it.
        /// </summary>
        public DialogImageDetailFragment(string imageUrl)
        {
            ImageUrl = imageUrl;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(IMAGE_URL, ImageUrl);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View view = inflater.Inflate(Resource.Layout.dialogImageDetailScreen, container, false);
            // Blocks until the stored app id is read. It must run before InitViews, because
            // SetColors looks up the app by this id.
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

            // A restored URL replaces any constructor value. With no saved key, the current
            // ImageUrl is kept.
            if (savedInstanceState != null && !savedInstanceState.IsEmpty && savedInstanceState.ContainsKey(IMAGE_URL))
            {
                this.ImageUrl = savedInstanceState.GetString(IMAGE_URL, string.Empty);
            }

            InitViews(view);

            return view;
        }

        private void InitViews(View view)
        {
            RelativeTopNav = view.FindViewById<ConstraintLayout>(Resource.Id.dialogTopNavWrapper);
            CrossTextView = view.FindViewById<TextView>(Resource.Id.dialogCrossButton);
            ImageView = view.FindViewById<TouchImageView>(Resource.Id.dialogImageDetailScreenImageView);
            // Icon glyph drawn with the Font Awesome typeface set next.
            CrossTextView.Text = "\uf104";
            CrossTextView.SetTypeface(FontFactory.GetFontAwesome(Context), TypefaceStyle.Normal);

            // person_default is shown while the image loads.
            MyApp.picassoWithCache.Load(ImageUrl).Placeholder(Resource.Drawable.person_default).Into(ImageView);
            SetColors();
            CrossTextView.Click += delegate
            {
                // Closes this fragment by popping the activity's back stack.
                Activity.SupportFragmentManager.PopBackStack();
            };

            ImageView.SetMaxZoom(4f);
            ImageView.VerticalScrollBarEnabled = true;
            ImageView.HorizontalScrollBarEnabled = true;
        }

        private void SetColors()
        {
           
                try
                {
                    // Blocking database read by app id. A missing colour profile or a colour
                    // string that Color.ParseColor rejects throws, lands in the catch and is only
                    // logged, leaving the layout's own colours.
                    _applicationInfo = RenleDexSQLClient.GetInstance(HelperClasses.Util.DBManagerParams).GetRecordById<RenleDex.Standard.Model.ApplicationInformation>(_appId, "").Result;

                    if (_applicationInfo != null)
                    {
                        RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                        CrossTextView.SetTextColor(Android.Graphics.Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
                }
            
        }

        public override void OnResume()
        {
            base.OnResume();
            // Gives the back glyph accessibility focus each time the screen resumes.
            CrossTextView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }
    }
}
