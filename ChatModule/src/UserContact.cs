/*
 * Describes a contact by user id and current instance id; only InstId changes raise
 * PropertyChanged, so bound lists update when a contact's instance becomes known. Serializable so
 * contacts can be stored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;

namespace ChatModule
{
    [Serializable]
    public class UserContact : INotifyPropertyChanged
    {
        private string instId;

        public string UserId { get; set; }

        public string InstId
        {
            get
            {
                return this.instId;
            }
            set
            {
                this.instId = value;
                NotifyPropertyChanged();
            }
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Keeps subscribers out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells bindings that all properties may have changed.
        /// </summary>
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
