/*
 * Shows one info entry, rebuilt from the JSON that InfoItem's click puts under the "InfoItem" key;
 * without that key InfoItem stays null.
 */
using EventApp.Core.Lib;
using EventApp.Core.Lib.ViewModels;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace EventApp.Core
{
	public class InfoDetailViewModel : BaseViewModel
	{

		public InfoDetailViewModel()
			:base("InfoDetail")
		{
			
		}

		public InfoItem InfoItem {get;set;}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
			if (parameters.Data.ContainsKey("InfoItem")) 
			{
				this.InfoItem = JsonConvert.DeserializeObject<InfoItem>(parameters.Data["InfoItem"]);
			}
		}

	}
}
