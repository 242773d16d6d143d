/*
 * Base activity for the app's screens. On start it installs the layout's toolbar as the action bar
 * and titles it from the view model; on Lollipop and later it also adds a white back arrow and
 * tints the status bar darker than the event's theme color. Subclasses set SupressBackButton or
 * SupressTitleBarChange in their constructors to opt out of parts of this. Resume and stop are
 * forwarded to the view model's OnStart and OnStop. UiHelper holds the color and dp/px arithmetic.
 */
using MvvmCross.Droid.Support.V7.AppCompat;
using EventApp.Core;
using Android.Support.V7.App;
using Android.Support.V4.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Views;
using MvvmCross.Plugins.Color.Droid;
using Java.Util;

namespace EventApp.Android
{
	public class BaseView : MvxAppCompatActivity
	{
		/// <summary>
		/// Both flags are read in OnStart, so they must be set before the activity starts, as the
		/// subclass constructors do.
		/// </summary>
		public bool SupressBackButton {get;set;}
		public bool SupressTitleBarChange { get; set; }

		public BaseViewModel BaseViewModel 
		{
			get { return ViewModel as BaseViewModel; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// OverflowMenu: icon = light, title = dark
			SetTheme (Resource.Style.AppTheme_NavigationView);
		}

		protected override void OnStart ()
		{
			base.OnStart ();

			var toolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			if (toolbar != null) {
				SetSupportActionBar (toolbar);

				if (!SupressTitleBarChange)
					toolbar.SetTitleTextColor(Color.White);

				// set title when no tab
				if (!(BaseViewModel is MainViewModel))
					this.SupportActionBar.Title = BaseViewModel.Title;

				if (!SupressBackButton) {
					this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);

					if (!SupressTitleBarChange && Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
	                    SetBackArrow();
				}

				if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
					Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
					// For example, a theme color of (40, 90, 10) gives a status bar of (25, 75,
					// 0).
					Window.SetStatusBarColor (UiHelper.CalculateStatusBarColor (BaseViewModel.Event.Theme.PrimaryColor.ToAndroidColor ()));
				}
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			var viewModel = ViewModel as BaseViewModel;
			if (viewModel == null)
				return;
			viewModel.OnStart ();
		}

		protected override void OnStop ()
		{
			base.OnStop ();

			var viewModel = ViewModel as BaseViewModel;
			if (viewModel == null)
				return;
			viewModel.OnStop();
		}

		/// <summary>
		/// The home (up) button closes this activity instead of navigating to a parent, so the
		/// previous activity in the stack shows again.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case global::Android.Resource.Id.Home:
					Finish();
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void SetBackArrow ()
		{
			Drawable backArrow = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha, null);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowHomeEnabled(true);
			// SrcAtop with white keeps the arrow's shape and alpha but turns every visible pixel
			// white.
			backArrow.SetColorFilter (Color.White, PorterDuff.Mode.SrcAtop);
			SupportActionBar.SetHomeAsUpIndicator(backArrow);
		}
	}

	public static class UiHelper 
	{
		/// <summary>
		/// Darkens a color by subtracting 15 from each channel, clamped at 0, and returns it
		/// opaque; for example, (200, 10, 15) becomes (185, 0, 0).
		/// </summary>
		public static Color CalculateStatusBarColor(Color color)
		{
			int red = 0;
			if (color.R > 15) {
				red = color.R - 15;
			} 

			int green = 0;
			if (color.G > 15) {
				green = color.G - 15;
			}

			int blue = 0;
			if (color.B > 15) {
				blue = color.B - 15;
			}

			return  Color.Argb(255, red,green,blue);
		}

		/// <summary>
		/// Divides by the display density and rounds to the nearest int; at density 2.0, 75 px
		/// gives 37.5, which rounds to 38 dp.
		/// </summary>
		public static int DpFromPx(Context context, float px) 
		{
			return Math.Round (px / context.Resources.DisplayMetrics.Density);
		}

		/// <summary>
		/// The reverse conversion: at density 1.5, 16 dp gives 24 px.
		/// </summary>
		public static int PxFromDp(Context context, float dp) 
		{
			return Math.Round (dp * context.Resources.DisplayMetrics.Density);
		}
	}
}
