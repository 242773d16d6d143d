/*
 * Chooses a row layout for each entry of the artist detail list from the entry's runtime type. The
 * MvvmCross adapter then inflates that layout and binds the entry to it.
 */
using Android.Content;
using Android.Views;

using EventApp.Core;
using EventApp.Core.Lib.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace EventApp.Android
{
	/// <summary>
	/// Artist detail list adapter: the image, the artist, then a row per link.
	/// </summary>
	public class ArtistDetailAdapter : MvxAdapter
	{
		public ArtistDetailAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
		{
		}

		protected override View GetBindableView(View convertView, object dataContext, int templateId)
		{
			// Entries of any other type keep the templateId passed in, so they get the list's
			// default item template.
			if (dataContext is ImageItem)
				templateId = Resource.Layout.row_image;
			else if (dataContext is ArtistViewModel)
				templateId = Resource.Layout.row_artist_detail;
			else if (dataContext is LinkViewModel)
				templateId = Resource.Layout.row_link;

			return base.GetBindableView(convertView, dataContext, templateId);
		}
	}
}
