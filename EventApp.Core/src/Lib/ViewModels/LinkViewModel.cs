/*
 * Wraps one Link and, when clicked, logs an analytics event with category "HyperLink" and an
 * action named after the link type, then passes the link to an ILinkService handler. Website,
 * Instagram and Video links log their Url, while Facebook and Twitter links log their PayLoad.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace EventApp.Core.Lib.ViewModels
{
    public class LinkViewModel : MvxViewModel
    {
        public Link Link { get; set; }

        public LinkViewModel(Link link)
        {
            Link = link;
        }

        public MvxCommand ClickCommand
        {
            // Each read of the property builds a new command object.
            get { return new MvxCommand(HandleClickCommand); }
        }

        void HandleClickCommand()
        {
            var service = Mvx.Resolve<ILinkService>();
            // Without a resolved service nothing happens, not even tracking.
            if (service == null)
                return;
            // LinkType values without a case here are ignored silently.
            switch (Link.LinkType)
            {
                case LinkType.Website:
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("HyperLink", "Website", Link.Url, 0);
                    service.HandleLinkWebsite(Link);
                    break;
                case LinkType.Instagram:
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("HyperLink", "Instagram", Link.Url, 0);
                    service.HandleLinkWebsite(Link);
                    break;
                case LinkType.Facebook:
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("HyperLink", "Facebook", Link.PayLoad, 0);
                    service.HandleLinkFacebook(Link);
                    break;
                case LinkType.Twitter:
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("HyperLink", "Twitter", Link.PayLoad, 0);
                    service.HandleLinkTwitter(Link);
                    break;
                case LinkType.Video:
                    Mvx.Resolve<IAnalyticsService>().TrackEvent("HyperLink", "Video", Link.Url, 0);
                    service.HandleLinkWebsite(Link);
                    break;
            }
        }
    }
}
