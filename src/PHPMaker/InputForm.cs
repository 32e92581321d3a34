/*
 * Shows a fixed-size modal text prompt prefilled with value and returns the dialog result. Value
 * is replaced by the typed text only when OK closes the dialog, so Cancel, Escape or closing the
 * window leave it unchanged.
 */
using System.Windows.Forms;

namespace DORLERO.PHPMaker
{
    // Modal prompt for a text; the text is written back on OK
    internal class InputForm
    {
        internal static DialogResult Show(string caption, string prompt, ref string value)
        {
            using (Form f = new Form())
            {
                f.Text = caption;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.StartPosition = FormStartPosition.CenterScreen;
                f.MinimizeBox = f.MaximizeBox = false;
                f.ClientSize = new System.Drawing.Size(400, 100);
                var label = new Label { Text = prompt, Left = 10, Top = 10, Width = 380 };
                var box = new TextBox { Text = value, Left = 10, Top = 35, Width = 380 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 230, Top = 65 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 315, Top = 65 };
                f.Controls.AddRange(new Control[] { label, box, ok, cancel });
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                DialogResult result = f.ShowDialog();
                // The text box is read before the using block disposes the form.
                if (result == DialogResult.OK) value = box.Text;
                return result;
            }
        }
    }
}
