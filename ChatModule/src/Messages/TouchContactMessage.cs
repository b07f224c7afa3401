/*
 * A message carrying the searched user's id and the sender's own id. ToResponse builds the reply,
 * which only the asking program receives and which ResponseTo links to this request's Id.
 */
using System;
using EtherCastLib.Messaging;

namespace ChatModule.Messages
{
    [Serializable]
    public class TouchContactMessage : EtherCastMessage
    {
        public string SearchUserId { get; private set; }

        public string SenderUserId { get; private set; }


        public TouchContactMessage( ChatModule module, string searchUserId ) : base( module )
        {
            SearchUserId = searchUserId;
            SenderUserId = module.UserId;
        }

        /// <summary>
        /// The searched user's answer: its SenderInstId is the searched user's copy.
        /// </summary>
        public TouchContactMessage ToResponse( ChatModule module )
        {
            // The reply's SenderUserId is the answering module's UserId, while SearchUserId is
            // copied unchanged.
            return new TouchContactMessage( module, SearchUserId ) { ReceiverInstId = SenderInstId, ResponseTo = Id };
        }
    }
}
