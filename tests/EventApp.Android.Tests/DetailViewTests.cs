/*
 * Drives the Android app through a scripted device Host and checks the text of the screens it
 * renders. The constructor registers two more preview codes in the backend's previews.json and
 * writes their event files. Each test then calls Open, which starts a Host, enters a code and
 * returns the first screen. Every host.Do call sends one command and returns the resulting screen
 * dump as text. The tests search that dump with Contains, or with AssertInOrder when the order of
 * the parts matters.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Device;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Xunit;

namespace EventApp.Android.Tests
{
    /// <summary>
    /// The Teams tab and the detail screens (info, app info, developer, news, weather, app outdated) through the
    /// device stand-in, on the events "views" (Home, Info and Teams tabs) and "oud" (needs a newer app) written
    /// here beside the backend's own data.
    /// </summary>
    [Collection("device")]
    public class DetailViewTests
    {
        /// <summary>
        /// The theme color '#E23439' in the form the screen dump prints it, with a full alpha byte
        /// in front. It is used to check that the chosen team's standings row is drawn in the theme
        /// color.
        /// </summary>
        const string Primary = "#FFE23439";
        /// <summary>
        /// The 'views' event has DefaultLocale 'nl', so the weather test builds the expected day
        /// name with this culture.
        /// </summary>
        static readonly CultureInfo Dutch = new CultureInfo("nl");

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each test and rewrites
        /// the same files each time. Those writes always produce the same content. previews.json is
        /// parsed, gets the codes 'views' and 'oud' mapped to folders of the same name, and is
        /// written back in place. The other entries stay as they were.
        /// </summary>
        public DetailViewTests(Backend backend)
        {
            var cms = Path.Combine(backend.DataFolder, "cms");
            var previews = JsonNode.Parse(File.ReadAllText(Path.Combine(cms, "previews.json")));
            previews["views"] = "views";
            previews["oud"] = "oud";
            File.WriteAllText(Path.Combine(cms, "previews.json"), previews.ToJsonString());

            // 'oud' asks for MinAppVersion 3 and has only section 0.
            // AppOutdated_WhenTheEventNeedsANewerApp expects this event to be refused, while
            // 'views' with 2 opens normally.
            Write(cms, "oud/Event", "{'MinAppVersion':3,'Title':'Oud','Theme':{'HexPrimaryColor':'#E23439'},'EventSections':[0]}");
            // OrganizerName and ContactEmail feed the app info screen, including the button that
            // mails the event. EventSections 0, 3 and 4 are the three tabs the tests tap.
            Write(cms, "views/Event", "{'MinAppVersion':2,'Title':'Views Fest','DefaultLocale':'nl','OrganizerName':'Test BV'," +
                "'ContactEmail':'mail@test.example','Theme':{'HexPrimaryColor':'#E23439'},'EventSections':[0,3,4]}");
            // IsWeatherEnabled puts the weather item on Home, which is tapped as weatherIcon. The
            // single news item is the one NewsDetail opens by its title.
            Write(cms, "views/EventSectionHome", "{'IsWeatherEnabled':true,'News':[{'Title':'Nieuw podium','Content':'Er is een tweede podium.','Image':'n.png'}]}");
            // Times are built with Day relative to today, so the data never goes stale. The hourly
            // entry is today at 13:00, and the forecast holds today and tomorrow at noon. The
            // weather test expects 23.4 to show as '23 ℃'. It also expects only tomorrow's
            // forecast (max 25) to be listed, not today's (max 30).
            Write(cms, "views/EventWeather", "{'Current':{'Currently':{'PrecipProbability':10,'WindSpeed':12,'Temperature':23.4}," +
                "'Hourly':[{'Temperature':24.1,'DateTime':'" + Day(0, 13) + "','Summary':'Licht bewolkt'}]}," +
                "'Forecast':[{'TemperatureMax':30,'TemperatureMin':20,'DateTime':'" + Day(0, 12) + "'}," +
                "{'TemperatureMax':25,'TemperatureMin':14,'DateTime':'" + Day(1, 12) + "'}]}");
            // One category with one item, which InfoDetail opens by tapping 'Parkeren'.
            Write(cms, "views/EventSectionInfo", "{'Items':[{'Title':'Praktisch','Items':[{'Title':'Parkeren','Content':'P1 bij de ingang.'}]}]}");
            // Poule A results: RED beat BLU 2-1, BLU and GRN drew 0-0, and GRN-RED has no score.
            // That gives RED 3 points, and BLU and GRN 1 point each, with goal differences -1 and
            // 0. The Teams test expects RED first and Blauw Wit in third place. The BLU-GRN match
            // has Pitch 1, which the screen is expected to show as 'Veld 2'.
            Write(cms, "views/EventSectionTeams", "{'Teams':[{'Code':'RED','Name':'De Rode Duivels','Poule':'A'},{'Code':'BLU','Name':'Blauw Wit','Poule':'A'}," +
                "{'Code':'GRN','Name':'Groene Ster','Poule':'A'},{'Code':'YEL','Name':'Geel Zwart','Poule':'B'},{'Code':'PUR','Name':'Paars','Poule':'B'}]," +
                "'Poules':[{'Name':'A','Matches':[" +
                "{'Start':'2030-07-12T10:00:00','End':'2030-07-12T10:30:00','TeamACode':'RED','TeamBCode':'BLU','Pitch':0,'ScoreA':2,'ScoreB':1}," +
                "{'Start':'2030-07-12T11:00:00','End':'2030-07-12T11:30:00','TeamACode':'BLU','TeamBCode':'GRN','Pitch':1,'ScoreA':0,'ScoreB':0}," +
                "{'Start':'2030-07-12T12:00:00','End':'2030-07-12T12:30:00','TeamACode':'GRN','TeamBCode':'RED','Pitch':0}]}," +
                "{'Name':'B','Matches':[{'Start':'2030-07-12T10:00:00','End':'2030-07-12T10:30:00','TeamACode':'YEL','TeamBCode':'PUR','Pitch':2,'ScoreA':3,'ScoreB':0}]}]}");
        }

        /// <summary>
        /// Today's local midnight plus the given days and hours, in the sortable 's' format
        /// (yyyy-MM-ddTHH:mm:ss) with no offset. For example, Day(1, 12) is tomorrow at 12:00:00.
        /// </summary>
        static string Day(int days, int hour)
        {
            return DateTime.Today.AddDays(days).AddHours(hour).ToString("s");
        }

        /// <summary>
        /// Creates the event's subfolder under cms (for example 'views' for 'views/Event') and
        /// writes name + ".json". Every single quote becomes a double quote, so no text in these
        /// literals may contain an apostrophe.
        /// </summary>
        static void Write(string cms, string name, string json)
        {
            Directory.CreateDirectory(Path.Combine(cms, Path.GetDirectoryName(name)));
            File.WriteAllText(Path.Combine(cms, name + ".json"), json.Replace('\'', '"'));
        }

        /// <summary>Opens the event with that preview code on a device with the data folder (a new one by default).</summary>
        static Host Open(string code, out string screen, string dataDir = null)
        {
            // Without dataDir every Host gets a fresh temporary folder, so stored app state such
            // as the chosen team starts empty. Passing the same folder lets a later Host see what
            // an earlier one stored.
            var host = new Host(typeof(Setup).Assembly, dataDir ?? Directory.CreateTempSubdirectory("eventapp-device").FullName);
            host.Start();
            host.Do("tap Preview code");
            host.Do("type previewCode " + code);
            // The screen shown after the code is entered is handed back through screen. This lets
            // a test check where the load landed, such as the outdated screen.
            screen = host.Do("tap buttonEnterCode");
            return host;
        }

        /// <summary>
        /// Takes the first ordinal index of each part and fails if any part is missing. It then
        /// compares the list of indexes with its sorted copy. Only first occurrences count, so
        /// indexes [40, 10] fail against the sorted [10, 40].
        /// </summary>
        static void AssertInOrder(string screen, params string[] parts)
        {
            var at = parts.Select(p => screen.IndexOf(p, StringComparison.Ordinal)).ToList();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
        }

        [Fact]
        public void Teams_NoTeamChosen_ChooseAFilteredTeam_ShowsItsPouleMatchesAndStandings_KeptAfterRestart()
        {
            // Both Hosts in this test share this folder, which is how the chosen team is checked
            // after a restart.
            var dataDir = Directory.CreateTempSubdirectory("eventapp-device").FullName;
            using (var host = Open("views", out _, dataDir))
            {
                var none = host.Do("tap Teams");
                AssertInOrder(none, "TextView \"Jouw team\"", "TextView \"Kies een team\"", "TextView \"Kies je team om de wedstrijden en de stand te volgen.\"");

                var select = host.Do("tap Kies een team");
                Assert.Contains("[SelectTeamView]", select);
                // The selection list is expected sorted by name, not in the order the teams appear
                // in the JSON.
                AssertInOrder(select, "\"Blauw Wit\"", "\"De Rode Duivels\"", "\"Geel Zwart\"", "\"Groene Ster\"", "\"Paars\"");
                // The query is typed in capitals, and 'Blauw Wit' is still expected, so the filter
                // must ignore case.
                var filtered = host.Do("type teamQuery BLAUW");
                Assert.Contains("TextView \"Blauw Wit\"", filtered);
                Assert.DoesNotContain("De Rode Duivels", filtered);

                var team = host.Do("tap Blauw Wit");
                Assert.Contains("TabView \"Teams\" selected", team);
                // Matches are shown from Blauw Wit's side. The 2-1 loss to RED reads 'Uitslag: 1 -
                // 2' with its own color. The GRN match shows its time, 'Veld 2' and 0 - 0.
                AssertInOrder(team, "\"Blauw Wit\"", "\"Poule: A\"", "\"Bekijk de stand\"", "\"Wedstrijden\"",
                    "\"De Rode Duivels\"", "\"Uitslag: 1 - 2\" color=#FFEB2E2E", "\"Groene Ster\"", "\"Vrijdag 11:00 - 11:30\"", "\"Veld 2\"", "\"Uitslag: 0 - 0\"");
                // Only the matches of the team's poule are listed, so a poule B team must not
                // appear.
                Assert.DoesNotContain("Geel Zwart", team);
                Assert.DoesNotContain("Kies een team", team);

                var standings = host.Do("tap Bekijk de stand");
                Assert.Contains("Toolbar #toolbar \"Stand\" up", standings);
                // Other rows are black, and the chosen team's row, ranked 3, uses Primary.
                AssertInOrder(standings, "\"1\" color=#FF000000", "\"De Rode Duivels\" color=#FF000000", "\"Groene Ster\" color=#FF000000",
                    "\"3\" color=" + Primary, "\"Blauw Wit\" color=" + Primary);
                Assert.DoesNotContain("Paars", standings);
            }

            // A new Host on the same data folder must show the stored team's poule straight away
            // on the Teams tab.
            using (var host = Open("views", out _, dataDir))
                Assert.Contains("TextView \"Poule: A\"", host.Do("tap Teams"));
        }

        [Fact]
        public void InfoDetail_ShowsTheItem()
        {
            using (var host = Open("views", out _))
            {
                host.Do("tap Info");
                // The item opens from the Info tab by its title, and the toolbar carries the
                // section name with an up arrow.
                var detail = host.Do("tap Parkeren");
                Assert.Contains("[InfoDetailView]", detail);
                AssertInOrder(detail, "Toolbar #toolbar \"Informatie\" up", "TextView \"Parkeren\"", "TextView \"P1 bij de ingang.\"");
            }
        }

        [Fact]
        public void AppInfo_MailsTheDeveloperAndTheEvent_AndAlertsWhenNoMailAppIsThere()
        {
            using (var host = Open("views", out _))
            {
                host.Do("tap Info");
                var info = host.Do("tap Algemeen");
                AssertInOrder(info, "Toolbar #toolbar \"Over deze app\" up", "FenvoLia-versie 1.1.0", "Button #buttonMailDeveloper",
                    "TextView \"Deze app is gemaakt in opdracht van Test BV.\"", "Button #buttonMailEvent \"Mail Test BV\"");

                var developer = host.Do("tap buttonMailDeveloper");
                // The developer mail is a SEND intent with a fixed address and the subject
                // Support. Its text must also name the event.
                Assert.Contains("intent: android.intent.action.SEND android.intent.extra.EMAIL=info@appdeveloper.example android.intent.extra.SUBJECT=Support", developer);
                Assert.Contains("Evenement: Views Fest", developer);
                Assert.Contains("intent: android.intent.action.SEND android.intent.extra.EMAIL=mail@test.example", host.Do("tap buttonMailEvent"));

                // From here on the email task resolves to NoMailApp, so both buttons must show an
                // alert instead of firing an intent. Tapping OK must leave no dialog on screen.
                Mvx.RegisterSingleton<IMvxComposeEmailTaskEx>(new NoMailApp());
                foreach (var button in new[] { "buttonMailDeveloper", "buttonMailEvent" })
                {
                    var alert = host.Do("tap " + button);
                    Assert.Contains("TextView \"Er is geen e-mailapp ingesteld op dit toestel.\"", alert);
                    Assert.DoesNotContain("intent:", alert);
                    Assert.DoesNotContain("[dialog", host.Do("tap OK"));
                }
            }

            // An event without a contact address gets no button to mail it.
            using (var host = Open("demopreview", out _))
            {
                host.Do("tap Info");
                var info = host.Do("tap Algemeen");
                Assert.Contains("Button #buttonMailDeveloper", info);
                Assert.DoesNotContain("buttonMailEvent", info);
            }
        }

        /// <summary>
        /// Reports that mail cannot be sent, which is the case the alert above handles.
        /// </summary>
        class NoMailApp : IMvxComposeEmailTaskEx
        {
            public bool CanSendEmail => false;
        }

        [Fact]
        public void Developer_ShowsItsTexts()
        {
            using (var host = Open("views", out _))
            {
                host.Do("tap Info");
                // The developer text names the event title from the 'views' data.
                AssertInOrder(host.Do("tap Ontwikkelaar"), "[DeveloperView]", "Toolbar #toolbar \"Ontwikkelaar\" up",
                    "TextView \"De app van Views Fest is gebouwd op het FenvoLia-platform.\"", "TextView \"Vragen over de app?");
            }
        }

        [Fact]
        public void NewsDetail_FromHome_ShowsImageTitleAndContent()
        {
            using (var host = Open("views", out _))
                AssertInOrder(host.Do("tap Nieuw podium"), "[NewsDetailView]", "Toolbar #toolbar \"Nieuws\" up",
                    "MvxImageView image=n.png", "TextView \"Nieuw podium\"", "TextView \"Er is een tweede podium.\"");
        }

        [Fact]
        public void Weather_FromHome_ShowsNowHourlyForecastAndCredit()
        {
            using (var host = Open("views", out _))
            {
                // The weather screen is opened from the Home item, not from a tab.
                var weather = host.Do("tap weatherIcon");
                // The Dutch day name is lowercase, so the expected text capitalizes its first
                // letter to match the screen.
                var tomorrow = DateTime.Today.AddDays(1).ToString("dddd", Dutch);
                AssertInOrder(weather, "[WeatherView]", "Toolbar #toolbar \"Weer\" up", "TextView \"Nu\"", "TextView \"Nu | 23 ℃ \"",
                    "TextView \"Kans op neerslag 10% | wind 12 km/u\"", "TextView \"Per uur\"", "TextView \"13:00 | 24 ℃ \"", "TextView \"Licht bewolkt\"",
                    "TextView \"Verwachting\"", "TextView \"" + char.ToUpper(tomorrow[0]) + tomorrow.Substring(1) + "\"", "TextView \"Max: 25 ℃  | Min: 14\"",
                    "TextView \"Powered by Dark Sky\"");
                // Today's forecast (max 30) must not be listed, only the days after today.
                Assert.DoesNotContain("Max: 30", weather);
            }
        }

        [Fact]
        public void AppOutdated_WhenTheEventNeedsANewerApp()
        {
            // Open hands back the first screen after the code, which here must be the outdated
            // screen.
            using (var host = Open("oud", out var screen))
            {
                AssertInOrder(screen, "[AppOutdatedView]", "Toolbar #toolbar \"Update nodig\"",
                    "TextView \"Deze versie van de app is verouderd. Werk de app bij om dit evenement te bekijken.\"");
                // The second line of the dump is the toolbar line. It must lack 'up', so this
                // screen offers no way back up.
                Assert.DoesNotContain("up", screen.Split('\n')[1]);
                // Back must leave no activity at all, so nothing sits below the outdated screen.
                Assert.StartsWith("(no activity)", host.Do("back"));
            }
        }
    }
}
