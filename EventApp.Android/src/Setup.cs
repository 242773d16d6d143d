/*
 * MvvmCross startup for Android. It installs an MD5 helper for image loading and then creates the
 * shared App. It registers the Android services in the IoC container and installs CustomPresenter
 * for navigation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using Android.Content;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

using EventApp.Core;
using FFImageLoading;
using FFImageLoading.Helpers;
using EventApp.Core.Lib.Utils;

using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;


namespace EventApp.Android
{
	public class Setup : MvxAndroidSetup
	{
		public Setup(Context applicationContext) : base(applicationContext) { }

		protected override IMvxApplication CreateApp()
		{
			// The helper is set before the App is created, so the image loader uses it from the
			// start.
			Constants.FFImageLoadingMD5Helper = new FenvoLiaMD5Helper();
			return new EventApp.Core.App();
		}

		protected override void InitializeIoC ()
		{
			base.InitializeIoC ();

			// RegisterType gives a new instance on each resolve, so each AnalyticsService calls GA
			// initialization again, which returns early after the first call.
			Mvx.RegisterType<IAnalyticsService, AnalyticsService>();
			// This is registered as a singleton, so the assembly scan in its constructor happens
			// once.
			Mvx.RegisterSingleton<IFragmentTypeLookup>(new FragmentTypeLookup());
			Mvx.RegisterType<ILinkService, LinkService>();
			Mvx.RegisterType<INativeService, NativeService>();

			Mvx.RegisterSingleton<ISQLitePlatform>(new SQLitePlatformAndroidN());
		}

		protected override IMvxAndroidViewPresenter CreateViewPresenter ()
		{
			return new CustomPresenter ();
		}
	}

	public class FenvoLiaMD5Helper : IMD5Helper
	{
		public string MD5(Stream stream)
		{
			// BitConverter.ToString yields uppercase hex pairs joined by hyphens, such as
			// "AB-CD-...", which are passed through ToSanitizedKey.
			return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(stream))?.ToSanitizedKey();
		}

		public string MD5(string input)
		{
			return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(input)))?.ToSanitizedKey();
		}
	}
}
