// Stand-in for Ookii.Dialogs.WinForms (TaskDialog, TaskDialogButton): only the members AGPStatus uses, built on plain Windows Forms.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
    public class TaskDialogButton
    {
        public string Text { get; set; }
    }

    public class TaskDialog
    {
        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string Content { get; set; }
        public List<TaskDialogButton> Buttons { get; } = new List<TaskDialogButton>();

        // Modal form with the instruction, the content and one button per entry; closing without a click returns a button without text
        public TaskDialogButton ShowDialog()
        {
            TaskDialogButton result = new TaskDialogButton();
            using (Form f = new Form())
            {
                f.Text = WindowTitle;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.StartPosition = FormStartPosition.CenterScreen;
                f.MinimizeBox = f.MaximizeBox = false;
                f.AutoSize = true;
                f.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                panel.Controls.Add(new Label { Text = MainInstruction, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0), Font = new System.Drawing.Font(f.Font.FontFamily, 11) });
                panel.Controls.Add(new Label { Text = Content, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
                var bar = new FlowLayoutPanel { AutoSize = true };
                foreach (TaskDialogButton b in Buttons)
                {
                    var btn = new Button { Text = b.Text, AutoSize = true };
                    btn.Click += (s, e) => { result = b; f.Close(); };
                    bar.Controls.Add(btn);
                }
                panel.Controls.Add(bar);
                f.Controls.Add(panel);
                f.ShowDialog();
            }
            return result;
        }
    }
}
