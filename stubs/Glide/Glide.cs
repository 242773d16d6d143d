// Stands in for Glide: a request records the image URL (or the placeholder until there is one) on the
// image view; nothing is downloaded.
using Android.Content;
using Android.Widget;

namespace Bumptech.Glide
{
	public sealed class Glide : Java.Lang.Object
	{
		public static RequestManager With(Context context) => new RequestManager();
	}

	public sealed class RequestManager : Java.Lang.Object
	{
		public RequestBuilder Load(string url) => new RequestBuilder(url);
	}

	public sealed class RequestBuilder : Java.Lang.Object
	{
		readonly string url;
		int placeholder;

		internal RequestBuilder(string url)
		{
			this.url = url;
		}

		public RequestBuilder Placeholder(int resourceId)
		{
			placeholder = resourceId;
			return this;
		}

		public void Into(ImageView view)
		{
			if (string.IsNullOrEmpty(url) && placeholder != 0)
				view.SetImageResource(placeholder);
			else
				view.SetImageURI(Android.Net.Uri.Parse(url));
		}
	}
}
