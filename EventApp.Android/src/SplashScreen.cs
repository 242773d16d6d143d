/*
 * Launcher activity and analytics wrappers. The splash screen starts crash reporting the first
 * time it creates a view. GAService holds one lazily made Google Analytics tracker;
 * AnalyticsService and IntroView initialize it, and every tracking call goes through it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Analytics;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using Android.Support.V4.App;
using System.Diagnostics;
using EventApp.Core;
using EventApp.Core.Lib.Utils;

namespace EventApp.Android
{
	/// <summary>
	/// NoHistory drops the splash screen from the back stack once it is left, and SingleTask with
	/// ClearTaskOnLaunch makes a launch from the home screen return to this root activity.
	/// </summary>
	[Activity(MainLauncher = true, Theme="@style/Theme.Splash", NoHistory = true, ClearTaskOnLaunch = true, LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
	public class SplashScreen
		: MvxSplashScreenActivity
	{
		private bool _crashReportingStarted;

		public SplashScreen ()
			: base(Resource.Layout.SplashScreen)
		{
		}

		/// <summary>
		/// OnCreateView is called for each view inflated during creation, so the guard in
		/// SetupCrashReporting limits the start to one.
		/// </summary>
		public override global::Android.Views.View OnCreateView(string name, global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs)
		{
			SetupCrashReporting ();

			return base.OnCreateView (name, context, attrs);
		}

		void SetupCrashReporting ()
		{
			if (_crashReportingStarted)
				return;

			_crashReportingStarted = true;

			// Custom Initialization
			Microsoft.Azure.Mobile.MobileCenter.LogLevel = Microsoft.Azure.Mobile.LogLevel.Verbose;
			// Verbose logging is set before Start, and only the Crashes service is started.
			Microsoft.Azure.Mobile.MobileCenter.Start(Constants.MobileCenterKeyAndroid, typeof(Microsoft.Azure.Mobile.Crashes.Crashes));
		}
	}

	#region Google Analytics

	public class GAService
	{
		/// <summary>
		/// These fields are static, so every GAService reference shares one Google Analytics
		/// instance and one tracker.
		/// </summary>
		private static GoogleAnalytics GAInstance;
		private static Tracker GATracker;
		static GAService thisRef;

		private GAService()
		{ 
		}

		// Singleton instance of ServiceClass
		public static GAService Instance
		{
			// The instance is created on first access and reused afterwards.
			get
			{
				if (thisRef == null) {
					thisRef = new GAService ();
				}

				return thisRef;
			}
		}

		public void Initialize() {
			// GAInstance acts as the guard: once it is set, later calls return without making a
			// second tracker.
			if (GAInstance != null) // Already Intialized
				return;
			GAInstance = GoogleAnalytics.GetInstance (global::Android.App.Application.Context);  // Pass the context
			// Queued hits are dispatched every 20 seconds.
			GAInstance.SetLocalDispatchPeriod(20);
			GATracker = GAInstance.NewTracker (AnalyticsHelper.GoogleanalyticsId);
			// Uncaught exceptions are not reported automatically; exceptions reach analytics only
			// through Track_App_Exception.
			GATracker.EnableExceptionReporting (false);
		}

		/// <summary>
		/// Each Track method needs Initialize to have run first, because GATracker stays null until
		/// then.
		/// </summary>
		public void Track_App_Page(string PageNameToTrack) {
			GATracker.SetScreenName (PageNameToTrack);
			// The screen name stays set on the tracker, so it applies to this screen-view hit and
			// to any later hits.
			GATracker.Send (new HitBuilders.ScreenViewBuilder ().Build ());
		}

		public void Track_App_Event(string category, string action, string label, int value) {
			var eventTracking = new HitBuilders.EventBuilder ();
			eventTracking.SetCategory (category);
			eventTracking.SetAction (action);
			eventTracking.SetLabel (label);
			eventTracking.SetValue (value);
			GATracker.Send (eventTracking.Build ());
		}

		public void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException) {
			var exceptionTracking = new HitBuilders.ExceptionBuilder ();
			exceptionTracking.SetDescription (ExceptionMessageToTrack);
			exceptionTracking.SetFatal (isFatalException);
			GATracker.Send (exceptionTracking.Build ());
		}
	}

	public class AnalyticsService : IAnalyticsService
	{
		/// <summary>
		/// Analytics is set up before the first hit on every start path; the intro screen, which
		/// also sets it up, is shown in demo mode only.
		/// </summary>
		public AnalyticsService()
		{
			GAService.Instance.Initialize ();
		}

		/// <summary>
		/// Both methods delegate to the shared GAService tracker.
		/// </summary>
		public void TrackEvent(string category, string action, string label, int value)
		{
			GAService.Instance.Track_App_Event (category, action, label, value);
		}

		public void TrackView(string viewName)
		{
			GAService.Instance.Track_App_Page (viewName);
		}
	}
		
	#endregion
}
