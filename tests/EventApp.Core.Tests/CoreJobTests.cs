/*
 * Runs the core view models against the shared Backend. Each test builds a fresh TestApp, so the
 * container, the fakes and the database folder start over. Most tests call LoadEventAsync first to
 * set the current event. They then load a view model, await its loading method, and follow each
 * command by waiting on the Presenter and loading the requested view model. Two tests change the
 * server: one stops it and restarts it in finally, the other writes the 'edit' event's file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.Lib.ViewModels;
using EventApp.Core.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xunit;

namespace EventApp.Core.Tests
{
    /// <summary>Each job of the core as the app joins it, against the backend stand-in.</summary>
    [Collection("core")]
    public class CoreJobTests
    {
        readonly Backend _backend;

        public CoreJobTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task PreviewCode_OpensTheEventOrSaysTheCodeIsInvalid()
        {
            var app = new TestApp();
            // Starting the app must produce exactly one request, the intro screen.
            Mvx.Resolve<IMvxAppStart>().Start();
            var start = Assert.Single(app.Presenter.Requests);
            Assert.Equal(typeof(IntroViewModel), start.ViewModelType);

            // The demo command leads to the preview code screen. PreviewCodeCheck then hands on
            // 'demo' as EventCode.
            app.Load<IntroViewModel>(start).DemoCommand.Execute();
            var preview = app.Load<PreviewCodeViewModel>(await app.ShownAsync<PreviewCodeViewModel>());
            preview.PreviewCodeCheck();
            Assert.Equal("demo", (await app.ShownAsync<LoadEventViewModel>()).ParameterValues["EventCode"]);

            // A wrong code and an empty one must both give the invalid-code alert. Clearing the
            // dialogs first makes each wait see its own alert.
            foreach (var code in new[] { "wrong", "" })
            {
                app.Dialogs.Clear();
                preview.PreviewCode = code;
                preview.PreviewCodeCommand.Execute();
                await TestApp.Until(() => app.Dialogs.Shown.Contains("Alert: Deze code is niet geldig."));
            }
            // Only the earlier demo load exists, so an invalid code never starts a load.
            Assert.Single(app.Presenter.Requests, r => r.ViewModelType == typeof(LoadEventViewModel));
        }

        [Fact]
        public async Task LoadEvent_OpensMainOrAsksForAnUpdateOrGivesUp()
        {
            var app = new TestApp();
            // Main is built from the request LoadEventAsync waited for, and its tab titles come
            // from the demo event's sections.
            var main = app.Load<MainViewModel>(await app.LoadEventAsync("demo"));
            Assert.Equal("Testfestival", main.Title);
            Assert.Equal(new[] { "Home", "Artiesten", "Programma", "Info", "Teams" }, main.SubViewModelTitles);
            Assert.Contains("Loading: Evenement laden...", app.Dialogs.Shown);

            // A separate TestApp shows that 'old' leads to the outdated screen instead of Main.
            Assert.Equal(typeof(AppOutdatedViewModel), (await new TestApp().LoadEventAsync("old")).ViewModelType);

            var failed = new TestApp();
            var load = failed.Load<LoadEventViewModel>("EventCode", "missing");
            // An unknown code opens no new screen. The wait is therefore on the load view model
            // closing itself, and the alert is checked after that.
            await TestApp.Until(() => failed.Presenter.Closed.Contains(load));
            Assert.Contains("Alert: Het evenement kon niet worden geladen.", failed.Dialogs.Shown);
        }

        [Fact]
        public async Task EventAndHome_ComeFromTheCache_WhenTheServerIsDown()
        {
            var app = new TestApp();
            // Loading the event and Home while the server is up fills the cache that the offline
            // calls below read.
            await app.LoadEventAsync("demo");
            await app.Load<HomeViewModel>().LoadDataIfNeededAsync();
            // With the server stopped every request fails. finally starts it again on the same
            // port, because the other tests need it.
            await _backend.StopAsync();
            try
            {
                var cached = await Mvx.Resolve<IFenvoLiaService>().GetEventAsync("demo", true);
                Assert.Equal("Testfestival", cached.Item1.Title);
                Assert.Equal(226, cached.Item1.Theme.PrimaryColor.R);

                var home = app.Load<HomeViewModel>();
                await home.LoadDataIfNeededAsync();
                Assert.Equal("b.png", Assert.IsType<HomeHeader>(home.Items[0]).BannerUri);
                Assert.Equal(8, home.Items.Count);
                // The cached items stay in place, but a refresh reports UpdateFailed.
                Assert.Equal(RefreshResult.UpdateFailed, await home.RefreshAsync());
            }
            finally
            {
                await _backend.StartAsync();
            }
        }

        [Fact]
        public async Task Home_ListsHeaderCountDownWeatherNewsAndTweets()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var home = app.Load<HomeViewModel>();
            await home.LoadDataIfNeededAsync();

            // Spacers sit between the blocks, which puts weather at index 3, news at 5 and the
            // tweet at 7. Those are the indexes clicked below.
            Assert.Equal(new[] { typeof(HomeHeader), typeof(HomeCountDown), typeof(Spacer), typeof(WeatherCurrentItem), typeof(Spacer),
                                 typeof(EventNews), typeof(Spacer), typeof(Tweet) }, home.Items.Select(i => i.GetType()));
            Assert.Equal("Nog even wachten op Testfestival", home.CountDown.Title);
            home.CountDown.Update();
            // Update computes the text from the current time, so the pattern leaves minutes and
            // seconds open.
            Assert.Matches(@"^9 dagen 23 uur \d\d min \d\d sec$", home.CountDown.CountDownText);
            Assert.Equal("Kans op neerslag 10% | wind 12 km/u", ((WeatherCurrentItem)home.Items[3]).FormattedSummary);

            home.ItemClickCommand.Execute(home.Items[5]);
            Assert.Equal("Tijden bekend", app.Load<NewsDetailViewModel>(await app.ShownAsync<NewsDetailViewModel>()).News.Title);
            // A tweet click goes to INativeService.HandleTweet, which Native records, instead of
            // opening a screen.
            home.ItemClickCommand.Execute(home.Items[7]);
            Assert.Equal("Bijna!", Assert.Single(app.Native.Tweets).Text);
            home.ItemClickCommand.Execute(home.Items[3]);
            var weather = app.Load<WeatherViewModel>(await app.ShownAsync<WeatherViewModel>());
            // The weather groups are filled asynchronously, so this waits until Items is not null.
            await TestApp.Until(() => weather.Items);
            Assert.Equal(new[] { "Nu", "Per uur", "Verwachting", "" }, weather.Items.Select(g => g.Key));
        }

        [Fact]
        public async Task Info_GroupsTheCategoriesAndAboutThisApp()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var info = app.Load<InfoViewModel>();
            await info.LoadDataIfNeeded();

            // Category names are expected in capitals, and the app adds its own 'OVER DEZE APP'
            // group after the event's categories.
            Assert.Equal(new[] { "PRAKTISCH", "OVER DEZE APP" }, info.Items.Select(g => g.Key));
            var items = info.Items.SelectMany(g => g).Cast<InfoItem>().ToList();
            Assert.Equal(new[] { "Parkeren", "Algemeen", "Ontwikkelaar" }, items.Select(i => i.Title));
            items[0].ClickCommand.Execute();
            Assert.Equal("P1 bij de ingang.", app.Load<InfoDetailViewModel>(await app.ShownAsync<InfoDetailViewModel>()).InfoItem.Content);
            // The second item opens app info, whose top text must contain the version line.
            items[1].ClickCommand.Execute();
            Assert.Contains("FenvoLia-versie 1.1.0", app.Load<AppInfoViewModel>(await app.ShownAsync<AppInfoViewModel>()).TextTop);
        }

        [Fact]
        public async Task Artists_SearchAndKeepFavouritesInTheDatabase()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var artists = app.Load<ArtistsViewModel>();
            await artists.LoadDataIfNeededAsync();
            artists.SearchQuery = "KEES";
            // The uppercase query must still match exactly one artist, which is then made a
            // favourite.
            await artists.LoadItems();
            ((ArtistViewModel)Assert.Single(artists.Items)).FavoriteCommand.Execute();

            // A new view model reads favourites back from the database, so the one set above shows
            // as true on the second item.
            var again = app.Load<ArtistsViewModel>();
            await again.LoadDataIfNeededAsync();
            Assert.Equal(new[] { false, true }, again.Items.Cast<ArtistViewModel>().Select(a => a.IsFavorite));
            ((ArtistViewModel)again.Items[1]).FavoriteCommand.Execute();
            // Favouriting again removes it, which the third load must reflect.
            var third = app.Load<ArtistsViewModel>();
            await third.LoadDataIfNeededAsync();
            Assert.DoesNotContain(third.Items.Cast<ArtistViewModel>(), a => a.IsFavorite);

            // The second view model's items are still usable after the later loads, and the first
            // artist's detail shows its location and two links.
            again.ItemClickCommand.Execute(again.Items[0]);
            var detail = app.Load<ArtistDetailViewModel>(await app.ShownAsync<ArtistDetailViewModel>());
            Assert.Contains("Locatie: Tent", ((ArtistViewModel)detail.Items[1]).DetailText);
            Assert.Equal(new[] { "Website", "Facebook" }, detail.Items.OfType<LinkViewModel>().Select(l => l.Link.Title));
        }

        [Fact]
        public async Task Program_GroupsByDay_AndTheBlockProgramRunsPastMidnight()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var program = app.Load<ProgramViewModel>();
            await program.LoadDataIfNeededAsync();
            Assert.Equal(new[] { "ZONDAG 14 JULI 2030", "MAANDAG 15 JULI 2030" }, program.GroupedItems.Select(g => g.Key));
            Assert.Equal(new[] { 2, 1 }, program.GroupedItems.Select(g => g.Count()));
            program.ItemClickCommand.Execute(program.Items[0]);
            var detail = app.Load<ProgramDetailViewModel>(await app.ShownAsync<ProgramDetailViewModel>());
            Assert.Equal("Opening", detail.ProgramItemViewModel.EventProgramItem.Title);

            var block = app.Load<ProgramBlockViewModel>();
            Assert.True(await block.LoadAsync());
            Assert.True(block.HasMultipleDays);
            Assert.Equal(new[] { "Podium", "Tent" }, block.Locations.Select(l => l.Name));
            // The hours run 14 through 23 and then 0 and 1. A program that passes midnight must
            // keep its hours in time order, not sort 0 and 1 first.
            Assert.Equal(Enumerable.Range(14, 10).Concat(new[] { 0, 1 }), block.TimeBlocks);
            block.HandleBlockClick(1);
            var artist = app.Load<ArtistDetailViewModel>(await app.ShownAsync<ArtistDetailViewModel>());
            Assert.Equal("De Nachtzwaluwen", artist.Artist.Title);
        }

        [Fact]
        public async Task Program_LoadsWhenTheFavouritesQueryFails()
        {
            // Without LoadEvent the database gets no tables, so the favourites query fails.
            var app = new TestApp();
            // The event is set directly, without LoadEventAsync, so the program has data but the
            // database has no tables.
            Mvx.Resolve<IEventService>().Event = (await Mvx.Resolve<IFenvoLiaService>().GetEventAsync("demo", false)).Item1;
            var program = app.Load<ProgramViewModel>();
            await program.LoadDataIfNeededAsync();
            // Every item still loads, with the failed favourites query giving false for all of
            // them.
            Assert.Equal(new[] { false, false, false }, program.Items.Cast<ProgramItemViewModel>().Select(p => p.IsFavorite));
        }

        [Fact]
        public async Task Database_IsOpenedOnceForAllCalls()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var artists = app.Load<ArtistsViewModel>();
            await artists.LoadDataIfNeededAsync();
            // Four toggles and a reload make several database calls, and each must reuse the same
            // connection.
            for (var i = 0; i < 4; i++)
                ((ArtistViewModel)artists.Items[0]).FavoriteCommand.Execute();
            await artists.LoadItems();
            var db = Path.Combine(app.Native.DataFolderPath, "fenvolia.db");
            // The process's open files: each connection keeps the database file open.
            Assert.Single(Directory.GetFiles("/proc/self/fd"), fd =>
            {
                // LinkTarget resolves the descriptor's symlink. A descriptor that closed or cannot
                // be read counts as no match.
                try { return new FileInfo(fd).LinkTarget == db; }
                catch (IOException) { return false; }
            });
        }

        [Fact]
        public async Task Teams_PickATeam_ThenItsMatchesAndTheStanding()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var teams = app.Load<TeamsViewModel>();
            await teams.LoadDataIfNeededAsync();
            // With no team chosen, the only group holds a DummyTeam placeholder whose click opens
            // team selection.
            teams.ItemClickCommand.Execute(teams.GroupedItems.Single().OfType<DummyTeam>().Single());
            var select = app.Load<SelectTeamViewModel>(await app.ShownAsync<SelectTeamViewModel>());
            // The selection is expected sorted by name, and index 2 picks 'Rood'.
            Assert.Equal(new[] { "Blauw", "Groen", "Rood" }, select.Items.Select(t => t.Name));
            select.ItemClickCommand.Execute(select.Items[2]);

            // Choosing a team regroups the tab asynchronously into the team group and its matches.
            await TestApp.Until(() => teams.GroupedItems.Count == 2);
            var matches = teams.GroupedItems[1].Cast<MatchViewModel>().ToList();
            Assert.Equal(new[] { "Blauw", "Groen" }, matches.Select(m => m.Opponent));
            Assert.Equal(new[] { "Uitslag: 3 - 1", "Nog geen score bekend" }, matches.Select(m => m.Score));
            teams.ItemClickCommand.Execute(teams.GroupedItems[0].OfType<DummyStandings>().Single());
            var standings = app.Load<TeamStandingsViewModel>(await app.ShownAsync<TeamStandingsViewModel>());
            Assert.Equal(new[] { "Rood", "Blauw", "Groen" }, standings.Items.Select(s => s.Name));
            // The chosen team leads the standings, and its row color must carry the theme's red
            // byte.
            Assert.Equal(226, standings.Items[0].TextColor.R);

            // A new view model must restore the chosen team from storage.
            var again = app.Load<TeamsViewModel>();
            await again.LoadDataIfNeededAsync();
            Assert.Equal("Rood", again.Team.Name);
        }

        [Fact]
        public async Task Personal_ShowsNotificationsAndFavourites()
        {
            var app = new TestApp();
            await app.LoadEventAsync("demo");
            var artists = app.Load<ArtistsViewModel>();
            await artists.LoadDataIfNeededAsync();
            ((ArtistViewModel)artists.Items[0]).FavoriteCommand.Execute();
            var program = app.Load<ProgramViewModel>();
            await program.LoadDataIfNeededAsync();
            ((ProgramItemViewModel)program.Items[0]).FavoriteCommand.Execute();

            var personal = app.Load<PersonalViewModel>();
            // The personal groups fill asynchronously, so this waits until GroupedItems is not
            // null.
            await TestApp.Until(() => personal.GroupedItems);
            Assert.Equal(new[] { "Meldingen", "Favoriete artiesten", "Favoriete programmaonderdelen" }, personal.GroupedItems.Select(g => g.Key));
            Assert.Equal("De Nachtzwaluwen", ((FavoriteViewModel)personal.GroupedItems[1].Single()).Text);
            Assert.Equal("Opening", ((FavoriteViewModel)personal.GroupedItems[2].Single()).Text);
            // A notification click shows its text as an alert, while a favourite program item
            // opens its detail screen.
            personal.ItemClickCommand.Execute(personal.GroupedItems[0].Single());
            Assert.Contains("Alert: De deuren zijn open.", app.Dialogs.Shown);
            personal.ItemClickCommand.Execute(personal.GroupedItems[2].Single());
            await app.ShownAsync<ProgramDetailViewModel>();
        }

        [Fact]
        public async Task Refresh_IsUnchangedWhileTheServerAnswersNotModified_AndChangedAfterAnEdit()
        {
            var app = new TestApp();
            await app.LoadEventAsync("edit");
            var artists = app.Load<ArtistsViewModel>();
            await artists.LoadDataIfNeededAsync();
            // Nothing has changed on the server yet, so the first refresh must report no changes.
            Assert.Equal(RefreshResult.UpdatedNoChanges, await artists.RefreshAsync());
            Assert.Single(artists.Items);

            // Adding a second artist to the event's file must make the next refresh report changes
            // and list two items.
            _backend.Write("edit/EventSectionArtists", "{\"Items\":[{\"Id\":1,\"Title\":\"Eerste\"},{\"Id\":2,\"Title\":\"Tweede\"}]}");
            Assert.Equal(RefreshResult.UpdatedWithChanges, await artists.RefreshAsync());
            Assert.Equal(2, artists.Items.Count);
        }

        [Fact]
        public async Task PushRegistration_ReachesTheServer()
        {
            // The TestApp is built only for its container registrations.
            new TestApp();
            await Mvx.Resolve<IFenvoLiaService>().RegisterForNotifications(1, "token-1");
            // Reads the server's static registration store, keyed by the device token.
            Assert.Equal((1, ""), Server.CmsApi.Registrations["token-1"]);
        }
    }
}
