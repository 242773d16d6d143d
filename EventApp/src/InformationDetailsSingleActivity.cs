using Android.App;
using AndroidX.AppCompat.App;

namespace EventApp
{
    /// <summary>
    /// One information item (extra subId; InfoTitle and ExternalUrl for a web page); opened from a
    /// dialogue's linked items.
    /// </summary>
    [Activity]
    public class InformationDetailsSingleActivity : AppCompatActivity
    {
    }
}
