/*
 * View model keyed "AppOutdated" whose only content is the text found under "Message" in its
 * TextSource.
 */
using EventApp.Core.Lib.Service.Api;

namespace EventApp.Core
{
    public class AppOutdatedViewModel : BaseViewModel
    {
        public AppOutdatedViewModel() : base("AppOutdated")
        {
        }

        public string TextMessage
        {
            get
            {
                return TextSource.GetText("Message");
            }
        }
    }
}
