/*
 * Drives the progress and status UI for long-running work and posts text to the main window.
 * Messages go out as WM_COPYDATA through COPYDATASTRUCT, which copies the string into COM task
 * memory, sends it synchronously and then frees it. The progress calls share one lazily created
 * WaitForm and Splasher pair. Each step pumps the message loop and then sleeps for an interval
 * that can be set in the registry. ShowStatus3 raises an event whose handler, wired in the
 * constructor, shows a task dialog and returns the chosen button's index.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Ookii.Dialogs.WinForms;

namespace DORLERO
{
    internal class AGPStatus
    {
        public const int WM_COPYDATA = 0x004A;

        public class DisplayStatusEventArgs : EventArgs
        {
            public string Message { get; set; }
        }

        public class ShowDialog2EventArgs : EventArgs
        {
            public int Handle { get; set; }
            public string Message { get; set; }
        }

        public class ShowDialog3EventArgs : EventArgs
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public string Buttons { get; set; }
            public int Result { get; set; }
        }

        // Send structure with text
        public struct COPYDATASTRUCT : IDisposable
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
            public void Dispose()
            {
                // Freeing also resets lpData and cbData, so a second Dispose call does nothing
                // instead of freeing the block twice.
                if (lpData != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(lpData);
                    lpData = IntPtr.Zero;
                    cbData = 0;
                }
            }
            public string AsAnsiString => Marshal.PtrToStringAnsi(lpData, cbData);

            /// <summary>
            /// Reads up to the first null character and ignores cbData.
            /// </summary>
            public string AsUnicodeString => Marshal.PtrToStringUni(lpData);

            public static COPYDATASTRUCT CreateForString(int dwData, string value, bool unicode = false)
            {
                // cbData counts bytes plus one: "abc" as Unicode gives 3*2+1 = 7, and as ANSI
                // gives 3+1 = 4.
                COPYDATASTRUCT result = new COPYDATASTRUCT
                {
                    dwData = (IntPtr)dwData,
                    lpData = unicode ?
                    Marshal.StringToCoTaskMemUni(value) :
                    Marshal.StringToCoTaskMemAnsi(value),
                    cbData = ((unicode ?
                    value.Length * 2 :
                    value.Length) + 1)
                };
                return result;
            }
            public static IntPtr Send(IntPtr targetHandle, int dwData, string value, bool unicode = false)
            {
                // SendMessage blocks until the target window has handled WM_COPYDATA, which is why
                // the string memory can be freed right after it returns.
                COPYDATASTRUCT d = CreateForString(dwData, value, unicode);

                // Send it
                IntPtr result = SendMessage(targetHandle, WM_COPYDATA, IntPtr.Zero, ref d);

                // Free the structure's string
                d.Dispose();

                // Return the result as IntPtr to use the max size of the
                // return value in a send message operation
                return result;
            }
        }

        // Send message
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(int hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public event EventHandler<DisplayStatusEventArgs> DisplayStatusHandler = null;
        public event EventHandler<ShowDialog2EventArgs> ShowDialog2Handler = null;
        public event EventHandler<ShowDialog3EventArgs> ShowDialog3Handler = null;
        public event EventHandler CloseDialogHandler = null;

        /// <summary>
        /// Native handle of the wait form, stored as an int. It is 0 until CreateForm runs and is
        /// used by BringStatusToFront.
        /// </summary>
        int phWnd = 0;
        /// <summary>
        /// Sleep lengths in milliseconds, used after each progress update and before hiding the
        /// bar. The constructor may replace them from the registry.
        /// </summary>
        int waitIntervalForSet = 5;
        int waitIntervalForClose = 500;

        internal AGPStatus()
        {
            phWnd = 0;
            m_val = 0;
            m_LastRefreshTime = DateTime.Now;
            // A registry override applies only when its text parses to a positive integer.
            // Missing, non-numeric, zero or negative values keep the built-in 5 and 500 ms.
            string v = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "ProgressBarSetWaitInterval");
            int result = 0;
            int.TryParse(v, out result);
            if (result > 0) waitIntervalForSet = result;
            v = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "ProgressBarCloseWaitInterval");
            result = 0;
            int.TryParse(v, out result);
            if (result > 0) waitIntervalForClose = result;
            // Subscribes this class's own dialog method, so ShowStatus3 has a handler unless a
            // caller removes it.
            ShowDialog3Handler += new EventHandler<ShowDialog3EventArgs>(ShowDialog3);
        }

        internal int SendMessage(string sText, bool IsError = false)
        {
            // Sends to the main form with dwData -1 for errors and 0 otherwise, always as Unicode.
            // The receiver's IntPtr reply is cast to int.
            return (int)COPYDATASTRUCT.Send((IntPtr)AGPVars.PROJ.MainFormHandle,
                IsError ? -1 : 0,
                sText
                , true
            );
        }

        TaskDialog tdlg = new TaskDialog();
        internal int m_val;
        internal DateTime m_LastRefreshTime;
        private WaitForm form = null;
        private Splasher splasher = null;

        internal string ExecuteCommand(string sCmd, string sDir)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            // Splits on spaces and drops empty entries. The first token is the program, and the
            // rest are rejoined as arguments; for example, "git status -s" runs git with "status
            // -s". An empty or all-space command leaves no tokens, and cmds[0] throws.
            string[] cmds = sCmd.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            p.StartInfo.FileName = cmds[0];
            p.StartInfo.Arguments = string.Join(" ", cmds.Skip(1).ToArray());
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WorkingDirectory = sDir;
            p.Start();
            // Closing stdin at once gives the child end-of-input. Reading all of stdout before
            // WaitForExit keeps a full output pipe from stalling the wait.
            p.StandardInput.Close();
            string sOutput = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            p.Close();
            return sOutput;
        }

        private void CreateForm()
        {
            form = new WaitForm();
            // Reading form.Handle creates the native window, so phWnd holds a real handle before
            // the Splasher is shown.
            phWnd = form.Handle.ToInt32();
            form.Width = 500;
            form.Text = AGPVars.ProductDispName;
            splasher = new Splasher(form);
            splasher.Show();
            Wait(0);
        }
        private void Wait(int interval = 0)
        {
            // A zero or negative interval falls back to waitIntervalForSet. DoEvents pumps pending
            // messages so the splash repaints before the sleep blocks the calling thread.
            if (interval <= 0) interval = waitIntervalForSet;
            Application.DoEvents();
            Thread.Sleep(interval);
        }
        internal void ShowStatus2(string msg)
        {
            // All four progress methods return at once when AGPVars.pdlg_show_progress is off.
            // Otherwise they create the form on first use, so no separate setup call is needed.
            if (!AGPVars.pdlg_show_progress)
            {
                return;
            }
            if (form == null) CreateForm();
            splasher.SetInfo(msg);
            Wait(0);
        }
        internal void ShowProgress(string title = "")
        {
            if (!AGPVars.pdlg_show_progress)
            {
                return;
            }
            if (form == null) CreateForm();
            if (!string.IsNullOrEmpty(title)) splasher.SetTitle(title);
            splasher.ShowProgress();
            Wait(0);
        }
        internal void SetProgress(int percent, int waitInterval = 0)
        {
            if (!AGPVars.pdlg_show_progress)
            {
                return;
            }
            if (form == null) CreateForm();
            splasher.SetProgress(percent);
            // A waitInterval of 0 uses the configured set interval, so a caller can hold a
            // specific step longer by passing a larger value.
            Wait(waitInterval);
        }
        internal void CloseProgress()
        {
            if (!AGPVars.pdlg_show_progress)
            {
                return;
            }
            if (form == null) CreateForm();
            // Resets the title, then waits the longer close interval so the final bar stays on
            // screen before it is hidden.
            splasher.SetTitle(AGPVars.ProductDispName);
            Wait(waitIntervalForClose);
            splasher.HideProgress();
            Wait(0);
        }
        internal int ShowStatus3(string title, string msg, string buttons)
        {
            // Returns -1 when no handler is attached. Otherwise the handler writes the zero-based
            // index of the chosen button into e.Result.
            if (ShowDialog3Handler != null)
            {
                var e = new ShowDialog3EventArgs();
                e.Title = title;
                e.Message = msg;
                e.Buttons = buttons;
                ShowDialog3Handler(this, e);
                return e.Result;
            }
            else return -1;
        }

        public void ShowDialog3(object sender, ShowDialog3EventArgs e)
        {
            // The splasher is hidden while the modal dialog is up and restored afterwards, but
            // only if it was showing beforehand.
            bool isSplasherShown = (splasher?.IsShown() ?? false);
            if (isSplasherShown)
            {
                splasher.Hide();
                Wait(0);
            }
            tdlg.WindowTitle = AGPVars.ProductName;
            tdlg.MainInstruction = e.Title;
            tdlg.Content = e.Message;
            // Buttons is a comma-separated list split without trimming. "Yes,No" gives Yes and No,
            // and choosing No returns 1. Duplicate labels return the first match's index.
            var buttons = e.Buttons.Split(new[] {','}).ToList();
            // The same TaskDialog instance is reused across calls, so buttons from earlier calls
            // are cleared first.
            tdlg.Buttons.Clear();
            foreach (string btn in buttons)
            {
                var o = new TaskDialogButton();
                o.Text = btn;
                tdlg.Buttons.Add(o);
            }
            var btnSel = tdlg.ShowDialog();
            e.Result = buttons.FindIndex(s => s == btnSel.Text);
            if (isSplasherShown)
            {
                splasher.Restore();
                Wait(0);
            }
        }

        internal bool StatusIsCancelled()
        {
            return AGPVars.PROJ.Cancelled;
        }
        internal void CloseStatus()
        {
            // Does nothing if no progress call has ever created the form.
            if (form != null)
            {
                splasher.Close();
                Wait(0);
            }
        }
        internal void BringStatusToFront()
        {
            // phWnd is still 0 here if no form has been created.
            SetForegroundWindow(this.phWnd);
        }
        internal string GetGUID()
        {
            // The "B" format wraps the GUID in braces, and the result is upper-cased, e.g.
            // {0F8FAD5B-D9CB-469F-A165-70867728950E}.
            return Guid.NewGuid().ToString("B").ToUpperInvariant();
        }
    }
}
