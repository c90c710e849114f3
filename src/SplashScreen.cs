/*
 * Builds two small fixed-size dialogs entirely in code. SplashScreen shows the product name and
 * version taken from Application and closes on its button. NotActivated shows a machine id and
 * takes a typed code. As it closes, it copies how it was left and what was typed into public
 * fields for the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SplashScreen
{
    /// <summary>
    /// The About box: product name and version, and a button that closes it.
    /// </summary>
    public class SplashScreen : Form
    {
        public SplashScreen()
        {
            Text = "About " + Application.ProductName;
            ClientSize = new Size(360, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Label name = new Label { Text = Application.ProductName, Font = new Font("Arial", 16F, FontStyle.Bold), Bounds = new Rectangle(20, 20, 320, 30) };
            Label version = new Label { Text = "Version " + Application.ProductVersion, Bounds = new Rectangle(20, 60, 320, 20) };
            Button close = new Button { Text = "Close", Bounds = new Rectangle(260, 110, 80, 28) };
            close.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { name, version, close });
            // Esc presses the close button as well.
            CancelButton = close;
        }
    }

    /// <summary>
    /// Asks for the activation code of this machine's id. dr holds how the dialog was left and
    /// result the code that was typed.
    /// </summary>
    public class NotActivated : Form
    {
        /// <summary>
        /// Holds Cancel until the form closes, so a caller reading it earlier sees Cancel.
        /// </summary>
        public DialogResult dr = DialogResult.Cancel;
        public string result = "";

        public NotActivated(string id)
        {
            Text = "Activation";
            ClientSize = new Size(360, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Label info = new Label { Text = "This copy is not activated. Machine ID: " + id + "\nEnter the activation code:", Bounds = new Rectangle(20, 15, 320, 40) };
            TextBox code = new TextBox { Bounds = new Rectangle(20, 65, 320, 22) };
            // A button with a DialogResult closes the form when it is shown as a modal dialog;
            // Enter and Esc press these buttons through AcceptButton and CancelButton.
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(170, 110, 80, 28), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Bounds = new Rectangle(260, 110, 80, 28), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { info, code, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Copied on FormClosing while the text box still exists, so the caller can read dr and
            // result after the form is gone.
            FormClosing += (s, e) =>
            {
                dr = DialogResult;
                result = code.Text;
            };
        }
    }
}
