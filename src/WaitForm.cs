/*
 * A fixed dialog with no control box and no taskbar entry, so it offers no close button. Its
 * status label sits above a progress bar that starts hidden.
 */
using System.Windows.Forms;

namespace DORLERO
{
    // Progress window: status text over a progress bar, shown modeless by Splasher
    internal class WaitForm : Form
    {
        internal Label Info = new Label();
        internal ProgressBar Bar = new ProgressBar();

        internal WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(500, 80);
            Padding = new Padding(10);
            Info.Dock = DockStyle.Fill;
            Bar.Dock = DockStyle.Bottom;
            Bar.Visible = false;
            // The label is added before the bar so the bottom-docked bar is laid out first and the
            // label fills what is left.
            Controls.Add(Info);
            Controls.Add(Bar);
        }
    }
}
