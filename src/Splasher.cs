using System;
using System.Windows.Forms;

namespace DORLERO
{
    // Shows a WaitForm modeless on the caller's thread (AGPStatus pumps it); Close only hides it so that it can be shown again
    internal class Splasher
    {
        private WaitForm form;

        internal Splasher(WaitForm form)
        {
            this.form = form;
        }

        internal void Show()
        {
            // Refresh paints at once instead of waiting for the next message pump, so text changes
            // show during long work.
            if (!form.Visible) form.Show();
            form.Refresh();
        }

        internal void SetInfo(string info)
        {
            form.Info.Text = info;
            Show();
        }

        internal void SetTitle(string title)
        {
            form.Text = title;
        }

        internal void ShowProgress()
        {
            form.Bar.Visible = true;
            Show();
        }

        internal void SetProgress(int percent)
        {
            // Clamped because ProgressBar throws outside its range, and this assumes the default
            // range of 0–100. For example, 150 shows 100.
            form.Bar.Value = Math.Max(0, Math.Min(100, percent));
            Show();
        }

        // End of a progress: the window goes (the next status shows it again)
        internal void HideProgress()
        {
            form.Bar.Visible = false;
            form.Hide();
        }

        internal bool IsShown()
        {
            return form.Visible;
        }

        internal void Hide()
        {
            form.Hide();
        }

        internal void Restore()
        {
            Show();
        }

        internal void Close()
        {
            form.Hide();
        }
    }
}
