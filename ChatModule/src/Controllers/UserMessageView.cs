/*
 * Wraps a UserMessage for display in a list. Text joins the sender's name and the message text,
 * and adds a check mark once the message is one's own and delivered. Setting IsDelivered raises
 * PropertyChanged with an empty name, which by INotifyPropertyChanged convention means any
 * property may have changed, so the bound Text is read again. IsMine starts true, and changing it
 * raises no notification.
 */
using System;
using System.ComponentModel;
using ChatModule.Messages;

namespace ChatModule.Controllers
{
    [Serializable]
    public class UserMessageView : INotifyPropertyChanged
    {
        private bool isDelivered;

        public UserMessage Message { get; private set; }

        public bool IsMine { get; set; }

        public bool IsDelivered
        {
            get
            {
                return this.isDelivered;
            }
            set
            {
                this.isDelivered = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// What the messages list shows: the sender's name and the text, marked once one's own message is delivered.
        /// </summary>
        public string Text => Message.Username + ": " + Message.Text + ( IsMine && IsDelivered ? " \u2713" : "" );


        public UserMessageView( UserMessage message )
        {
            Message = message;
            IsMine = true;
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// The attribute applies to the event's backing field, so serializing the view leaves out
        /// its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
