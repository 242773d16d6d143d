/*
 * Shows a frameless dialog that back presses and outside taps can't dismiss, whose OK button
 * restarts the app in a fresh task. OnCreate sets the style first, then OnCreateView inflates the
 * layout, looks up its views, applies fonts and wires the click handler. The handler opens
 * WelcomeActivity when Utils.IsLauncherApp is true and SplashActivity otherwise.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;
using Newtonsoft.Json;
using Android.App;



namespace EventApp
{
    class AccountDeletedPopupFragment : AppCompatDialogFragment
    {
        TextView deleteOkBtn;
        TextView txtaccountdelHeader;
        TextView txtaccountdelSubheader;
        ImageView checkIcon;


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The style must be set here, before the dialog and its view are created, for NoFrame
            // and the transparent theme to apply.
            SetStyle((int)DialogFragmentStyle.NoFrame, Resource.Style.TransparentDialogTheme);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.AccountDeletedPopup, container, false);
            deleteOkBtn = view.FindViewById<TextView>(Resource.Id.deleteOkBtn);
            txtaccountdelHeader= view.FindViewById<TextView>(Resource.Id.txtAccountDelHeader);
            txtaccountdelSubheader= view.FindViewById<TextView>(Resource.Id.txtAccountDelSubheader);
            checkIcon = view.FindViewById<ImageView>(Resource.Id.checkIcon);
            
            SetTypeFaceForViews();
            SetTextForViews();

            SetTextColorForViews();
            
            deleteOkBtn.Click += DeleteOkBtn_Click;
            

            // With Cancelable false, back and outside taps don't close the dialog, so the OK
            // button is the only way out.
            Cancelable = false;
            return view;
    
        }

        void SetTextColorForViews()
        {
            

        }

        void SetTextForViews()
        {
            

        }

        void SetTypeFaceForViews()
        {
            // Fonts are loaded through the hosting Activity, which is available during
            // OnCreateView while the fragment is attached.
            txtaccountdelHeader.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
            txtaccountdelSubheader.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
        }

        private void DeleteOkBtn_Click(object sender, EventArgs e)
        {
            if (Utils.IsLauncherApp())
            {
                Intent intent = new Intent(Activity, typeof(WelcomeActivity));
                // NewTask with ClearTask clears the existing task, so the started activity becomes
                // its only root and back can't return to earlier screens.
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                // The fade animation is set just before the host is finished, so the switch to the
                // new activity fades instead of using the default transition.
                Activity.Finish();
            }
            else
            {
                Intent intent = new Intent(Activity, typeof(SplashActivity));
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
        }

        

    }
}
