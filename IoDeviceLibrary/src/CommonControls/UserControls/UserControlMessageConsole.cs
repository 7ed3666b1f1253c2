/*
 * Keeps a read-only, multi-line text box as a running log, with a bottom strip of Pause, Clear and
 * Save buttons and a Time check box. AppendText may be called from any thread: it posts itself to
 * the UI thread, then drops the line if the console is paused, and otherwise adds it with an
 * optional clock prefix. Text is redirected to the log box. Save asks for a file name and writes
 * the whole log, showing any I/O error in a dialog instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls
{
    /// <summary>
    /// A console of text lines: each line is appended with an optional time stamp unless the
    /// console is paused; Clear empties it and Save writes it to a text file.
    /// </summary>
    public class UserControlMessageConsole : UserControlBase
    {
        private const string className = "UserControlMessageConsole";
        private const string TIME_STAMP_FORMAT = "HH:mm:ss.fff";

        protected Panel PanelBottom;
        protected TextBox TextBoxMessageConsole;
        protected Button ButtonPause;
        protected Button ButtonClear;
        protected Button ButtonSave;
        protected CheckBox CheckBoxTimeStamp;

        /// <summary>
        /// This field is changed only through Paused, which also keeps the Pause button's caption
        /// in step with it.
        /// </summary>
        private bool paused;

        public UserControlMessageConsole()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While paused, appended lines are dropped.
        /// </summary>
        public bool Paused
        {
            get { return paused; }
            set
            {
                paused = value;
                ButtonPause.Text = paused ? "Resume" : "Pause";
            }
        }

        public bool ShowTimeStamp
        {
            get { return CheckBoxTimeStamp.Checked; }
            set { CheckBoxTimeStamp.Checked = value; }
        }

        /// <summary>
        /// The console's text.
        /// </summary>
        public override string Text
        {
            get { return TextBoxMessageConsole.Text; }
            set { TextBoxMessageConsole.Text = value; }
        }

        /// <summary>
        /// Appends one line, from any thread.
        /// </summary>
        public void AppendText(string text)
        {
            // A disposed console ignores new lines before any marshalling is tried.
            if (IsDisposed)
                return;

            // From another thread, the call is re-queued on the UI thread and returns. The pause
            // check then runs on the UI thread when the posted call executes.
            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<string>(AppendText), text);
                return;
            }

            if (Paused)
                return;

            // With time stamps on, appending "ok" at 14:03:07.250 local time gives "14:03:07.250
            // ok".
            string line = ShowTimeStamp ? DateTime.Now.ToString(TIME_STAMP_FORMAT) + " " + text : text;
            // Every line is closed with Environment.NewLine, so the next append starts on a fresh
            // line.
            TextBoxMessageConsole.AppendText(line + Environment.NewLine);
        }

        public void Clear()
        {
            // Clearing empties the log but leaves the pause and time stamp settings as they are.
            TextBoxMessageConsole.Clear();
        }

        private void buttonPause_Click(object sender, EventArgs e)
        {
            Paused = !Paused;
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonSave_Click";

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                // If the dialog is cancelled, nothing is written.
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                    return;

                try
                {
                    // Writes the log exactly as shown, time stamps included, and replaces any
                    // existing file of that name.
                    File.WriteAllText(dialog.FileName, TextBoxMessageConsole.Text);
                }
                catch (Exception ex)
                {
                    // A failed write is traced and reported to the user, and the console's
                    // contents stay as they were.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)CommonControlsEventId.ProgramException, className + methodName + ": " + ex.Message);
                    ShowMessageDialog(ex.Message, StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The bottom panel is added after the fill-docked text box, so it takes the bottom 35
        /// pixels first and the text box fills only the space above it.
        /// </summary>
        private void InitializeComponent()
        {
            this.PanelBottom = new Panel();
            this.TextBoxMessageConsole = new TextBox();
            this.ButtonPause = new Button();
            this.ButtonClear = new Button();
            this.ButtonSave = new Button();
            this.CheckBoxTimeStamp = new CheckBox();
            this.PanelMain.SuspendLayout();
            this.PanelBottom.SuspendLayout();
            this.SuspendLayout();

            this.TextBoxMessageConsole.Multiline = true;
            this.TextBoxMessageConsole.ReadOnly = true;
            this.TextBoxMessageConsole.ScrollBars = ScrollBars.Both;
            this.TextBoxMessageConsole.WordWrap = false;
            this.TextBoxMessageConsole.Dock = DockStyle.Fill;
            this.TextBoxMessageConsole.Name = "TextBoxMessageConsole";

            this.ButtonPause.Location = new Point(3, 6);
            this.ButtonPause.Size = new Size(58, 23);
            this.ButtonPause.Name = "ButtonPause";
            this.ButtonPause.Text = "Pause";
            this.ButtonPause.Click += new EventHandler(buttonPause_Click);
            this.ButtonClear.Location = new Point(67, 6);
            this.ButtonClear.Size = new Size(58, 23);
            this.ButtonClear.Name = "ButtonClear";
            this.ButtonClear.Text = "Clear";
            this.ButtonClear.Click += new EventHandler(buttonClear_Click);
            this.ButtonSave.Location = new Point(131, 6);
            this.ButtonSave.Size = new Size(58, 23);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Text = "Save";
            this.ButtonSave.Click += new EventHandler(buttonSave_Click);
            this.CheckBoxTimeStamp.AutoSize = true;
            this.CheckBoxTimeStamp.Location = new Point(195, 10);
            this.CheckBoxTimeStamp.Name = "CheckBoxTimeStamp";
            this.CheckBoxTimeStamp.Text = "Time";

            this.PanelBottom.Dock = DockStyle.Bottom;
            this.PanelBottom.Height = 35;
            this.PanelBottom.Name = "PanelBottom";
            this.PanelBottom.Controls.Add(this.ButtonPause);
            this.PanelBottom.Controls.Add(this.ButtonClear);
            this.PanelBottom.Controls.Add(this.ButtonSave);
            this.PanelBottom.Controls.Add(this.CheckBoxTimeStamp);

            this.PanelMain.Controls.Add(this.TextBoxMessageConsole);
            this.PanelMain.Controls.Add(this.PanelBottom);

            this.Size = new Size(590, 355);
            this.PanelBottom.ResumeLayout(false);
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
