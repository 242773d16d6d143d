/*
 * Detail screen for one program item. The JSON under the "ProgramItem" bundle key becomes a
 * ProgramItemViewModel, which is exposed as the single entry of Items.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using EventApp.Core.Lib.ViewModels;

namespace EventApp.Core
{
    public class ProgramDetailViewModel : BaseViewModel
    {
        public ProgramDetailViewModel() : base("ProgramDetail")
        {
        }

        public ProgramItemViewModel ProgramItemViewModel { get; private set; }
        public List<object> Items { get; private set; }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            if (parameters != null && parameters.Data != null && parameters.Data.ContainsKey("ProgramItem"))
            {
                ProgramItemViewModel = JsonConvert.DeserializeObject<ProgramItemViewModel>(parameters.Data["ProgramItem"]);

                // Deserializing the JSON literal null gives null; returning here leaves Items
                // unset instead of holding a null entry.
                if (ProgramItemViewModel == null)
                    return;
                
				Items = new List<object>()
                {
					ProgramItemViewModel
                };
            }
        }
    }
}
