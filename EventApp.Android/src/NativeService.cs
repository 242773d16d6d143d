using Android.App;

using EventApp.Core;

namespace EventApp.Android
{
	public class NativeService : INativeService
	{
		/// <summary>
		/// Opens the tweet in the Twitter app or the browser.
		/// </summary>
		public void HandleTweet(Tweet tweet)
		{
			LinkService.Open (tweet.Url);
		}

		/// <summary>
		/// The app's private files folder, where the database lives.
		/// </summary>
		public string DataFolderPath
		{
			get { return Application.Context.FilesDir.AbsolutePath; }
		}
	}
}
