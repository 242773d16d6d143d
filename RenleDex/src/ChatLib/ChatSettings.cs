/*
 * Holds chat connection settings as settable properties; AppId is an int here, while ChatMessage
 * stores AppId as a string.
 */
namespace RenleDex.ChatLib
{
    public class ChatSettings
    {
        public string FirebaseApiKey { get; set; }
        public int AppId { get; set; }
        public string FirebaseBaseUrl { get; set; }
        public string UserId { get; set; }
        public string RenleDexBaseUrl { get; set; }
    }
}
