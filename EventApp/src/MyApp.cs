using System;
using System.IO;
using Android.App;
using Android.Runtime;
using EventApp.HelperClasses;
using RenleDex.Standard.Analytics;
using RenleDex.Standard.DB;
using RenleDex.Standard.Platforms;
using Square.Picasso;

namespace EventApp
{
    /// <summary>
    /// The app: sets up the RenleDex store in the app's files folder (server from
    /// RENLEDEX_BASE_URL), the image loader and the usage analytics of the current app.
    /// </summary>
    [Application]
    public class MyApp : Application
    {
        public static Picasso picassoWithCache;

        public MyApp(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Util.DBManagerParams = new DBManagerParams
            {
                Platform = Platform.XAMARIN,
                DatabasePath = Path.Combine(FilesDir.AbsolutePath, "renledex.db3")
            };
            picassoWithCache = Picasso.With(this);
            AnalyticsClient.Instance.Init(Util.DBManagerParams, AndroidSecureStorage.GetInstance().GetCurrentAppId().Result);
        }
    }
}
