/*
 * Holds one handler per link kind; LinkViewModel resolves this service and calls a handler after
 * logging analytics.
 */
namespace EventApp.Core
{
    public interface ILinkService
    {
        void HandleLinkTwitter(Link link);
        void HandleLinkFacebook(Link link);
        void HandleLinkWebsite(Link link);
        void HandleLinkInstagram(Link link);
		void HandleLinkVideo(Link link);
    }
}
