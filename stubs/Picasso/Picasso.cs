// Stands in for Picasso: a request records the image URL (or the placeholder until there is one) on the
// image view; nothing is downloaded or cached.
using Android.Content;
using Android.Widget;

namespace Square.Picasso
{
	public class Picasso : Java.Lang.Object
	{
		public static Picasso With(Context context) => new Picasso();

		public RequestCreator Load(string path) => new RequestCreator(path);
	}

	public class RequestCreator : Java.Lang.Object
	{
		readonly string path;
		int placeholder;

		internal RequestCreator(string path)
		{
			this.path = path;
		}

		public RequestCreator Placeholder(int placeholderResId)
		{
			placeholder = placeholderResId;
			return this;
		}

		public void Into(ImageView target)
		{
			if (string.IsNullOrEmpty(path) && placeholder != 0)
				target.SetImageResource(placeholder);
			else
				target.SetImageURI(Android.Net.Uri.Parse(path));
		}
	}
}
