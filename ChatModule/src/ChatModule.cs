/*
 * Runs the chat side of an EtherCast module: it keeps the contact and dialog collections, turns
 * ChatWindow events into outgoing messages, and routes incoming UserMessage and
 * TouchContactMessage traffic back into those collections. OnInit registers the two handlers;
 * Resume registers the user if needed, loads stored contacts and dialogs, ensures one dialog
 * exists, wires the window events and then calls Ready. Contacts are stored on each addition and
 * dialogs by a five-second timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ChatModule.Controllers;

namespace ChatModule
{
    public class ChatModule : EtherCastLib.EtherCastModule
    {
        /// <summary>
        /// Bound to the contacts list by ChatWindow.Init; LoadContacts replaces this instance, so
        /// binding must happen after loading.
        /// </summary>
        public ObservableCollection<UserContact> contacts = new ObservableCollection<UserContact>();

        /// <summary>
        /// LoadDialogs replaces this instance; the saving timer reads the field at each tick, so it
        /// stores whichever instance is current.
        /// </summary>
        public ObservableCollection<Dialog> dialogs = new ObservableCollection<Dialog>();

        public string UserId => Properties.Settings.Default.Username;


        protected override string getName()
        {
            return "chat_module";
        }

        public const string Type = "D5B17A0C0ACC4A3F8E3A89E5944DA313";

        public override string TypeId => Type;

        private ChatWindow ui;

        public override void Pause()
        {
            
        }

        public override void OnInit()
        {
            // Incoming messages are routed by type to the two handlers below.
            messageHandlers.Add( typeof(Messages.UserMessage), OnMessageChat );
            messageHandlers.Add( typeof( Messages.TouchContactMessage ), OnMessageTouchContact );
        }

        protected void ResolveContact( string contactId )
        {
            // Takes the first contact with a matching UserId; with duplicates the first wins, and
            // no match gives null.
            UserContact contact = contacts.Where( a => a.UserId == contactId ).ToArray().FirstOrDefault();
            if ( contact == null )
            {
                contact = new UserContact { UserId = contactId };
                AddContact( contact );
            }

            Messages.TouchContactMessage msg = new Messages.TouchContactMessage( this, contactId );
            // AddWatch gets the outgoing message, 4000, a callback that records the replying
            // instance on the contact, and a callback that reports the contact as not online.
            AddWatch( msg, 4000, m => UpdateContact( contact, m.SenderInstId ), () => MessageBox.Show( contact.UserId + " is not online" ) );
            EtherCast.SendMessage( msg );
        }


        protected Dialog GetDialog( string dialogId, string name, string senderInstId )
        {
            // Dialogs are unique by Id: an existing one is returned unchanged even if the name or
            // instance passed differ.
            Dialog dialog = dialogs.Where( a => a.Id == dialogId ).ToArray().FirstOrDefault();
            if ( dialog == null )
            {
                // Added directly and shown in the window; called from DeliverMessage, name and
                // instance are null.
                dialog = new Dialog( dialogId, name, senderInstId );
                dialogs.Add( dialog );
                ui.ShowDialog( dialog );
            }

            return dialog;
        }


        protected void DeliverMessage( MessageSentArgs a )
        {
            Messages.UserMessage msg = new Messages.UserMessage(this, a.Message);
            msg.DialogId = a.DialogId;
            msg.ReceiverInstId = a.ReceiverInstId;
            // The view is added before sending so the sender sees it at once;
            // UpdateMessageDelivered marks it delivered when the watch callback runs.
            UserMessageView view = new UserMessageView( msg );
            AddMessage( view, GetDialog(msg.DialogId, null, null) );
            AddWatch( msg, 4000, m => UpdateMessageDelivered( view ) );
            EtherCast.SendMessage( msg );

            // A null receiver means the message went to everyone and is logged as all.
            Debug.WriteLine( "message sent to {0}, dialog id is {1}", msg.ReceiverInstId != null ? msg.ReceiverInstId : "all", msg.DialogId );
        }


        protected void OnMessageTouchContact( EtherCastLib.Messaging.EtherCastMessage msg )
        {
            // Our own broadcasts come back to us and are dropped.
            if ( msg.Sender == InstId ) return;
            // When HandleResponse returns true the message is treated as a reply to a watched
            // message and goes no further.
            if ( HandleResponse( msg ) ) return;

            Messages.TouchContactMessage message = (Messages.TouchContactMessage)msg;

            string instId = message.SenderInstId;
            UserContact contact = contacts.Where( a => a.UserId == message.SenderUserId ).ToArray().FirstOrDefault();

            // Only the searched user answers: it adds the searcher as a contact if unknown and
            // replies with ToResponse.
            if ( message.SearchUserId == UserId )
            {
                if ( contact == null )
                {
                    contact = new UserContact { UserId = message.SenderUserId, InstId = instId };
                    AddContact( contact );
                }

                EtherCast.SendMessage( message.ToResponse( this ) );
            }            
            // Runs for every other touch too, so a known contact's instance id is refreshed from
            // any search it broadcasts; an unknown sender gives a null contact, which
            // UpdateContact ignores.
            UpdateContact( contact, instId );
        }


        protected void OnMessageChat( EtherCastLib.Messaging.EtherCastMessage msg )
        {
            Messages.UserMessage message = (Messages.UserMessage)msg;

            if ( HandleResponse( msg ) ) return;

            UserMessageView view = new UserMessageView( message );
            // Ownership is decided by user name, so a message from the same user on another
            // instance also counts as mine and gets no pingback.
            view.IsMine = message.Username == UserId;
            view.IsDelivered = true;

            AddMessage( view, GetDialog( message.DialogId, message.Username, message.SenderInstId ) );
            if ( !view.IsMine )
            {
                // Messages in the public chat get no pingback; only direct dialogs confirm
                // delivery.
                if ( message.DialogId != Dialog.PublicChatId )
                {
                    EtherCast.SendMessage( message.Pingback( this ) );
                }
            }
        }


        protected void UpdateContact( UserContact contact, string instId )
        {
            if ( contact == null ) return;
            // InstId raises PropertyChanged for the bound contact list, so the change goes through
            // ControlInvoke like the other update helpers.
            EtherCast.ControlInvoke( (MethodInvoker)delegate()
            {
                contact.InstId = instId;
            } );
        }


        protected void AddContact( UserContact contact )
        {
            EtherCast.ControlInvoke( (MethodInvoker)delegate()
            {
                contacts.Add( contact );
                // The whole collection is stored under the key contacts after every addition;
                // LoadContacts reads the same key.
                EtherCast.StoreValue( this, "contacts", contacts );
            } );
        }


        protected void UpdateMessageDelivered( UserMessageView message )
        {
            EtherCast.ControlInvoke( (MethodInvoker)delegate()
            {
                message.IsDelivered = true;
            } );
        }


        protected void AddMessage( UserMessageView message, Dialog dialog )
        {
            EtherCast.ControlInvoke( (MethodInvoker)delegate()
            {
                lock( dialog.Messages )
                {
                    dialog.Messages.Add( message );
                }
            } );
        }


        protected void AddDialog( Dialog dialog )
        {
            EtherCast.ControlInvoke( (MethodInvoker)delegate()
            {
                lock( dialogs )
                {
                    dialogs.Add( dialog );
                }
            } );
        }

        public override void Resume()
        {
            EtherCast.ControlInvoke((MethodInvoker)delegate{
                if ( String.IsNullOrEmpty( UserId ) )
                {
                    RegistrationForm form = new RegistrationForm();
                    form.ShowDialog();

                    // If the form is cancelled, startup continues with an empty user name.
                    if ( form.DialogResult == DialogResult.OK )
                    {
                        Properties.Settings.Default.Username = form.Username;
                        Properties.Settings.Default.Save();
                    }
                }

                ui = new ChatWindow(this);

                // Loading replaces the contacts and dialogs collections, so it must come before
                // ui.Init binds them.
                LoadContacts();
                LoadDialogs();
                
                // Init shows dialogs[0], so at least one dialog must exist; a fresh start gets the
                // public dialog named all.
                if(dialogs.Count < 1)
                {
                    dialogs.Add(new Dialog(Dialog.PublicChatId, "all", null));
                }

                // ContactTouched carries the typed contact id as a string in OneArgEventObj;
                // DialogCreated carries the new Dialog.
                ui.ContactTouched += new EventHandler((object sender, EventArgs e) => ResolveContact((string)((OneArgEventObj)e).Obj));
                ui.MessageSent += new EventHandler((object sender, EventArgs e) => DeliverMessage((MessageSentArgs)e));
                ui.DialogCreated += new EventHandler((object sender, EventArgs e) => AddDialog((Dialog)((OneArgEventObj)e).Obj));

                Debug.WriteLine("Chat module started, inst id is {0}", EtherCast.InstId);
                ui.Init();
                Ready();
            });
        }

        private void LoadDialogs()
        {
            ObservableCollection<Dialog> loadedDialogs = EtherCast.LoadValue<ObservableCollection<Dialog>>(this, "dialogs");
            if (loadedDialogs != null)
            {
                dialogs = loadedDialogs;
            }
            // The timer starts whether or not anything was loaded.
            SetDialogsSavingTimer();
        }


        private void LoadContacts()
        {
            ObservableCollection<UserContact> loadedContacts = EtherCast.LoadValue<ObservableCollection<UserContact>>(this, "contacts");
            if (loadedContacts != null)
            {
                contacts = loadedContacts;
            }            
        }


        private void SetDialogsSavingTimer()
        {
            // Windows Forms timer with its interval in milliseconds: dialogs are stored every five
            // seconds under the key LoadDialogs reads.
            Timer timer = new Timer { Interval = 5000 };
            timer.Tick += (object sender, EventArgs e) => EtherCast.StoreValue(this, "dialogs", dialogs);
            timer.Start();
        }

        /// <summary>
        /// Lets ChatWindow run code through the same ControlInvoke path.
        /// </summary>
        public void Invoke(Delegate fn)
        {
            EtherCast.ControlInvoke(fn);
        }
    }
}
