/*
 * Prepares the developer screen's two localized texts, inserting Event.Title into the TextTop
 * template's placeholder.
 */
using EventApp.Core.Lib;
using EventApp.Core.Lib.ViewModels;

namespace EventApp.Core
{
	public class DeveloperViewModel : BaseViewModel
	{
		public DeveloperViewModel ()
			: base("Developer")
		{
			TextTop = string.Format (TextSource.GetText ("TextTop"), Event.Title);
			TextBottom = TextSource.GetText ("TextBottom");
		}

		public string TextTop { get; private set;}
		public string TextBottom { get; private set;}
	}
}
