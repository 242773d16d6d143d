/*
 * Account states with explicit values; Confirmed is 0, the enum's default value.
 */
namespace RenleDex.Standard.Model
{
    public enum AccountResponseEnum : int
    {
        Confirmed = 0,
        NotConfirmed = 1,
        BlockedAccount = 2,
        UnAuthorizedAccount = 3
    }
}
