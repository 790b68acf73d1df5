using System.Windows.Forms;

namespace MelreRa
{
    /// <summary>
    /// Asks the user to confirm a report; Yes (Enter) or No (Escape), and "don't ask again".
    /// </summary>
    public partial class ConfirmationDialog : Form
    {
        public ConfirmationDialog()
        {
            InitializeComponent();
        }

        public string SetPromptMessage
        {
            set { this.labelPrompt.Text = value; }
        }
    }
}
