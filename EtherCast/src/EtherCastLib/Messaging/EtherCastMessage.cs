using System;

namespace EtherCastLib.Messaging
{
    [Serializable]
    public class EtherCastMessage
    {
        public string Id { get; private set; }

        /// <summary>InstId of the sending module.</summary>
        public string Sender { get; private set; }

        /// <summary>InstId of the sending program.</summary>
        public string SenderInstId { get; private set; }

        /// <summary>InstId of the program that gets the message; null for every copy.</summary>
        public string ReceiverInstId { get; set; }

        /// <summary>Id of the message that this one answers.</summary>
        public string ResponseTo { get; set; }


        public EtherCastMessage(EtherCastModule module)
        {
            Id = Guid.NewGuid().ToString("N");
            Sender = module.InstId;
            SenderInstId = module.EtherCast.InstId;
        }
    }
}
