/*
 * Holds one conversation: its id, display name, the peer's instance id (null for the public chat)
 * and a message list the constructor always creates. Serializable so the dialog list can be
 * stored.
 */
using System;
using System.Collections.ObjectModel;
using ChatModule.Controllers;

namespace ChatModule
{
    [Serializable]
    public class Dialog
    {
        public const string PublicChatId = "allDialogId";
        
        public string Id { get; set; }

        public string Name { get; set; }

        public string UserInstId { get; set; }

        public ObservableCollection<UserMessageView> Messages { get; set; }


        public Dialog( string dialogId, string name, string userInstId )
        {
            Id = dialogId;
            Name = name;
            UserInstId = userInstId;
            this.Messages = new ObservableCollection<UserMessageView>();
        }
    }
}
