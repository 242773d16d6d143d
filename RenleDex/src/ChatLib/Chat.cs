/*
 * Pairs an integer participant with a list of messages, which stays null until assigned.
 */
using System.Collections.Generic;

namespace RenleDex.ChatLib
{
    public class Chat
    {
         public int Participant { get; set; }
         public List<ChatMessage> Messages { get; set; }
    }
}
