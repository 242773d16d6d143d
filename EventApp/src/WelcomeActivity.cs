using Android.App;
using AndroidX.AppCompat.App;

namespace EventApp
{
    /// <summary>
    /// The launcher's first screen; an account deleted in the launcher starts again here.
    /// </summary>
    [Activity]
    public class WelcomeActivity : AppCompatActivity
    {
    }
}
