/*
 * Reports whether getting a token succeeded, with the token; Success defaults to false.
 */
namespace RenleDex.ChatLib
{
    public class ChatUserTokenResult
    {     
        public bool Success { get; set;}
        public string Token { get; set; }
    }
}
