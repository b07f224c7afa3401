/*
 * A chat message with text, the sender's user id as Username, and a DialogId. Pingback builds the
 * delivery reply: null text, the same DialogId, sent only to the sender's program and linked to
 * this message's Id by ResponseTo.
 */
using System;
using EtherCastLib.Messaging;

namespace ChatModule.Messages
{
    [Serializable]
    public class UserMessage : EtherCastMessage
    {
        public string Text { get; private set; }

        public string Username { get; private set; }

        public string DialogId { get; set; }


        public UserMessage( ChatModule module, string text ) : base( module )
        {
            Text = text;
            Username = module.UserId;
        }

        /// <summary>
        /// The answer that tells the sender that this message was delivered.
        /// </summary>
        public UserMessage Pingback( ChatModule module )
        {
            return new UserMessage( module, null ) { DialogId = DialogId, ReceiverInstId = SenderInstId, ResponseTo = Id };
        }
    }
}
