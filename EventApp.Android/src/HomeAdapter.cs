/*
 * Feeds the home list's mixed entries (header, countdown, spacers, loader, weather, news and
 * tweets) through MvvmCross binding. Each row's layout is chosen from the entry's runtime type,
 * and the base adapter inflates and binds it.
 */
using Android.Content;
using Android.Views;

using EventApp.Core;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace EventApp.Android
{
	/// <summary>
	/// Home list adapter that picks a row layout from the type of each item.
	/// </summary>
	public class HomeAdapter : MvxAdapter
	{
		public HomeAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
		{
		}

		protected override View GetBindableView(View convertView, object dataContext, int templateId)
		{
			// The checks run in order and the first matching type wins. An entry matching none
			// keeps the incoming templateId, which is the list's default item template.
			if (dataContext is HomeHeader)
				templateId = Resource.Layout.row_home_header;
			else if (dataContext is HomeCountDown)
				templateId = Resource.Layout.row_home_countdown;
			else if (dataContext is Spacer)
				templateId = Resource.Layout.row_spacer;
			else if (dataContext is LoaderItem)
				templateId = Resource.Layout.row_loader;
			else if (dataContext is WeatherCurrentItem)
				templateId = Resource.Layout.row_weather_current;
			else if (dataContext is WeatherDailyItem)
				templateId = Resource.Layout.row_weather_daily;
			else if (dataContext is EventNews)
				templateId = Resource.Layout.row_news;
			else if (dataContext is Tweet)
				templateId = Resource.Layout.row_tweet;

			return base.GetBindableView(convertView, dataContext, templateId);
		}
	}
}
