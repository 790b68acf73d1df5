using System.Windows.Forms;

namespace MelreRa
{
    /// <summary>
    /// Shows an error with its title; closed with OK.
    /// </summary>
    public partial class ErrorDialog : Form
    {
        public ErrorDialog()
        {
            InitializeComponent();
        }

        public void LoadErrorData(string title, string message)
        {
            this.Text = title;
            this.labelMessage.Text = message;
        }
    }
}
