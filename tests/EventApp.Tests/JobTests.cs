/*
 * Drives the event detail screen through a Device built from a token and an event. Each test
 * starts that Device on the event's id, feeds text actions such as taps or network toggles to
 * device.Host.Do, and checks the returned screen dump, stored preferences and queued store
 * records. xUnit runs the tests of one collection one after another, and the Backend comes in
 * through the constructor. The last test changes a process-wide environment variable that picks
 * the screen shown after the account-deleted popup, and clears it at the end.
 */
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Standard.Model;
using Xunit;

namespace EventApp.Tests
{
    /// <summary>Each job of the RenleDex app driven through the device stand-in, against the backend stand-in.</summary>
    [Collection("device")]
    public class JobTests
    {
        readonly Backend _backend;

        /// <summary>
        /// xUnit supplies the Backend fixture through the constructor, so this class neither
        /// creates nor disposes it.
        /// </summary>
        public JobTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public void EventDetail_ShowsTheEvent_WithAMapOrTheEmptyIcon_AndGoesBack()
        {
            // The logo URL is set on the event before it is handed to the Device, and the first
            // screen is then checked for that exact image.
            var located = Device.Event(7, "seven");
            located.ListLogoUrl = "https://img.example/logo.png";
            using (var device = new Device("anna-8", located))
            {
                // Start(7) opens the detail screen for event 7 and returns its dump, one view per
                // line as type, #id and quoted text, which the Contains checks match exactly.
                var screen = device.Start(7);
                Assert.Contains("TextView #titleTextView \"Design Days\"", screen);
                Assert.Contains("TextView #dateAndTimeTextView \"5 March 2025 - 6 March 2025\"", screen);
                Assert.Contains("TextView #streetAddressTextView \"Dam 1\"", screen);
                Assert.Contains("TextView #cityTextView \"Amsterdam\"", screen);
                Assert.Contains("TextView #eventDescriptionTextView \"Two days of talks.\"", screen);
                Assert.Contains("CircleImageView #appLogoImageView image=https://img.example/logo.png", screen);
                // The camera and the marker share one coordinate pair at zoom 17, so a located
                // event is centred on its own marker.
                Assert.Contains("MapView camera=52.3731,4.8926 zoom=17 marker=\"Dam 1\"@52.3731,4.8926", screen);
                Assert.DoesNotContain("emptyIconImageView", screen);
                // Back closes the only activity, which the host reports as "(no activity)"; Trim
                // allows trailing whitespace in that dump.
                Assert.Equal("(no activity)", device.Host.Do("tap txtBackIcon").Trim());
            }

            // located: false gives the same event with no position, so the screen falls back to
            // the calendar and empty icons and shows no card or map.
            using (var device = new Device("anna-8", Device.Event(7, "seven", located: false)))
            {
                var screen = device.Start(7);
                Assert.Contains("ImageView #calanderIconImageView image=drawable/calendar", screen);
                Assert.Contains("ImageView #emptyIconImageView", screen);
                Assert.DoesNotContain("cardScrollView", screen);
                Assert.DoesNotContain("MapView", screen);
            }
        }

        [Fact]
        public async Task Join_StoresTheNewSession_QueuesAnalytics_AndOpensInterests()
        {
            using (var device = new Device("anna-8", Device.Event(7, "seven")))
            {
                device.Start(7);
                // A successful join replaces the current screen with the interests activity and
                // also sends a broadcast.
                var screen = device.Host.Do("tap joinButton");
                Assert.StartsWith("[InterestActivity]", screen);
                Assert.Contains("broadcast: com.renledexevent.killpip", screen);
                // The stored token changes from the one the Device started with to the new
                // session's token, and the language key is prefixed with the event id, as in
                // 7_EventLang.
                Assert.Equal("anna-7", device.Stored("AuthToken"));
                Assert.Equal("7", device.Stored("GlobalEventId"));
                Assert.Equal("seven", device.Stored("GlobalEventCode"));
                Assert.Equal("en", device.Stored("7_EventLang"));
                // Single fails unless exactly one UsageData record was queued, so a join must
                // queue exactly one change-event entry carrying the new token and the Device's app
                // id.
                var usage = (await device.Store.GetRecords<UsageData>()).Single();
                Assert.Equal(("Change", "Event", "7", "anna-7", Device.AppId), (usage.Action, usage.Type, usage.ItemId, usage.Auth, usage.AppId));
            }
        }

        [Fact]
        public async Task Join_WithAWrongCode_ShowsTheError_AndRemovesTheEvent()
        {
            using (var device = new Device("anna-8", Device.Event(7, "old-code")))
            {
                device.Start(7);
                var screen = device.Host.Do("tap joinButton");
                Assert.Contains("[dialog]\n  TextView \"This event code is no longer valid.\"\n  Button \"OK\"", screen);
                Assert.Equal("(no activity)", device.Host.Do("tap OK").Trim());
                // After OK the event row is gone from AllEvents, the global event id is an empty
                // string, and the original token is kept because no new session was made.
                Assert.Empty(await device.Store.GetRecords<AllEvents>());
                Assert.Equal("", device.Stored("GlobalEventId"));
                Assert.Equal("anna-8", device.Stored("AuthToken"));
            }
        }

        [Fact]
        public void Join_Offline_OffersRetryOrCancel()
        {
            using (var device = new Device("anna-8", Device.Event(7, "seven")))
            {
                device.Start(7);
                device.Host.Do("network off");
                var screen = device.Host.Do("tap joinButton");
                Assert.Contains("TextView \"No internet connection. Please check your connection and try again.\"\n  Button \"Retry\"\n  Button \"Cancel\"", screen);
                // Cancel only closes the dialog; join is then tapped again while still offline to
                // bring the dialog back, and the network is switched on before Retry so the
                // retried join reaches the interests screen.
                Assert.DoesNotContain("[dialog]", device.Host.Do("tap Cancel"));
                device.Host.Do("tap joinButton");
                device.Host.Do("network on");
                Assert.StartsWith("[InterestActivity]", device.Host.Do("tap Retry"));
            }
        }

        [Fact]
        public void AccountDeletedPopup_OkRestartsAtSplash_OrAtWelcomeInLauncherMode()
        {
            // The same flow runs twice: with the variable unset, OK restarts at the splash screen,
            // and with it set to "1", at the welcome screen.
            foreach (var (launcher, first) in new[] { ((string)null, "[SplashActivity]"), ("1", "[WelcomeActivity]") })
            {
                // The variable is process-wide and read by the app, so it is set before each
                // Device is built and cleared after the loop.
                System.Environment.SetEnvironmentVariable("RENLEDEX_LAUNCHER_APP", launcher);
                using (var device = new Device("anna-8", Device.Event(7, "seven")))
                {
                    device.Start(7);
                    var popup = device.Host.ShowDialog("AccountDeletedPopupFragment");
                    Assert.Contains("[dialog]\n  ImageView #checkIcon", popup);
                    Assert.Contains("TextView #txtAccountDelHeader \"Account deleted\"", popup);
                    // Back while the popup is open leaves the dialog in place, so the OK button is
                    // the way out.
                    Assert.Contains("[dialog]", device.Host.Do("back"));
                    var screen = device.Host.Do("tap deleteOkBtn");
                    Assert.StartsWith(first, screen);
                    // Back on the restarted screen closes it with nothing beneath it.
                    Assert.Equal("(no activity)", device.Host.Do("back").Trim());
                }
            }
            System.Environment.SetEnvironmentVariable("RENLEDEX_LAUNCHER_APP", null);
        }
    }
}
