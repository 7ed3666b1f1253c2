using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
    /// <summary>
    /// The start-up splash screen: shown on its own thread (ShowSplashScreen is the thread's
    /// start) while the main window loads its settings and creates the connections; the main
    /// window reports its progress with UdpateStatusText / UdpateStatusTextWithStatus and closes
    /// it with CloseSplashScreen. Calls may come before the screen exists: the last text is shown
    /// once it does, and a close asked for early closes it as soon as it is shown.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormSplashScreen : Form
    {
        private const string className = "FormSplashScreen";

        private static readonly object splashLock = new object();
        private static FormSplashScreen splashScreen = null;
        private static string statusText = string.Empty;
        private static TypeOfMessage statusType = TypeOfMessage.Information;
        // shows begun and closes asked for: the n-th close is for the n-th show, so a close
        // stays with its own screen when an earlier screen's thread has not ended yet
        private static int showCount = 0;
        private static int closeCount = 0;

        private int showNumber;
        private readonly Label labelTitle;
        private readonly Label labelStatus;

        public FormSplashScreen()
        {
            this.SuspendLayout();
            this.labelTitle = new Label();
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Dock = DockStyle.Fill;
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            this.labelTitle.Font = new Font(this.Font.FontFamily, 16F, FontStyle.Bold);
            this.labelTitle.Text = Application.ProductName;
            this.labelStatus = new Label();
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Dock = DockStyle.Bottom;
            this.labelStatus.Height = 24;
            this.labelStatus.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelStatus);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(420, 200);
            this.Name = className;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The splash thread's start: shows the screen and runs its message loop until it closes.
        /// </summary>
        public static void ShowSplashScreen()
        {
            const string methodName = "::ShowSplashScreen";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            FormSplashScreen form;
            lock (splashLock)
            {
                showCount++;
                if (closeCount >= showCount)
                {
                    // closed before it was up
                    return;
                }
                splashScreen = new FormSplashScreen();
                splashScreen.showNumber = showCount;
                form = splashScreen;
            }
            try
            {
                Application.Run(form);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + exception.ToString());
            }
            finally
            {
                lock (splashLock)
                {
                    if (splashScreen == form)
                    {
                        splashScreen = null;
                    }
                }
                form.Dispose();
            }
        }

        public static void UdpateStatusText(string text)
        {
            UdpateStatusTextWithStatus(text, TypeOfMessage.Information);
        }

        public static void UdpateStatusTextWithStatus(string text, TypeOfMessage typeOfMessage)
        {
            FormSplashScreen form;
            lock (splashLock)
            {
                statusText = text ?? string.Empty;
                statusType = typeOfMessage;
                form = splashScreen;
            }
            invoke(form, () => form.showStatus());
        }

        public static void CloseSplashScreen()
        {
            const string methodName = "::CloseSplashScreen";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            FormSplashScreen form;
            lock (splashLock)
            {
                closeCount++;
                form = splashScreen;
            }
            invoke(form, () => form.Close());
        }

        /// <summary>
        /// The text shown now (empty before any).
        /// </summary>
        public static string StatusText
        {
            get { lock (splashLock) { return statusText; } }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            showStatus();
            bool close;
            lock (splashLock)
            {
                close = closeCount >= showNumber;
            }
            if (close)
            {
                Close();
            }
        }

        private void showStatus()
        {
            lock (splashLock)
            {
                labelStatus.Text = statusText;
                switch (statusType)
                {
                    case TypeOfMessage.Success: labelStatus.ForeColor = Color.DarkGreen; break;
                    case TypeOfMessage.Warning: labelStatus.ForeColor = Color.DarkOrange; break;
                    case TypeOfMessage.Error: labelStatus.ForeColor = Color.Red; break;
                    default: labelStatus.ForeColor = SystemColors.ControlText; break;
                }
            }
        }

        /// <summary>
        /// Runs the action on the splash thread once the screen has a window; before that, OnShown
        /// picks up the state.
        /// </summary>
        private static void invoke(FormSplashScreen form, Action action)
        {
            if (form == null || form.IsDisposed || !form.IsHandleCreated)
            {
                return;
            }
            try
            {
                form.BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // the screen closed meanwhile
            }
        }
    }
}
