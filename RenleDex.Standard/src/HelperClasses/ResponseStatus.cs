using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// Implicit byte values 0 to 4. Success is zero, so it is the default value.
    /// </summary>
    public enum ResponseStatus : byte// This enum refers to the response status from API call 
    {
        Success,
        Retry,
        Failed,
        Unknown,
        UnAuthorized,
    }
}
