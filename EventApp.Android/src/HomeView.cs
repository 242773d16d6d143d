/*
 * Home tab fragment that binds its list to HomeAdapter and drives a countdown item with a 500 ms
 * timer. The timer runs while the view model reports an active countdown and is re-evaluated
 * whenever Items changes. Pause and resume messages, which MainView publishes on its own pause,
 * stop and resume, stop and restart it. OnDestroy undoes the subscriptions, the property handler
 * and the adapter.
 */
using System.ComponentModel;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;

using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

using EventApp.Core;
using System.Timers;

namespace EventApp.Android
{
	[global::Android.Runtime.Register("eventapp.android.HomeView")]
	public class HomeView : BaseFragment
	{
		public HomeViewModel HomeViewModel
		{
			get { return this.ViewModel as HomeViewModel; }
		}

		private IMvxMessenger _messenger;
		private MvxSubscriptionToken _pauseToken;
		private MvxSubscriptionToken _resumeToken;
		private System.Timers.Timer _timer;

		public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			// The layout is inflated with a null parent, so it is not attached to the container
			// here; the framework attaches the view that is returned.
			var view = this.BindingInflate(Resource.Layout.HomeView, null);
			var homelist = view.FindViewById<MvxListView> (Resource.Id.HomeList);
			homelist.Adapter = new HomeAdapter (Context, (IMvxAndroidBindingContext)this.BindingContext);

			_messenger = Mvx.Resolve<IMvxMessenger> ();
			// The tokens are kept in fields because the messenger keeps a subscription only while
			// its token is referenced; they are released in OnDestroy.
			_pauseToken = _messenger.SubscribeOnMainThread<AndroidPauseTimerMessage> (PauseTimer);
			_resumeToken = _messenger.SubscribeOnMainThread<AndroidResumeTimerMessage> (ResumeTimer);
			StartTimer ();

			if (HomeViewModel != null)
			{
				// Removed first, so a view made again for the same fragment leaves one handler.
				HomeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;
				HomeViewModel.PropertyChanged += HomeViewModel_PropertyChanged;

				// The load is not awaited, so the view is returned at once and the list fills
				// through bindings when the data arrives.
				HomeViewModel.LoadDataIfNeededAsync().ContinueWith(tr => {});
			}
			return view;
		}

		private void HomeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// A new Items list may add or remove the countdown, so a present CountDown
				// restarts the timer and a missing one stops it.
				case "Items":
					if (HomeViewModel.CountDown != null)
					{
						this.StartTimer ();
					}
					else 
						this.StopTimer ();
					break;
			}
		}

		private void PauseTimer(AndroidPauseTimerMessage message)
		{
			this.StopTimer ();
		}

		private void ResumeTimer(AndroidResumeTimerMessage message)
		{
			this.StartTimer ();
		}

		public void StartTimer() 
		{
			if (HomeViewModel == null)
				return;

			if (!HomeViewModel.IsCountDownAcive)
				return;

			// Any previous timer is stopped and disposed first, so repeated starts, such as a
			// resume followed by an Items change, leave only one timer ticking.
			if (_timer != null) 
			{
				_timer.Stop ();
				_timer.Dispose ();
			}

			_timer = new System.Timers.Timer();
			// The timer ticks every half second, twice for each second of the countdown.
			_timer.Interval = 500;
			_timer.Elapsed += (object sender, ElapsedEventArgs e) => {
				this.UpdateCountDownTimer();
			    };
			_timer.Enabled = true;
		}

		public void StopTimer() 
		{
			if (_timer != null) 
			{
				_timer.Stop ();
				_timer.Dispose ();
				_timer = null;
			}		
		}

		private void UpdateCountDownTimer() 
		{	
			if (!HomeViewModel.IsCountDownAcive)
				return;
			
			// The countdown sits at the index the view model records; if that slot holds another
			// item type, the tick does nothing.
			var homeCountDown = HomeViewModel.Items[HomeViewModel.homeCountDownPositionInItems] as HomeCountDown;
			if (homeCountDown == null)
				return;

			homeCountDown.Update ();
		}

		public override void OnDestroy()
		{
			base.OnDestroy ();

			if (HomeViewModel != null)
				HomeViewModel.PropertyChanged -= HomeViewModel_PropertyChanged;

			this.StopTimer();

			// Without a messenger, OnCreateView never reached its subscriptions, so there is
			// nothing to unsubscribe.
			if (_messenger == null)
				return;

			if (_pauseToken != null) {
				_messenger.Unsubscribe<AndroidPauseTimerMessage> (_pauseToken);
				_pauseToken.Dispose ();
			}

			if (_resumeToken != null) {
				_messenger.Unsubscribe<AndroidResumeTimerMessage> (_resumeToken);
				_resumeToken.Dispose ();
			}

			if (this.View != null)
			{
				var homelist = this.View.FindViewById<MvxListView> (Resource.Id.HomeList);
				if (homelist != null) {
					// Clearing the adapter and the binding context drops the list's hold on the
					// bound items.
					homelist.Adapter = null;
				}
			}

			this.BindingContext = null;
		}
	}
}
