using Android.App;
using AndroidX.AppCompat.App;

namespace EventApp
{
    /// <summary>
    /// The app's first screen, where it starts again after a join or after the account is deleted.
    /// </summary>
    [Activity]
    public class SplashActivity : AppCompatActivity
    {
    }
}
