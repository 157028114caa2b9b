/*
 * Event data holding one text message, which is empty unless a constructor receives one.
 */
using System;

namespace AGDataRequester.App
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public MessageEventArgs()
        {
            Message = string.Empty;
        }

        public MessageEventArgs(string message)
        {
            // A null argument is stored as null, not replaced by empty.
            Message = message;
        }
    }
}
