/*
 * Carries one send request from ChatWindow to ChatModule: the text, the target dialog id, and the
 * receiver instance id, null for the public chat.
 */
using System;

namespace ChatModule
{
    public class MessageSentArgs : EventArgs
    {
        public string Message { get; private set; }

        public string DialogId { get; private set; }

        public string ReceiverInstId { get; private set; }


        public MessageSentArgs( string msg, string dialogId, string receiverInstId )
        {
            Message = msg;
            DialogId = dialogId;
            ReceiverInstId = receiverInstId;
        }
    }
}
