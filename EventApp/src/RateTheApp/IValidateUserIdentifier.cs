/*
 * Public interface with one method that takes a user id string and returns a bool.
 */
namespace EventApp.RateTheApp
{
    public interface IValidateUserIdentifier
    {
        bool IsUserIdValid(string userId);
    }
}
