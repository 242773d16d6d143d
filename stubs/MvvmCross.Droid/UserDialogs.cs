// Stands in for Acr.UserDialogs' Android part (MvxAndroidSetup installs it as UserDialogs.Instance): alerts
// and the loading dialog are Android dialogs over the activity that UserDialogs.Init names, so the device
// shows them; an awaited alert completes when it is dismissed (its button or back). Toasts are Android toasts.
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform.Droid.Platform;

namespace Acr.UserDialogs
{
	sealed class AndroidUserDialogs : IUserDialogs
	{
		Dialog loading;

		public void Toast(ToastConfig config) => UiThread.Run(() => Android.Widget.Toast.MakeText(Application.Context, config.Message, ToastLength.Short).Show());

		public void Alert(string message, string title = null, string okText = null) => AlertAsync(message, title, okText);

		public Task AlertAsync(string message, string title = null, string okText = null)
		{
			var closed = new TaskCompletionSource<bool>();
			UiThread.Run(() =>
			{
				var dialog = Make(message, title, out var content);
				var ok = new Button(dialog.Context) { Text = okText ?? "OK" };
				ok.Click += (sender, e) => dialog.Dismiss();
				content.AddView(ok);
				dialog.DismissEvent += (sender, e) => closed.TrySetResult(true);
				dialog.Show();
			});
			return closed.Task;
		}

		public void ShowLoading(string title = null) => UiThread.Run(() =>
		{
			loading?.Dismiss();
			loading = Make(title, null, out _);
			loading.SetCancelable(false);
			loading.Show();
		});

		public void HideLoading() => UiThread.Run(() =>
		{
			loading?.Dismiss();
			loading = null;
		});

		static Dialog Make(string message, string title, out ViewGroup content)
		{
			var activity = (Activity)UserDialogs.TopActivity();
			var dialog = new Dialog(activity);
			if (title != null)
				dialog.SetTitle(title);
			content = new LinearLayout(activity);
			content.AddView(new TextView(activity) { Text = message });
			dialog.SetContentView(content);
			return dialog;
		}
	}
}
