using Android.App;
using Android.Content;

using EventApp.Core;

namespace EventApp.Android
{
	/// <summary>
	/// Opens links in the app that takes them (browser, Facebook, Twitter) by a view intent.
	/// Facebook and Twitter links may hold only the page or account name in PayLoad.
	/// </summary>
	public class LinkService : ILinkService
	{
		public void HandleLinkTwitter(Link link)
		{
			Open (string.IsNullOrEmpty (link.Url) ? "https://twitter.com/" + link.PayLoad : link.Url);
		}

		public void HandleLinkFacebook(Link link)
		{
			Open (string.IsNullOrEmpty (link.Url) ? "https://www.facebook.com/" + link.PayLoad : link.Url);
		}

		public void HandleLinkWebsite(Link link)
		{
			Open (link.Url);
		}

		public void HandleLinkInstagram(Link link)
		{
			Open (link.Url);
		}

		public void HandleLinkVideo(Link link)
		{
			Open (link.Url);
		}

		internal static void Open(string url)
		{
			var intent = new Intent (Intent.ActionView, global::Android.Net.Uri.Parse (url));
			intent.AddFlags (ActivityFlags.NewTask);
			Application.Context.StartActivity (intent);
		}
	}
}
