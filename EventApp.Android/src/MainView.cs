/*
 * Tabbed main activity. It builds one pager page for each sub view model that has a matching
 * fragment and links the pager to the tab layout. On each page change it starts the shown page's
 * view model, stops the others and copies the page's title to the toolbar. On creation it
 * registers the Firebase token for push when Play Services and the app config allow. Across
 * resume, pause and stop it publishes the timer messages that HomeView listens to.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using MvvmCross.Platform;
using MvvmCross.Droid.Support.V4;
using EventApp.Core;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Acr.UserDialogs;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Plugins.Messenger;
using Firebase.Iid;
using MvvmCross.Droid.Support.V7.AppCompat;
using Android.Gms.Common;


namespace EventApp.Android
{
	[Activity (ScreenOrientation = ScreenOrientation.Portrait, Label = "")]
	public class MainView : BaseView
	{
		private IFragmentTypeLookup _typeLookUp;

		public MainView()
		{
			SupressBackButton = true;
		}

		public MainViewModel MainViewModel 
		{
			get { return ViewModel as MainViewModel; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Create your application here
			SetContentView (Resource.Layout.main_view);

			// Gives the dialog library a way to find whichever activity is on top, so dialogs and
			// toasts attach to the current screen.
			Acr.UserDialogs.UserDialogs.Init(() => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

			if (IsPlayServicesAvailable() && Mvx.Resolve<IEventService>().AppConfig.PushEnabled)
			{
				// Firebase
				var pushService = Mvx.Resolve<IFenvoLiaService> ();
				if (pushService != null) 
				{
					// Push registration needs a token; when Firebase has none yet, nothing is
					// registered here.
					if (!string.IsNullOrEmpty (FirebaseInstanceId.Instance.Token)) {
						Console.WriteLine ("FCM: " + FirebaseInstanceId.Instance.Token);
						pushService.RegisterForNotifications (1, FirebaseInstanceId.Instance.Token);
					}
				}
			}

			// tab system
			SetTabs();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.MainMenu, menu);
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Every item of the main menu runs the personal command, whichever item was tapped,
			// and the tap is reported as handled.
			MainViewModel.PersonalCommand.Execute();
			// handled the touch request
			return true;
		}

		private void SetTabs()
		{
			_typeLookUp = Mvx.Resolve<IFragmentTypeLookup>();
			var tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
			var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);

			if (viewPager != null)
			{			
				// create view adapter
#pragma warning disable 618
				string[] tabNames = new string[MainViewModel.SubViewModels.Count];

				List<MvvmCross.Droid.Support.V4.MvxCachingFragmentStatePagerAdapter.FragmentInfo> fragmentInfos = new List<MvvmCross.Droid.Support.V4.MvxCachingFragmentStatePagerAdapter.FragmentInfo>();

				var index = 0;
				// index follows the position in SubViewModelTypes, not in fragmentInfos, so titles
				// stay aligned when a type is skipped; for example, with types A, B and C and no
				// fragment for B, C still takes title 2.
				foreach (var type in MainViewModel.SubViewModelTypes)
				{
					Type fragType;

					if (_typeLookUp.TryGetFragmentType(type, out fragType))
						fragmentInfos.Add(new MvvmCross.Droid.Support.V4.MvxCachingFragmentStatePagerAdapter.FragmentInfo(
							MainViewModel.SubViewModelTitles[index],
							fragType,
							type));

					index++;
				}

				// The caching adapter builds each page's fragment from its FragmentInfo, which
				// pairs a title, a fragment type and a view model type.
				viewPager.Adapter = new MvvmCross.Droid.Support.V4.MvxCachingFragmentStatePagerAdapter(
					this,
					SupportFragmentManager,
					fragmentInfos);

				viewPager.PageSelected += (object sender, ViewPager.PageSelectedEventArgs e) => 
					{
						TabSelected(e.Position);
					};
				// Tabs take their titles from the adapter's pages, then TabbarHelper restyles them
				// using the view model type names.
				tabLayout.SetupWithViewPager(viewPager);

				for (var i = 0; i < fragmentInfos.Count; i++) {
					tabNames[i] = fragmentInfos[i].ViewModelType.Name;
				}

				TabbarHelper.SetTabs(this, tabLayout, tabNames);

				//tab colors
				tabLayout.SetTabTextColors ((int)global::Android.Graphics.Color.White, (int)global::Android.Graphics.Color.White);

				// activate first tab
				TabSelected(0);
			}
		}

		/// <summary>
		/// Starts the view model of the page at pos and stops each other page's view model. The
		/// loop returns at the first page without a fragment, leaving later pages untouched.
		/// </summary>
		private void TabSelected(int pos)
		{
			var adapter = (MvvmCross.Droid.Support.V4.MvxCachingFragmentStatePagerAdapter)FindViewById<ViewPager>(Resource.Id.viewpager).Adapter;
			if (adapter == null)
				return;

			for (int i = 0; i < adapter.Count; i++) 
			{
				var fragment = (BaseFragment) adapter.GetItem (i, null);
				if (fragment == null)
					return;

				if (i == pos) 
				{
					((BaseViewModel)fragment.ViewModel).OnStart ();
					FindViewById<global::Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar).Title = ((BaseViewModel)fragment.ViewModel).Title;
				}
				else 
				{
					((BaseViewModel)fragment.ViewModel).OnStop ();
				}
			}
		}

		protected override void OnResume ()
		{
			// The message is published before base.OnResume, so HomeView restarts its countdown
			// timer as the activity returns; pause and stop both publish the pause message.
			Mvx.Resolve<IMvxMessenger> ().Publish (new AndroidResumeTimerMessage (""));
			base.OnResume ();
		}

		protected override void OnPause ()
		{
			Mvx.Resolve<IMvxMessenger> ().Publish (new AndroidPauseTimerMessage (""));
			base.OnPause ();
		}

		protected override void OnStop ()
		{
			Mvx.Resolve<IMvxMessenger> ().Publish (new AndroidPauseTimerMessage (""));
			base.OnStop ();
		}

		public bool IsPlayServicesAvailable()
		{
			// Any result other than Success counts as unavailable.
			int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
			if (resultCode != ConnectionResult.Success)
			{
				return false;
			}
			else 
			{
				return true;
			}
		}
	}
}
