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
                // laid out by hand: the instruction, the content below it, then the buttons in a row
                var inst = new Label { Text = MainInstruction, Font = new System.Drawing.Font(f.Font.FontFamily, 11), Location = new System.Drawing.Point(10, 10) };
                inst.Size = inst.GetPreferredSize(new System.Drawing.Size(400, 0));
                var content = new Label { Text = Content, Location = new System.Drawing.Point(10, inst.Bottom + 8) };
                content.Size = content.GetPreferredSize(new System.Drawing.Size(400, 0));
                f.Controls.Add(inst);
                f.Controls.Add(content);
                int x = 10;
                foreach (TaskDialogButton b in Buttons)
                {
                    var btn = new Button { Text = b.Text, Location = new System.Drawing.Point(x, content.Bottom + 12) };
                    btn.Width = System.Math.Max(75, TextRenderer.MeasureText(b.Text, btn.Font).Width + 20);
                    btn.Click += (s, e) => { result = b; f.Close(); };
                    f.Controls.Add(btn);
                    x = btn.Right + 6;
                }
                f.ClientSize = new System.Drawing.Size(System.Math.Max(420, x + 4), content.Bottom + 12 + 23 + 10);
                f.ShowDialog();
            }
            return result;
        }
    }
}
