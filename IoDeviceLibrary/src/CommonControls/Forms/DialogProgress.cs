using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
    /// <summary>
    /// A wait dialog: a message and a progress bar. Either it counts a number of seconds down
    /// (TimerProgressStart) and closes itself when they are over, or it shows a running bar until
    /// its owner closes it. A cancel button can be shown.
    /// </summary>
    public class DialogProgress : DialogBase
    {
        private const string className = "DialogProgress";

        private Label labelText;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private Timer timerProgress;
        private readonly int seconds;
        private DateTime startTime;

        /// <summary>
        /// A dialog that waits the given number of seconds once TimerProgressStart is called.
        /// </summary>
        public DialogProgress(string text, bool cancelEnabled, int seconds)
        {
            InitializeComponent();
            this.seconds = Math.Max(0, seconds);
            this.labelText.Text = text;
            this.buttonCancel.Visible = cancelEnabled;
            this.progressBar.Maximum = Math.Max(1, this.seconds * 10);
        }

        /// <summary>
        /// A dialog without a timer; marquee shows a running bar until the dialog is closed.
        /// </summary>
        public DialogProgress(string text, bool cancelEnabled, bool marquee)
            : this(text, cancelEnabled, 0)
        {
            if (marquee)
                this.progressBar.Style = ProgressBarStyle.Marquee;
        }

        /// <summary>
        /// The seconds the progress timer runs.
        /// </summary>
        public int Seconds
        {
            get { return seconds; }
        }

        /// <summary>
        /// Starts counting the seconds; the dialog closes with OK when they are over.
        /// </summary>
        public void TimerProgressStart()
        {
            const string methodName = "::TimerProgressStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            startTime = DateTime.UtcNow;
            progressBar.Value = 0;
            timerProgress.Start();
        }

        /// <summary>
        /// Replaces the message, from any thread.
        /// </summary>
        public void UpdateText(string text)
        {
            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<string>(UpdateText), text);
                return;
            }
            labelText.Text = text;
        }

        private void timerProgress_Tick(object sender, EventArgs e)
        {
            int tenths = (int)((DateTime.UtcNow - startTime).TotalMilliseconds / 100);
            progressBar.Value = Math.Min(progressBar.Maximum, tenths);
            if (tenths >= seconds * 10)
            {
                timerProgress.Stop();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timerProgress.Stop();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timerProgress.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.progressBar = new ProgressBar();
            this.buttonCancel = new Button();
            this.timerProgress = new Timer();
            this.SuspendLayout();

            this.labelText.AutoSize = true;
            this.labelText.Location = new Point(12, 12);
            this.labelText.Name = "labelText";
            this.progressBar.Location = new Point(12, 40);
            this.progressBar.Size = new Size(316, 20);
            this.progressBar.Name = "progressBar";
            this.buttonCancel.Location = new Point(253, 70);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = StringResourceManager.Instance.Cancel;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.timerProgress.Interval = 100;
            this.timerProgress.Tick += new EventHandler(timerProgress_Tick);

            this.PanelMain.Controls.Add(this.labelText);
            this.PanelMain.Controls.Add(this.progressBar);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(340, 105);
            this.ControlBox = false;
            this.Name = className;
            this.ResumeLayout(false);
        }
    }
}
