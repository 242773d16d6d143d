/*
 * Builds the teams screen from section data: the selected team, a standings link and that team's
 * matches, or a prompt to pick a team. LoadDataIfNeededAsync runs once. It subscribes to
 * team-selection messages, loads data twice, resolves the stored team code after each load, then
 * builds GroupedItems. Clicks open the select or standings screens with data serialized into a
 * bundle. The chosen team is stored back to the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using EventApp.Core.Lib.ViewModels;

namespace EventApp.Core
{
    public class TeamsViewModel : BaseViewModel
    {
        IFenvoLiaService _fenvoLiaService;
        SectionTeams _sectionTeams;
        /// <summary>
        /// Cleared before the first await, so a second call returns at once and only one
        /// subscription is made.
        /// </summary>
        bool _needsToLoad = true;
        /// <summary>
        /// The MvvmCross messenger holds subscriptions weakly by default, so this token must be
        /// kept for messages to keep arriving.
        /// </summary>
        MvxSubscriptionToken _teamSelectedToken;

        public TeamsViewModel() : base("Teams")
        {
            _fenvoLiaService = Mvx.Resolve<IFenvoLiaService>();
            SupportsRefresh = true;
        }

        public EventTeam Team { get; set; }

        public async Task LoadDataIfNeededAsync()
        {
            if (!_needsToLoad)
                return;
            
            _needsToLoad = false;
            // The team picked on the select screen comes back as the message's Sender.
            _teamSelectedToken = Mvx.Resolve<IMvxMessenger>().Subscribe<TeamSelectedMessage>(message => TeamChanged((EventTeam)message.Sender));

            // Each data load is followed by a team lookup, because the lookup needs _sectionTeams
            // and the second load may replace it.
            await LoadDataFromCacheAsync();
            await TryLoadSelectedTeam();
            await LoadDataFromApiAsync();
            await TryLoadSelectedTeam();
            await LoadItems();
        }

        async Task TryLoadSelectedTeam()
        {
            // Returns a stored team code; nothing changes when it is empty or no section data is
            // loaded yet.
            var team = await _fenvoLiaService.GetSelectedTeam();

            if (!string.IsNullOrEmpty(team) && _sectionTeams != null)
                Team = _sectionTeams.Teams.Where(x => x.Code == team).FirstOrDefault();
        }

        async Task LoadDataFromCacheAsync()
        {
            // A null result leaves _sectionTeams null, so later steps skip the data.
            var res = await _fenvoLiaService.GetSectionTeamsAsync(true);

            _sectionTeams = res.Item1;

            if (res.Item1 != null)
                _sectionTeams = res.Item1;
        }

        async Task<RefreshResult> LoadDataFromApiAsync()
        {
            var res = await _fenvoLiaService.GetSectionTeamsAsync(false);

            // A null result keeps whatever the earlier load stored.
            if (res.Item1 == null)
                return RefreshResult.UpdateFailed;

            // Item2 marks changed data; only then is the stored data replaced.
            if (res.Item2)
                _sectionTeams = res.Item1;


            return res.Item2 ? RefreshResult.UpdatedWithChanges : RefreshResult.UpdatedNoChanges;
        }

        public List<Grouping<string, object>> GroupedItems { get; set; }

        public async Task LoadItems()
        {
            var groupedList = new List<Grouping<string, object>>();

            // The groups are built on a worker thread and published afterwards in one assignment.
            await Task.Run(() =>
            {
                if (Team != null)
                {
                    groupedList.Add(new Grouping<string, object>(TextSource.GetText("SelectedTeam"),
                        new List<object>
                    {
                        new SelectedTeamViewModel() { Team = Team },
                        new DummyStandings() { Text = TextSource.GetText("ViewStanding") }
                    }));

                    // Requires a poule whose Name equals Team.Poule, since First throws when none
                    // matches.
                    var matches = _sectionTeams.Poules
                            .Where(x => x.Name == Team.Poule)
                            .First().Matches
                            .Where(x => x.TeamACode == Team.Code || x.TeamBCode == Team.Code)
                            .ToList();

                    var viewModels = new List<MatchViewModel>();

                    foreach(var match in matches)
                    {
                        viewModels.Add(new MatchViewModel() { Match = match, SelectedTeamCode = Team.Code });
                    }

                    if (viewModels != null && viewModels.Any())
                        groupedList.Add(new Grouping<string, object>(TextSource.GetText("Matches"), viewModels));
                    else
                        groupedList.Add(new Grouping<string, object>(TextSource.GetText("Matches"), new List<object> { TextSource.GetText("NoMatches") }));
                }
                else if(_sectionTeams != null && _sectionTeams.Teams != null)
                {
                    groupedList.Add(new Grouping<string, object>(TextSource.GetText("SelectedTeam"),
                         new List<object>
                        {
                            new DummyTeam() { Text = TextSource.GetText("SelectATeam") },
                            TextSource.GetText("NoTeamMessage")
                        }));                    
                }
                    
            });

            GroupedItems = groupedList;
            RaisePropertyChanged(() => GroupedItems);
        }

        public MvxCommand<object> ItemClickCommand
        {
            get
            {
                return new MvxCommand<object>(HandleItemClickCommand);
            }

        }

        void HandleItemClickCommand(object parameter)
        {
            if(parameter is SelectedTeamViewModel || parameter is DummyTeam)
            {
                var bundle = new MvxBundle();
                // The full team list goes to the select screen, whose reply arrives through the
                // message subscription.
                bundle.Data.Add("Teams", Newtonsoft.Json.JsonConvert.SerializeObject(_sectionTeams.Teams));

                ShowViewModel<SelectTeamViewModel>(bundle);
            }

            if(parameter is DummyStandings)
            {
                var bundle = new MvxBundle();
                // Only the selected team's poule standings are sent, plus its name for
                // highlighting.
                bundle.Data.Add("Standings", Newtonsoft.Json.JsonConvert.SerializeObject(_sectionTeams.Poules.Where(x => x.Name == Team.Poule).First().Standing));
                bundle.Data.Add("TeamName", Team.Name);
                ShowViewModel<TeamStandingsViewModel>(bundle);
            }
        }

        /// <summary>
        /// Persists the new code before rebuilding, so the next TryLoadSelectedTeam finds the same
        /// team.
        /// </summary>
        public async void TeamChanged(EventTeam team)
        {
            Team = team;
            await _fenvoLiaService.MarkSelectedTeam(Team.Code);
            await LoadItems();
        }
        
    }

    public class EventTeam
    {
        public string Name { get; set; }
        /// <summary>
        /// Matched against EventTeamPoule.Name to find the team's poule.
        /// </summary>
        public string Poule { get; set; }
        public string Code { get; set; }
        public string Club { get; set; }

    }

    public class EventTeamMatch
    {
        public int Round { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string TeamAName { get; set; }
        public string TeamBName { get; set; }
        /// <summary>
        /// A team's matches are those where its Code equals either side's code.
        /// </summary>
        public string TeamACode { get; set; }
        public string TeamBCode { get; set; }
        public int Pitch { get; set; }
        public int? ScoreA { get; set; }
        public int? ScoreB { get; set; }
        public int PouleId { get; set; }
    }


}
