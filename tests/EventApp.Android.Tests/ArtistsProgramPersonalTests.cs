/*
 * Checks the Artists and Program tabs, their detail screens, the block programme and Personal
 * against event files that the constructor writes into the backend's data folder. Each test opens
 * the event through Start, using the instance's own device folder. That folder is kept, so a
 * second Start sees what the first one stored. Screen text is checked with Assert.Contains, and
 * with AssertInOrder where the order of lines matters.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Device;
using Xunit;

namespace EventApp.Android.Tests
{
    /// <summary>
    /// The Artists and Program tabs, their detail screens, the block programme and the Personal screen, driven
    /// through the device stand-in against the backend stand-in, on the event "views" (preview code "views").
    /// </summary>
    [Collection("device")]
    public class ArtistsProgramPersonalTests
    {
        readonly Backend _backend;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own device folder, which
        /// every Start within that test reuses.
        /// </summary>
        readonly string _device = Directory.CreateTempSubdirectory("eventapp-views").FullName;

        public ArtistsProgramPersonalTests(Backend backend)
        {
            _backend = backend;
            // Adds the preview code "views" to the backend's previews.json and keeps the codes
            // already there.
            var previews = Path.Combine(backend.DataFolder, "cms", "previews.json");
            var codes = JsonNode.Parse(File.ReadAllText(previews));
            codes["views"] = "views";
            File.WriteAllText(previews, codes.ToJsonString());
            // Sets two event sections and the primary colour #E23439, which the Program test
            // expects back as #FFE23439 on a checked favourite.
            Write("Event", "{'MinAppVersion':2,'Title':'Testfestival','DefaultLocale':'nl','Theme':{'HexPrimaryColor':'#E23439'},'EventSections':[1,2]}");
            // Only De Nachtzwaluwen has an image and links: a LinkType 0 with a Url and a LinkType
            // 1 with a PayLoad. The detail test expects these to open as the Website and Facebook
            // links.
            Write("EventSectionArtists", "{'Items':[{'Id':1,'Title':'De Nachtzwaluwen','Description':'Popband.','Image':'a1.png'," +
                "'Links':[{'LinkType':0,'Url':'http://site/nz'},{'LinkType':1,'PayLoad':'nachtzwaluwen'}]}," +
                "{'Id':2,'Title':'Kees Kraan','Description':'Zanger.','Links':[]}]}");
            // The second day is a Monday: its day name holds letters that are date format characters.
            Write("EventSectionProgram", "{'IsBlockProgramVisible':true,'Items':[" +
                "{'Id':10,'Title':'Opening','Description':'Welkom.','Start':'2030-07-12T14:00:00','End':'2030-07-12T14:30:00','Location':{'Id':1,'Name':'Hoofdpodium'}}," +
                "{'Id':11,'Title':'Nachtconcert','Start':'2030-07-12T22:00:00','End':'2030-07-13T00:30:00','Location':{'Id':1,'Name':'Hoofdpodium'},'ArtistId':1}," +
                "{'Id':12,'Title':'Kees Kraan live','Start':'2030-07-15T16:00:00','End':'2030-07-15T17:00:00','Location':{'Id':2,'Name':'Tent'},'ArtistId':2}]}");
            // Removed so that Personal first shows its empty text; File.Delete does not throw when
            // the file is already gone. The Personal test writes this file again later.
            File.Delete(Path.Combine(backend.DataFolder, "cms", "views", "EventNotifications.json"));
        }

        void Write(string name, string json)
        {
            // Every file goes under cms/views in the backend's data folder, and the folder is
            // created first in case it is missing.
            var path = Path.Combine(_backend.DataFolder, "cms", "views", name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The JSON is written with single quotes in the test source and turned into double
            // quotes here, so a value must not contain an apostrophe.
            File.WriteAllText(path, json.Replace('\'', '"'));
        }

        /// <summary>Starts the app on the device's data folder (kept between starts) and opens the event.</summary>
        Host Start(out string main)
        {
            var host = new Host(typeof(Setup).Assembly, _device);
            host.Start();
            host.Do("tap Preview code");
            host.Do("type previewCode views");
            main = host.Do("tap buttonEnterCode");
            Assert.Contains("[MainView]", main);
            return host;
        }

        /// <summary>
        /// Each line is searched from the end of the previous match, using ordinal comparison, so
        /// the lines must appear in the given order without overlapping. On failure the message
        /// gives the search position, the missing line and the whole screen.
        /// </summary>
        static void AssertInOrder(string screen, params string[] lines)
        {
            var at = 0;
            foreach (var line in lines)
            {
                var next = screen.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(next >= 0, "missing after position " + at + ": " + line + "\n" + screen);
                at = next + line.Length;
            }
        }

        [Fact]
        public void Artists_ListAndSearch()
        {
            using (var host = Start(out var main))
            {
                Assert.Contains("TabView \"Artiesten\" selected", main);
                Assert.Contains("Toolbar #toolbar \"Artiesten\"", main);
                // The "\\n" in the expected strings matches a backslash followed by n in the
                // screen text, which is how line breaks appear there. De Nachtzwaluwen shows
                // Nachtconcert's day and times because that item has ArtistId 1.
                AssertInOrder(main, "TextView \"De Nachtzwaluwen\"", "TextView \"vrijdag 12 juli 2030\\n22:00 - 00:30\\n",
                    "CheckBox #favorite unchecked", "TextView \"Kees Kraan\"", "\\n\\nZanger.\"");

                // The search ignores case: "KRAAN" finds Kees Kraan, and an empty search brings
                // the full list back.
                var found = host.Do("type search KRAAN");
                Assert.Contains("TextView \"Kees Kraan\"", found);
                Assert.DoesNotContain("De Nachtzwaluwen", found);
                Assert.Contains("TextView \"De Nachtzwaluwen\"", host.Do("type search "));
            }
        }

        [Fact]
        public void Artists_FavouriteOnAndOff_IsKeptAfterARestart()
        {
            // The first "tap favorite" hits the first checkbox, which belongs to De Nachtzwaluwen.
            using (var host = Start(out _))
                AssertInOrder(host.Do("tap favorite"), "De Nachtzwaluwen", "CheckBox #favorite checked", "Kees Kraan", "CheckBox #favorite unchecked");
            using (var host = Start(out var main))
            {
                AssertInOrder(main, "De Nachtzwaluwen", "CheckBox #favorite checked", "Kees Kraan", "CheckBox #favorite unchecked");
                // "unchecked" is removed first so its letters cannot match "checked"; the assert
                // therefore means no checkbox is checked.
                Assert.DoesNotContain("checked", host.Do("tap favorite").Replace("unchecked", ""));
            }
            // A third start checks that switching the favourite off was kept too.
            using (var host = Start(out var main))
                Assert.DoesNotContain("checked", main.Replace("unchecked", ""));
        }

        [Fact]
        public void ArtistDetail_ShowsTheArtist_AndItsLinksOpen()
        {
            using (var host = Start(out _))
            {
                var detail = host.Do("tap De Nachtzwaluwen");
                Assert.Contains("[ArtistDetailView]", detail);
                AssertInOrder(detail, "Toolbar #toolbar \"Artiest\" up", "MvxImageView image=a1.png", "TextView \"De Nachtzwaluwen\"",
                    "TextView \"vrijdag 12 juli 2030\\n22:00 - 00:30\\nLocatie: Hoofdpodium\\n\\nPopband.\"", "TextView \"Website\"", "TextView \"Facebook\"");
                // The LinkType 0 Url opens as it is, while the LinkType 1 PayLoad opens as a
                // facebook.com address.
                Assert.Contains("intent: android.intent.action.VIEW http://site/nz", host.Do("tap Website"));
                Assert.Contains("intent: android.intent.action.VIEW https://www.facebook.com/nachtzwaluwen", host.Do("tap Facebook"));
                Assert.Contains("[MainView]", host.Do("back"));
            }
        }

        [Fact]
        public void Program_ListGroupedByDay_SearchAndFavourite()
        {
            using (var host = Start(out _))
            {
                var program = host.Do("tap Programma");
                Assert.Contains("Toolbar #toolbar \"Programma\"", program);
                // Each day is a header in capitals followed by its items, and the block-programme
                // button comes before them.
                AssertInOrder(program, "Button #buttonBlockProgram", "TextView \"VRIJDAG 12 JULI 2030\"", "TextView \"Opening\"",
                    "TextView \"14:00 - 14:30\\nLocatie: Hoofdpodium\"", "TextView \"Nachtconcert\"",
                    "TextView \"MAANDAG 15 JULI 2030\"", "TextView \"Kees Kraan live\"", "TextView \"16:00 - 17:00\\nLocatie: Tent\"");

                // "tent" matches Kees Kraan live only through its location, so only the Monday
                // header is left.
                var found = host.Do("type search tent");
                AssertInOrder(found, "MAANDAG 15 JULI 2030", "Kees Kraan live");
                Assert.DoesNotContain("VRIJDAG", found);
                // Clearing the search restores all items before the favourite tap.
                host.Do("type search ");

                // The checked box takes the event colour #E23439 with full alpha added.
                AssertInOrder(host.Do("tap favorite"), "Opening", "CheckBox #favorite checked color=#FFE23439", "Nachtconcert", "CheckBox #favorite unchecked");
            }
        }

        [Fact]
        public void ProgramDetail_AndTheArtistOfAnItem()
        {
            using (var host = Start(out _))
            {
                host.Do("tap Programma");
                // Opening has no ArtistId, so its own detail opens. Nachtconcert has ArtistId 1
                // and opens that artist instead.
                var detail = host.Do("tap Opening");
                Assert.Contains("[ProgramDetailView]", detail);
                Assert.Contains("TextView \"vrijdag 12 juli 2030\\n14:00 - 14:30\\nLocatie: Hoofdpodium\\n\\nWelkom.\"", detail);
                host.Do("back");

                var artist = host.Do("tap Nachtconcert");
                Assert.Contains("[ArtistDetailView]", artist);
                AssertInOrder(artist, "TextView \"De Nachtzwaluwen\"", "TextView \"Popband.\"", "TextView \"Website\"");
            }
        }

        [Fact]
        public void BlockProgram_SwitchesDays_AndABlockOpensItsItem()
        {
            using (var host = Start(out _))
            {
                host.Do("tap Programma");
                // Friday is the selected day, so its button is disabled. The hour labels run past
                // midnight to 01:00 because Nachtconcert ends at 00:30.
                var friday = host.Do("tap buttonBlockProgram");
                Assert.Contains("[ProgramBlockView]", friday);
                AssertInOrder(friday, "Toolbar #toolbar \"Blokschema\"", "Button \"VRIJDAG\" disabled", "Button \"MAANDAG\"",
                    "TextView \"14:00\"", "TextView \"23:00\"", "TextView \"00:00\"", "TextView \"01:00\"",
                    "TextView \"Hoofdpodium\"", "Button \"14:00 Opening\"", "Button \"22:00 Nachtconcert\"");

                // After the switch Monday's button is disabled, Friday's items are gone, and only
                // the 16:00 to 17:00 hours remain.
                var monday = host.Do("tap MAANDAG");
                AssertInOrder(monday, "Button \"VRIJDAG\"", "Button \"MAANDAG\" disabled", "TextView \"16:00\"", "TextView \"17:00\"",
                    "TextView \"Tent\"", "Button \"16:00 Kees Kraan live\"");
                Assert.DoesNotContain("Opening", monday);

                // A block whose item has an ArtistId opens that artist; Opening's block opens the
                // programme detail.
                AssertInOrder(host.Do("tap 16:00 Kees Kraan live"), "[ArtistDetailView]", "TextView \"Kees Kraan\"");
                host.Do("back");
                host.Do("tap VRIJDAG");
                Assert.Contains("[ProgramDetailView]", host.Do("tap 14:00 Opening"));
            }
        }

        [Fact]
        public void Personal_ShowsNotificationsAndFavourites_OrTheirFallbackTexts()
        {
            using (var host = Start(out _))
            {
                host.Do("tap Programma");
                // Nothing is a favourite yet and EventNotifications.json was removed, so every
                // section shows its fallback text.
                var empty = host.Do("menu Personal");
                AssertInOrder(empty, "[PersonalView]", "Toolbar #toolbar \"Persoonlijk\" up", "TextView \"Meldingen\"", "TextView \"Er zijn nog geen meldingen.\"",
                    "TextView \"Favoriete artiesten\"", "TextView \"Je hebt nog geen favorieten.\"",
                    "TextView \"Favoriete programmaonderdelen\"", "TextView \"Je hebt nog geen favorieten.\"");
                host.Do("back");

                // Written while the app runs; opening Personal again must show the notification,
                // with its date as day-month-year and time.
                Write("EventNotifications", "[{'Id':1,'ShortMessage':'Deuren open','Message':'De deuren zijn open, welkom!','DateTime':'2025-03-01T10:00:00'}]");
                // Going back from Personal returns to the Program tab, so this tap marks Opening;
                // the next tap marks De Nachtzwaluwen on Artists.
                host.Do("tap favorite");
                host.Do("tap Artiesten");
                host.Do("tap favorite");
                var personal = host.Do("menu Personal");
                AssertInOrder(personal, "TextView \"Meldingen\"", "TextView \"Deuren open\"", "TextView \"01-03-2025 10:00:00\"",
                    "TextView \"Favoriete artiesten\"", "TextView \"De Nachtzwaluwen\"", "TextView \"Favoriete programmaonderdelen\"", "TextView \"Opening\"");
                Assert.DoesNotContain("nog geen", personal);

                // Tapping a notification shows its full message in a dialog.
                AssertInOrder(host.Do("tap Deuren open"), "[dialog]", "TextView \"De deuren zijn open, welkom!\"");
                host.Do("tap OK");
                Assert.Contains("[ArtistDetailView]", host.Do("tap De Nachtzwaluwen"));
                host.Do("back");
                Assert.Contains("[ProgramDetailView]", host.Do("tap Opening"));
            }
        }
    }
}
