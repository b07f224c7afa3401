/*
 * A dialog whose Username returns whatever is typed into its text box.
 */
using System.Windows.Forms;

namespace ChatModule
{
    public partial class RegistrationForm : Form
    {
        public string Username => textBoxUsername.Text;


        public RegistrationForm()
        {
            InitializeComponent();
        }
    }
}
