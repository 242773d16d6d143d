using Android.App;
using AndroidX.AppCompat.App;

namespace EventApp
{
    /// <summary>
    /// One programme item (extra ProgramId); opened from a dialogue's linked items.
    /// </summary>
    [Activity]
    public class ProgramDetailsSingleActivity : AppCompatActivity
    {
    }
}
