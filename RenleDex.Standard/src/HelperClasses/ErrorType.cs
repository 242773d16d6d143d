/*
 * String error codes held as compile-time constants, so referencing assemblies copy the values in
 * and must be rebuilt if one changes. Failed and Retry are lowercase, while the others use mixed
 * case with underscores.
 */
namespace RenleDex.Standard.HelperClasses
{
    public static class ErrorType
    {
        public const string InvalidAppCode = "Auth_InvalidAppCode";
        public const string InvalidCredentials = "Auth_InvalidCredentials";
        public const string InvalidInstance = "Auth_InvalidInstance";
        public const string RequiredAppTicketCode = "Auth_RequiredAppTicketCode";
        public const string Participant_LimitReach = "Participant_LimitReach";
        public const string Attendee_LimitReach_Application = "Attendee_LimitReach_Application";
        public const string Failed = "failed";
        public const string Retry = "retry";
    }
}
