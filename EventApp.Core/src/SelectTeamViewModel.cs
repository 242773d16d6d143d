/*
 * Lets the user filter and pick one team from a list passed in as JSON, then reports the pick
 * through the messenger and closes. The list arrives under the "Teams" bundle key. Search filters
 * it into Items. A click publishes a TeamSelectedMessage whose payload the teams screen reads as
 * the chosen team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace EventApp.Core
{
    public class SelectTeamViewModel : BaseViewModel
    {
        public SelectTeamViewModel() : base("SelectTeam")
        {
            // Starts empty so the first Search matches every team.
            QueryText = "";
        }

        List<EventTeam> Teams { get; set; }
        public List<EventTeam> Items { get; set; }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            // Teams is only assigned here, and Search reads it, so Search needs this key to have
            // been present.
            if(parameters.Data.ContainsKey("Teams"))
            {
                Teams = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EventTeam>>(parameters.Data["Teams"]);
                Search();
            }
        }


        public string QueryText { get; set; }

        public void Search()
        {
            // Case-insensitive substring match sorted by name: with QueryText "AR", "Barneveld"
            // and "Arnhem" both match and come out as Arnhem, Barneveld.
            var res = Teams.Where(x => x.Name.ToLower().Contains(QueryText.ToLower())).OrderBy(x => x.Name);

            Items = res.ToList();
            RaisePropertyChanged(() => Items);
        }


        public MvxCommand<object> ItemClickCommand
        {
            get
            {
                // A new command object is built on each read of the property.
                return new MvxCommand<object>(HandleItemClickCommand);
            }

        }

        void HandleItemClickCommand(object parameter)
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();

            // The clicked item becomes the message's Sender; the subscriber casts it to EventTeam.
            messenger.Publish(new TeamSelectedMessage(parameter));

            Close(this);
        }

    }

    public class TeamSelectedMessage : MvxMessage
    {
        public TeamSelectedMessage(object payload) : base(payload)
        {

        }


    }

}
