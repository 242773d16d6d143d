/*
 * Chooses a row layout for each weather list item from the runtime type of its data, lets the
 * grouped base adapter inflate and bind it, then adjusts the result. Weather icons are tinted with
 * the event's primary theme colour, and the highlight marker is hidden on current and daily rows.
 * The colour is read once, when the adapter is built.
 */
using Android.Content;
using Android.Views;
using EventApp.Android.Lib.Utils;
using EventApp.Core;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Plugins.Color.Droid;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Plugins.File;
using EventApp.Core.Lib.Models;

namespace EventApp.Android.Lib.Adapters
{
    public class WeatherAdapter : GroupedAdapter
    {
        Color primaryColor;

        /// <summary>
        /// Needs IEventService registered, with its Event theme available, at construction; later
        /// theme changes do not reach an adapter that already exists.
        /// </summary>
        public WeatherAdapter(Context context, IMvxAndroidBindingContext bindingContext, ListView listView = null) : base(context, bindingContext)
        {
            primaryColor = Mvx.Resolve<IEventService>().Event.Theme.PrimaryColor.ToAndroidColor();
        }

        protected override View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (dataContext == null)
                return base.GetBindableView(convertView, dataContext, templateId);

            // Items of any other type keep the templateId passed in.
            if (dataContext is AndroidListHeader)
                templateId = Resource.Layout.row_weather_header;
            else if (dataContext is WeatherDailyItem)
                templateId = Resource.Layout.row_weather_daily;
            else if (dataContext is WeatherCurrentItem)
                templateId = Resource.Layout.row_weather_current;
            else if (dataContext is WeatherHourly)
                templateId = Resource.Layout.row_weather_hourly;
            else if (dataContext is DummyDarkSky)
                templateId = Resource.Layout.row_credit;

            View view = base.GetBindableView(convertView, dataContext, templateId);

            // Each of these layouts must contain a weatherIcon view, otherwise FindViewById yields
            // null and the next line throws.
            if (dataContext is WeatherDailyItem ||
                dataContext is WeatherCurrentItem ||
                dataContext is WeatherHourly)
            {
                ImageView icon = view.FindViewById<AppCompatImageView>(Resource.Id.weatherIcon);
                icon.SetColorFilter(primaryColor);
            }

            // Hourly rows are left out here, so their highlight keeps whatever visibility the
            // layout or binding gives it.
            if (dataContext is WeatherCurrentItem
                || dataContext is WeatherDailyItem)
            {
                View highlightIcon = view.FindViewById<AppCompatImageView>(Resource.Id.highlight);
                highlightIcon.Visibility = ViewStates.Gone;
            }

            return view;
        }
    }
}
