/*
 * Plain data shapes for a section's teams, poules, matches and standings, filled by JSON
 * deserialization and passed between screens as JSON strings. Standing rows mix serialized results
 * with display-only fields that are set after loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class Standing
    {
        /// <summary>
        /// Display position, assigned from the row's list index after deserialization rather than
        /// read from JSON.
        /// </summary>
        [JsonIgnore]
        public int Pos { get; set; }
        /// <summary>
        /// Derived on each read, for example 3 wins, 1 draw and 2 losses give 6; it has no setter
        /// and is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public int Played { get { return Wins + Draws + Losses; } }
        /// <summary>
        /// Set per row when standings are shown, so it is never carried through JSON.
        /// </summary>
        [JsonIgnore]
        public MvvmCross.Platform.UI.MvxColor TextColor { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public int Wins { get; set; }
        public int Losses { get; set; }
        public int Draws { get; set; }
        public int GoalsAhead { get; set; }
        public int GoalsAgainst { get; set; }
        public int GoalBalance { get; set; }
    }

    public class SectionTeams
    {
        public List<EventTeam> Teams { get; set; }
        public List<EventTeamPoule> Poules { get; set; }
    }

    public class EventTeamPoule
    {
        public string Name { get; set; }
        public List<EventTeamMatch> Matches { get; set; }
        public List<Standing> Standing { get; set; }

    }



}
