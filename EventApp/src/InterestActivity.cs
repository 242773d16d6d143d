using Android.App;
using AndroidX.AppCompat.App;

namespace EventApp
{
    /// <summary>
    /// Lets the participant pick interests of the joined event; opened after a join when the event has interests.
    /// </summary>
    [Activity]
    public class InterestActivity : AppCompatActivity
    {
    }
}
