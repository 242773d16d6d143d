// Stands in for MvvmCross 4.x's Android platform: the setup that fills the IoC container and starts the app
// (MvvmCross.Droid.Platform), the splash screen that runs it and the presenter that turns view model requests
// into activity intents (MvvmCross.Droid.Views), and the current top activity and main thread dispatcher
// (MvvmCross.Platform.Droid.Platform).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Email;
using MvvmCross.Plugins.Email.Droid;
using MvvmCross.Plugins.Messenger;

namespace MvvmCross.Platform.Droid.Platform
{
	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}

	/// <summary>The activities alive, from the application's lifecycle callbacks; the top one is the one
	/// most recently created, started or resumed.</summary>
	sealed class MvxLifetimeMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IMvxAndroidCurrentTopActivity
	{
		internal readonly List<Activity> Activities = new List<Activity>();

		public Activity Activity { get; private set; }

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			Activities.Add(activity);
			Activity = activity;
		}

		public void OnActivityStarted(Activity activity) => Activity = activity;

		public void OnActivityResumed(Activity activity) => Activity = activity;

		public void OnActivityPaused(Activity activity)
		{
		}

		public void OnActivityStopped(Activity activity)
		{
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
		}

		public void OnActivityDestroyed(Activity activity)
		{
			Activities.Remove(activity);
			if (Activity == activity)
				Activity = Activities.LastOrDefault();
		}
	}

	/// <summary>Runs an action on the UI thread: at once when called there, else posted to it.</summary>
	sealed class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
	{
		public void RequestMainThreadAction(Action action) => UiThread.Run(action);
	}

	static class UiThread
	{
		internal static void Run(Action action)
		{
			if (Looper.MyLooper() == Looper.MainLooper)
				action();
			else
				new Handler(Looper.MainLooper).Post(action);
		}
	}
}

namespace MvvmCross.Droid.Platform
{
	/// <summary>Fills the IoC container with the platform's services, the app's presenter and the app
	/// itself, then initializes the app (which registers its start).</summary>
	public abstract class MvxAndroidSetup
	{
		static Context initializedFor;

		protected MvxAndroidSetup(Context applicationContext)
		{
			ApplicationContext = applicationContext;
		}

		protected Context ApplicationContext { get; }

		/// <summary>Runs the app's setup (the MvxAndroidSetup named Setup in the app assembly) once per
		/// application.</summary>
		internal static void EnsureInitialized(Context applicationContext, Assembly appAssembly)
		{
			if (initializedFor == applicationContext)
				return;
			var type = appAssembly.GetTypes().First(t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom(t));
			((MvxAndroidSetup)Activator.CreateInstance(type, applicationContext)).Initialize();
			initializedFor = applicationContext;
		}

		public virtual void Initialize()
		{
			InitializeIoC();
			var presenter = CreateViewPresenter();
			if (presenter is MvxAndroidViewPresenter androidPresenter)
				androidPresenter.ViewAssembly = GetType().Assembly;
			Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
			Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
			var app = CreateApp();
			Mvx.RegisterSingleton<IMvxApplication>(app);
			app.Initialize();
		}

		/// <summary>A new container with the loader, messenger, main thread dispatcher, current top
		/// activity, email task, and Acr's Android dialogs.</summary>
		protected virtual void InitializeIoC()
		{
			MvxSimpleIoCContainer.Initialize();
			var monitor = new MvxLifetimeMonitor();
			((Application)ApplicationContext).RegisterActivityLifecycleCallbacks(monitor);
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
			Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
			Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
			var email = new MvxComposeEmailTask();
			Mvx.RegisterSingleton<IMvxComposeEmailTask>(email);
			Mvx.RegisterSingleton<IMvxComposeEmailTaskEx>(email);
			UserDialogs.Instance = new AndroidUserDialogs();
		}

		protected abstract IMvxApplication CreateApp();

		protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();
	}
}

namespace MvvmCross.Droid.Views
{
	using MvvmCross.Droid.Platform;

	/// <summary>The launcher: shows its layout, runs the app's setup, then starts the app.</summary>
	public class MvxSplashScreenActivity : Activity
	{
		readonly int resourceId;

		protected MvxSplashScreenActivity(int resourceId = 0)
		{
			this.resourceId = resourceId;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			if (resourceId != 0)
				SetContentView(resourceId);
			MvxAndroidSetup.EnsureInitialized(ApplicationContext, GetType().Assembly);
			Mvx.Resolve<IMvxAppStart>().Start();
		}
	}

	/// <summary>A view that shows a view model.</summary>
	public interface IMvxAndroidView
	{
		IMvxViewModel ViewModel { get; set; }
	}

	public interface IMvxAndroidViewPresenter : IMvxViewPresenter
	{
	}

	/// <summary>Shows a view model by starting its activity: the view of XxxViewModel is the app's
	/// activity XxxView. The intent carries the request, from which the activity loads its view model.</summary>
	public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
	{
		const string LaunchDataKey = "MvxLaunchData";
		static readonly Dictionary<string, MvxViewModelRequest> requests = new Dictionary<string, MvxViewModelRequest>();

		internal Assembly ViewAssembly { get; set; }

		public virtual void Show(MvxViewModelRequest request)
		{
			var intent = CreateIntentForRequest(request);
			(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity ?? Application.Context).StartActivity(intent);
		}

		protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
		{
			var name = request.ViewModelType.Name;
			var viewName = name.EndsWith("Model", StringComparison.Ordinal) ? name.Substring(0, name.Length - 5) : name + "View";
			var viewType = ViewAssembly.GetTypes().FirstOrDefault(t => t.Name == viewName && typeof(Activity).IsAssignableFrom(t))
				?? throw new KeyNotFoundException("View type not found for " + name + ": no activity " + viewName);
			var key = Guid.NewGuid().ToString("N");
			lock (requests)
				requests[key] = request;
			return new Intent(Application.Context, viewType).PutExtra(LaunchDataKey, key).AddFlags(ActivityFlags.NewTask);
		}

		/// <summary>The view model of the request that the intent carries, built by the loader.</summary>
		internal static IMvxViewModel LoadViewModel(Intent intent)
		{
			var key = intent?.GetStringExtra(LaunchDataKey);
			MvxViewModelRequest request = null;
			lock (requests)
				if (key == null || !requests.Remove(key, out request))
					return null;
			return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
		}

		/// <summary>Finishes the activity that shows the view model.</summary>
		public virtual void Close(IMvxViewModel viewModel) => UiThread.Run(() =>
			(Mvx.Resolve<IMvxAndroidCurrentTopActivity>() as MvxLifetimeMonitor)?.Activities
				.LastOrDefault(a => (a as IMvxAndroidView)?.ViewModel == viewModel)?.Finish());

		public virtual void ChangePresentation(MvxPresentationHint hint)
		{
		}
	}
}
