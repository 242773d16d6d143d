/*
 * Formats one EventTeamMatch from the point of view of SelectedTeamCode: the opponent's name, the
 * day and time range, a pitch label, a score line and a win/draw/loss color. This is a plain
 * class, so its values raise no change notifications. Whenever team A is not the selected team,
 * the code treats team B as selected, including when neither code matches.
 */
using System;
using MvvmCross.Platform.UI;

namespace EventApp.Core.Lib.ViewModels
{
    public class MatchViewModel
    {

        public string SelectedTeamCode { get; set; }

        public EventTeamMatch Match { get; set; }


        public string Opponent
        {
            get
            {
                var opponent = "";
                // Picks the team that is not selected. When neither code matches, team A's name is
                // returned.
                if (Match.TeamACode == SelectedTeamCode)
                {
                    opponent = Match.TeamBName;
                }
                else
                {
                    opponent = Match.TeamAName;
                }

                return opponent;
            }
        }

        public string Time
        {
            get
            {
				// Only Start is formatted with the fixed nl-NL culture, so the day name comes in
				// that language, and End adds just the time. The first character is then
				// upper-cased, because that culture writes day names in lower case.
				var time = Match.Start.ToString("dddd HH:mm", 
                     new System.Globalization.CultureInfo("nl-NL")
                    ) + " - " + Match.End.ToString("HH:mm");
				time = time [0].ToString().ToUpper() + time.Substring(1, time.Length - 1);
                return time;
            }
        }

        public string Location
        {
            get
            {
                // Pitch 0 to 7 map to fixed labels numbered 1 to 8; any other value gives an empty
                // string.
                switch (Match.Pitch)
                {
                    case 0: return "Veld 1";
                    case 1: return "Veld 2";
                    case 2: return "Veld 3";
                    case 3: return "Veld 4";
                    case 4: return "Veld 5";
                    case 5: return "Veld 6";
                    case 6: return "Veld 7";
                    case 7: return "Veld 8";
                    default: return "";
                }
            }
        }

        public MvxColor ScoreColor{
            get { 
                // -1 marks a missing score, so both scores must be present before any comparison.
                // The pair is then reordered so scoreA belongs to the selected team.
                int scoreA = -1;
                int scoreB = -1;

                if (Match.ScoreA.HasValue)
                {
                    if (Match.ScoreB.HasValue)
                    {
                        if (Match.TeamACode == SelectedTeamCode)
                        {
                            scoreA = Match.ScoreA.Value;
                            scoreB = Match.ScoreB.Value;
                        }
                        else
                        {
                            scoreB = Match.ScoreA.Value;
                            scoreA = Match.ScoreB.Value;
                        }
                    }
                }

                if(scoreA == -1){
                    return new MvxColor(75, 75, 75);
                }else{
                    // Equal scores give grey (75,75,75), a lower score gives red and a higher one
                    // gives green. For example, ScoreA 1 and ScoreB 3 with team B selected gives
                    // scoreA 3, scoreB 1, so green.
                    if (scoreA == scoreB)
                    {
                        return new MvxColor(75, 75, 75);
                    }
                    else if (scoreA < scoreB)
                    {
                        return new MvxColor(235, 46, 46);
                    }
                    else if (scoreA > scoreB)
                    {
                        return new MvxColor(65, 181, 111);  
                    }
                    else
                    {
                        return new MvxColor(75, 75, 75);
                    }
                }
                 
            }

 
        }

        public string Score
        {
            get
            {
                if (Match.ScoreA.HasValue)
                {
                    if (Match.ScoreB.HasValue)
                    {
                        // The selected team's score is always printed first. With ScoreA 2, ScoreB
                        // 1 and team B selected, the line ends "1 - 2".
                        if (Match.TeamACode == SelectedTeamCode)
                        {
                            return "Uitslag: " + Match.ScoreA + " - " + Match.ScoreB;
                        }
                        else
                        {
                            return "Uitslag: " + Match.ScoreB + " - " + Match.ScoreA;
                        }
                    }
                }
                return "Nog geen score bekend";
            }
        }
    }
}
