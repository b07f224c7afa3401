/*
 * Shows dialogs and contacts and turns user actions into events for ChatModule: MessageSent for
 * typed text, ContactTouched for a contact id, DialogCreated for a new direct dialog. ShowDialog
 * sets the current dialog and receiver that SendMessage later reports, and keeps the recent list
 * with the latest shown dialog first. A direct dialog's id is derived from both user ids, so both
 * sides compute the same one.
 */
using ChatModule.Messages;
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using ChatModule.Controllers;
using MessageBox = System.Windows.MessageBox;
using System.Security.Cryptography;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace ChatModule
{
    /// <summary>
    /// Interaction logic for ChatWindow.xaml
    /// </summary>
    public partial class ChatWindow
    {
        private ChatModule module;

        public ObservableCollection<Dialog> recent = new ObservableCollection<Dialog>();

        private string currentDialogId = null;

        private string currentReceiver = null;

        /// <summary>
        /// Last dialog handled by recentClick, so selecting it again does nothing.
        /// </summary>
        private Dialog lastRecent = null;

        public event EventHandler MessageSent;

        public event EventHandler ContactTouched;

        public event EventHandler DialogCreated;


        private void buttonSend_Click(object sender, RoutedEventArgs e)
        {
            SendMessage();
        }

        private string GetDialogIdFromUserIds( string userId1, string userId2 )
        {
            // Putting the smaller id first makes the result independent of argument order:
            // ("beta", "alpha") and ("alpha", "beta") both hash "alphabeta".
            int cmp = userId1.CompareTo(userId2);
            string str = cmp > 0 ? userId2 + userId1 : userId1 + userId2;

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));            
            // The 16-byte MD5 digest becomes a 24-character Base64 string.
            return Convert.ToBase64String(hash);
        }


        private void CreateDialogForUserId( string userId, string instId, string dialogId )
        {
            Dialog dialog = new Dialog(dialogId, userId, instId);
            ShowDialog( dialog );
            // The dialog is shown first; the module then adds it to its list through AddDialog.
            if ( DialogCreated != null ) DialogCreated( this, new OneArgEventObj(dialog) );
        }


        private void recentClick(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection can be null, for example while ShowDialog moves the selected dialog to the
            // front.
            if ( listRecent.SelectedItem == null ) return;
            Dialog dialog = (Dialog)listRecent.SelectedItem;
            if ( dialog == lastRecent ) return;
            lastRecent = dialog;
            ShowDialog( dialog );
        }


        private void listBoxContacts_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UserContact contact = (UserContact)listBoxContacts.SelectedItem;
            // A contact with no known instance id cannot be addressed, so selecting it does
            // nothing.
            if ( contact == null || contact.InstId == null ) return;

            string dialogId = GetDialogIdFromUserIds(module.UserId, contact.UserId);
            Dialog dialog = module.dialogs.Where( a => a.Id == dialogId ).ToArray().FirstOrDefault();
            if ( dialog != null )
            {
                ShowDialog( dialog );
            }
            else
            {
                CreateDialogForUserId( contact.UserId, contact.InstId, dialogId );
            }
        }


        private void AddContactClick(object sender, RoutedEventArgs e)
        {
            module.Invoke( (MethodInvoker)delegate()
            {
                // Only Ok raises ContactTouched, with the text as typed.
                using ( AddContactForm form = new AddContactForm(module.UserId) )
                if ( form.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                {
                    if ( ContactTouched == null ) return;
                    ContactTouched( this, new OneArgEventObj( form.textBoxContactId.Text ) );
                }
            } );
        }


        public ChatWindow(ChatModule module)
        {
            this.module = module;

            InitializeComponent();
        }


        public void Init()
        {
            listBoxContacts.ItemsSource = module.contacts;
            listRecent.ItemsSource = recent;

            // Lets this WPF window receive keyboard input while a Windows Forms message loop
            // drives the process.
            ElementHost.EnableModelessKeyboardInterop(this);

            // Relies on Resume having ensured at least one dialog.
            ShowDialog(module.dialogs[0]);
            this.Show();
        }


        private void SendMessage()
        {
            // Dialog and receiver come from the last ShowDialog; the public dialog has a null
            // receiver.
            if ( MessageSent != null ) MessageSent( this, new MessageSentArgs( textBoxMessage.Text, currentDialogId, currentReceiver ) );
            textBoxMessage.Text = "";
            textBoxMessage.Focus();
        }

        public void ShowDialog( Dialog dialog )
        {
            module.Invoke( (MethodInvoker)delegate()
            {
                currentDialogId = dialog.Id;
                currentReceiver = dialog.UserInstId;

                Title = module.UserId + ", chat with --- " + dialog.Name + " ---";

                listBoxMessages.ItemsSource = dialog.Messages;
                // Moves the dialog to the front of recent, or inserts it there if new.
                if ( recent.Contains(dialog) )
                {
                    recent.Remove(dialog);
                    recent.Insert(0, dialog);
                }
                else
                {
                    recent.Insert(0, dialog);
                }

                listRecent.SelectedItem = dialog;
            } );
        }
    }
}
