/*
 * Builds a fixed-size dialog entirely in code, with two labels, one text box and OK/Cancel
 * buttons. The caller shows it modally and checks DialogResult. On OK it then reads inputText,
 * which the OK click handler copies from the text box before the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Fentevo.CustomComponents.InputMessageBox
{
    /// <summary>
    /// Asks for one line of text: a caption, a prompt, an optional line of details above the prompt
    /// and a starting text. After OK, inputText holds what was typed; DialogResult tells OK or Cancel.
    /// </summary>
    public class InputMessageBoxForm : Form
    {
        /// <summary>
        /// Changes only in btnOK_Click, so after Cancel it is still "" and does not hold the
        /// default text.
        /// </summary>
        public string inputText = "";

        private readonly Label lblDetails;
        private readonly Label lblPrompt;
        private readonly TextBox txtInput;
        private readonly Button btnOK;
        private readonly Button btnCancel;

        public InputMessageBoxForm(string caption, string prompt, string details = "", string defaultText = "", CharacterCasing characterCasing = CharacterCasing.Normal)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(400, 130);

            // A null details or defaultText becomes "", so the label and the text box never get
            // null text.
            lblDetails = new Label { Location = new Point(12, 9), Size = new Size(376, 20), Text = details ?? "" };
            lblPrompt = new Label { Location = new Point(12, 34), Size = new Size(376, 20), Text = prompt };
            txtInput = new TextBox { Location = new Point(12, 57), Size = new Size(376, 20), Text = defaultText ?? "", CharacterCasing = characterCasing };
            // The button's DialogResult closes the modal dialog only after the click has been
            // handled, so btnOK_Click still runs and sets inputText first.
            btnOK = new Button { Location = new Point(232, 92), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            btnCancel = new Button { Location = new Point(313, 92), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] { lblDetails, lblPrompt, txtInput, btnOK, btnCancel });
            // Enter goes through OK, so inputText is set; Escape goes through Cancel and leaves it
            // "".
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            inputText = txtInput.Text;
        }
    }
}
