/*
 * Outcome codes with explicit values; Success is 0, the default value of the type.
 */
namespace RenleDex.Standard.Model
{
    public enum Status : int
    {
        Success = 0,
        Fail = 1,
        Retry = 2
    }
}
