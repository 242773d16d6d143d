/*
 * Portrait activity for the preview-code screen. It keeps the toolbar's own title color and back
 * arrow, and runs the view model's code check each time it starts.
 */
using System;
using System.IO.IsolatedStorage;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Environment = System.Environment;
using File = Java.IO.File;

using MvvmCross.Binding.Droid.BindingContext;
using Android.Support.V7.App;
using EventApp.Core;
using EventApp.Core.Lib.Utils;

namespace EventApp.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
	public class PreviewCodeView : BaseView
	{
		public PreviewCodeView() {
			SupressTitleBarChange = true;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			SetContentView (Resource.Layout.previewcode);
		}

		protected override void OnStart ()
		{
			// Base setup runs first, so the toolbar is in place before PreviewCodeCheck runs.
			base.OnStart ();
			(ViewModel as PreviewCodeViewModel).PreviewCodeCheck ();
		}
	}
}
