// Stands in for MvvmCross 4.x's Android plugins: Color (MvvmCross.Plugins.Color.Droid, an MvxColor as an
// Android colour) and Email (MvvmCross.Plugins.Email.Droid, a mail intent for the mail app).
using Android.App;
using Android.Content;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Color.Droid
{
	public static class MvxColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroidColor(this MvxColor color) =>
			new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
	}
}

namespace MvvmCross.Plugins.Email.Droid
{
	public class MvxComposeEmailTask : IMvxComposeEmailTask, IMvxComposeEmailTaskEx
	{
		/// <summary>Hands a send intent with the address, subject and text to the mail app.</summary>
		public void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null)
		{
			var intent = new Intent("android.intent.action.SEND").PutExtra("android.intent.extra.EMAIL", to);
			if (!string.IsNullOrEmpty(cc))
				intent.PutExtra("android.intent.extra.CC", cc);
			intent.PutExtra("android.intent.extra.SUBJECT", subject ?? "").PutExtra("android.intent.extra.TEXT", body ?? "");
			Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
		}

		/// <summary>The device hands every intent for another app to its host, which takes mail intents
		/// too, so a mail app is always there.</summary>
		public bool CanSendEmail => true;
	}
}
