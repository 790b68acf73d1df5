using System;
using System.Windows.Forms;

namespace MelreRa
{
    /// <summary>
    /// Thanks the user after a report; shown modeless, closed with OK.
    /// </summary>
    public partial class CongratulationsDialog : Form
    {
        public CongratulationsDialog()
        {
            InitializeComponent();
        }

        public string SetPromptMessage
        {
            get { return this.labelPrompt.Text; }
            set { this.labelPrompt.Text = value; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
