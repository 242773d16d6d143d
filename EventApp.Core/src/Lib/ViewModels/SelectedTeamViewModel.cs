/*
 * Wraps one EventTeam; Poule returns its pool value with a fixed label in front.
 */
namespace EventApp.Core.Lib.ViewModels
{
    public class SelectedTeamViewModel
    {
        public EventTeam Team { get; set; }

        public string Poule => "Poule: " + Team.Poule;
    }
}
