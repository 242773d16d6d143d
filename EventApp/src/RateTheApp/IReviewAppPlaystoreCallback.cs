/*
 * Public interface with a single parameterless method that returns a bool for the review response.
 */
namespace EventApp.RateTheApp
{
    public interface IReviewAppPlaystoreCallback
    {
        bool OnReviewAppPlaystoreResponse();
    }
}
