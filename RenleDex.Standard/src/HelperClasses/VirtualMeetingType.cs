/*
 * Numbering starts at 1, so the default value 0 matches no named member and Enum.IsDefined returns
 * false for it.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum VirtualMeetingType : byte
    {
        MicrosoftTeams = 1,
        Zoom = 2,
        GoToMeeting = 3,
        GoToWebinar = 4,
        Youtube = 5,
        HLS= 6,
        Others = 7,
        Vimeo = 8,
        Vonage = 9,
        Mux = 10,
        RTMP = 11
    }
}
