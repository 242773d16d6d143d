/*
 * Hands a message and a separate key to event handlers as public, mutable fields.
 */
using System;

namespace RenleDex.ChatLib
{
    public class ChatMessageEventArgs : EventArgs
    {
        public ChatMessage Message;
        public string Key;
    }
}
