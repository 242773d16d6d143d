/*
 * Drives the app through Host objects against the shared Backend fixture and asserts on the screen
 * text that each Start, Do or WaitFor call returns. Most tests open the event with StartDemo and
 * check the main screen with AssertMain. The configured-app test also stops and restarts the
 * backend, and its finally block restarts it if needed, so later tests in the "device" collection
 * still find it running.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Device;
using Xunit;

namespace EventApp.Android.Tests
{
    /// <summary>Each job of the MvvmCross app driven through the device stand-in, against the backend stand-in.</summary>
    [Collection("device")]
    public class AppTests
    {
        /// <summary>
        /// Comes through the "device" collection, so every test class in that collection shares
        /// this one instance, including whether it is running.
        /// </summary>
        readonly Backend _backend;

        public AppTests(Backend backend)
        {
            _backend = backend;
        }

        static Host NewHost(Assembly app)
        {
            // Each host gets a fresh temporary folder, so nothing the app stored on an earlier
            // host carries over.
            return new Host(app, Directory.CreateTempSubdirectory("eventapp-device").FullName);
        }

        static Host StartDemo(out string main)
        {
            // This assembly opens on the intro screen, unlike ConfiguredApp.Android, which the
            // second test expects to go straight to the main screen.
            var host = NewHost(typeof(Setup).Assembly);
            Assert.Contains("[IntroView]", host.Start());
            main = host.Do("tap Demo");
            return host;
        }

        static void AssertMain(string screen)
        {
            Assert.Contains("[MainView]", screen);
            Assert.Contains("Toolbar #toolbar \"Home\"", screen);
            Assert.Contains("TabView \"Home\" selected", screen);
            Assert.Contains("TabView \"Info\"", screen);
        }

        [Fact]
        public void DemoStart_APreviewCodeOrTheDemoOpensTheEvent()
        {
            using (var host = NewHost(typeof(Setup).Assembly))
            {
                Assert.Contains("[IntroView]", host.Start());
                Assert.Contains("[PreviewCodeView]", host.Do("tap Preview code"));
                // An empty code is refused the same way as a wrong one, and the dialog must be
                // gone once OK is tapped.
                foreach (var code in new[] { "wrong", "" })
                {
                    host.Do("type previewCode " + code);
                    Assert.Contains("TextView \"Deze code is niet geldig.\"", host.Do("tap buttonEnterCode"));
                    Assert.DoesNotContain("[dialog]", host.Do("tap OK"));
                }

                // "gone" gets past the code check, but its event fails to load; after OK the code
                // screen must lead the output again.
                host.Do("type previewCode gone");
                Assert.Contains("TextView \"Het evenement kon niet worden geladen.\"", host.Do("tap buttonEnterCode"));
                Assert.StartsWith("[PreviewCodeView]", host.Do("tap OK"));

                host.Do("type previewCode demopreview");
                var main = host.Do("tap buttonEnterCode");
                // The screen text after loading carries "cd=LoadEvent", which this and the demo
                // path both assert.
                Assert.Contains("cd=LoadEvent", main);
                AssertMain(main);
            }

            using (StartDemo(out var demo))
            {
                Assert.Contains("cd=LoadEvent", demo);
                AssertMain(demo);
            }
        }

        [Fact]
        public async Task ConfigStart_GoesStraightToMain_AndRetriesWhileTheServerIsDown()
        {
            using (var host = NewHost(ConfiguredApp.Android))
            {
                var main = host.Start();
                Assert.DoesNotContain("IntroView", main);
                Assert.Contains("tid=UA-TEST cd=LoadEvent", main);
                AssertMain(main);
                // The CMS API must have recorded a registration equal to (1, "demo") while this
                // configured app started.
                Assert.Contains(Server.CmsApi.Registrations.Values, r => r == (1, "demo"));
            }

            // With the backend stopped, the app must stay on LoadEventView and offer the "Opnieuw
            // proberen" (try again) button.
            await _backend.StopAsync();
            // Cleared right after the backend restarts, so the finally block restarts it only if
            // something threw before that point, and never twice.
            var down = true;
            try
            {
                using (var host = NewHost(ConfiguredApp.Android))
                {
                    host.Start();
                    var alert = host.WaitFor("Button \"Opnieuw proberen\"");
                    Assert.Contains("[LoadEventView]", alert);
                    Assert.Contains("TextView \"Het evenement kon niet worden geladen. Controleer je internetverbinding.\"", alert);

                    await _backend.StartAsync();
                    down = false;
                    host.Do("tap Opnieuw proberen");
                    AssertMain(host.WaitFor("[MainView]"));
                }
            }
            finally
            {
                if (down)
                    await _backend.StartAsync();
            }
        }

        [Fact]
        public void HomeTab_ShowsItsItems_RefreshesAndOpensNewsAndTweets()
        {
            using (var host = StartDemo(out _))
            {
                // Waits for the countdown text so that the home items checked below are on screen.
                var home = host.WaitFor(" dagen ");
                Assert.Contains("MvxImageView image=b.png", home);
                Assert.Contains("TextView \"Nog even wachten op Testfestival\"", home);
                // The countdown changes every second, so only its shape is matched.
                Assert.Matches("TextView \"\\d+ dagen \\d+ uur \\d+ min \\d+ sec\"", home);
                Assert.Contains("TextView \"Nu | 23 ℃ \"", home);
                Assert.Contains("TextView \"Tijden bekend\"", home);
                Assert.Contains("TextView \"Bijna!\"", home);

                // WriteHome changes the backend's home data. The "refresh" action must then show
                // the toast and replace "Tijden bekend" with the new item.
                _backend.WriteHome("Nieuwe tijden");
                var refreshed = host.Do("refresh");
                Assert.Contains("toast: Bijgewerkt: home.", refreshed);
                Assert.Contains("TextView \"Nieuwe tijden\"", refreshed);
                Assert.DoesNotContain("Tijden bekend", refreshed);

                // "Bijna!" opens a VIEW intent for "t/1"; the new item opens the news detail
                // screen.
                Assert.Contains("intent: android.intent.action.VIEW t/1", host.Do("tap Bijna!"));
                Assert.Contains("NewsDetailView", host.Do("tap Nieuwe tijden"));
            }
        }

        [Fact]
        public void HomeView_WithoutItsViewModel_IsCreatedAndDestroyed()
        {
            using (var host = StartDemo(out _))
            {
                // As the system makes a fragment again after the app's process ended: no view model is set.
                var manager = ((global::Android.Support.V4.App.FragmentActivity)host.Activity).SupportFragmentManager;
                // The fragment is built directly, so no view model is set. The test passes when
                // both transactions run on the UI thread without throwing. CommitNow applies each
                // transaction before OnUi returns.
                var home = new HomeView();
                host.OnUi(() => { manager.BeginTransaction().Add(home, "restored").CommitNow(); return home; });
                host.OnUi(() => { manager.BeginTransaction().Remove(home).CommitNow(); return home; });
            }
        }

        [Fact]
        public void InfoTab_ShowsItsGroupsAndAboutThisApp_TheMenuOpensPersonal()
        {
            using (var host = StartDemo(out _))
            {
                var info = host.Do("tap Info");
                Assert.Contains("TabView \"Info\" selected", info);
                Assert.Contains("Toolbar #toolbar \"Info\"", info);
                // Each row's position in the screen text. -1 means a row is missing, and an
                // ascending list means the rows appear in this order.
                var rows = new[] { "PRAKTISCH", "Parkeren", "OVER DEZE APP", "Algemeen", "Ontwikkelaar" }
                    .Select(r => info.IndexOf("TextView \"" + r + "\"")).ToList();
                Assert.DoesNotContain(-1, rows);
                Assert.Equal(rows.OrderBy(i => i), rows);

                Assert.Contains("PersonalView", host.Do("menu Personal"));
            }
        }
    }
}
