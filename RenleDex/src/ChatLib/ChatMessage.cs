/*
 * Carries one chat message as plain settable properties: a string key, two integer ids, text, a
 * time and string identifiers, with no validation.
 */
using System;

namespace RenleDex.ChatLib
{
    public class ChatMessage
    {
        public string Key { get; set; }
        public int ToPId { get; set; }
        public int FrPId { get; set; }
        public string FrPNameDen { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
        public string AppId { get; set; }
        public string ClientGuid { get; set; }       
    }
}
