/*
 * Asks for a contact name; its copy button puts the id passed to the constructor on the clipboard.
 */
using System;
using System.Windows.Forms;

namespace ChatModule
{
    public partial class AddContactForm : Form
    {
        private string myId;

        public AddContactForm( string myId )
        {
            this.myId = myId;
            InitializeComponent();
        }


        private void buttonCopyYourId_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(myId);
        }
    }
}
