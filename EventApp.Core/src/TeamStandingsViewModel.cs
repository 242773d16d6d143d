/*
 * Shows a poule's standings passed in as JSON and highlights one team in them. InitFromBundle
 * reads the optional team name and the standings list, then gives each row a colour and a
 * position. It raises the change once, after all rows are ready.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.UI;

namespace EventApp.Core
{
    public class TeamStandingsViewModel : BaseViewModel
    {
        public TeamStandingsViewModel() : base("TeamStandings")
        {

        }

        public List<Standing> Items { get; set; }

        protected override void InitFromBundle(MvvmCross.Core.ViewModels.IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            // An empty name means no row is highlighted.
            var selectedTeamName = "";

            if(parameters.Data.ContainsKey("TeamName"))
            {
                selectedTeamName = parameters.Data["TeamName"];
            }

            if (parameters.Data.ContainsKey("Standings"))
            {
                Items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Standing>>(parameters.Data["Standings"]);

                for(int i = 0, l = Items.Count; i < l; i++)
                {
                    // Exact, case-sensitive match on Name; every other row is set to opaque black.
                    if(!String.IsNullOrEmpty(selectedTeamName) && Items[i].Name.Equals(selectedTeamName))
                    {
                        Items[i].TextColor = Event.Theme.PrimaryColor;
                    }
                    else
                    {
                        Items[i].TextColor = new MvxColor(0, 0, 0, 255);
                    }
                    
                    // Position follows list order, so the third deserialized row gets Pos 3
                    // whatever its points.
                    Items[i].Pos = i + 1;
                }

                RaisePropertyChanged(() => Items);
            }
        }


    }

    /// <summary>
    /// Placeholder list row whose click opens the standings screen for the selected team's poule.
    /// </summary>
    public class DummyStandings
    {
        public string Text { get; set; }
    }




}
