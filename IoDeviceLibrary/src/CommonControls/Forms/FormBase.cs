using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
    /// <summary>
    /// Base of the library's forms: a main panel that holds the form's controls, enabling and
    /// disabling as a whole, and the message dialogs the forms show.
    /// </summary>
    public class FormBase : Form, IFormBase
    {
        private const string className = "FormBase";

        /// <summary>
        /// A location of PointZero stands for "not placed yet".
        /// </summary>
        public static readonly Point PointZero = new Point(0, 0);

        /// <summary>
        /// A size of SizeZero stands for "no size saved".
        /// </summary>
        public static readonly Size SizeZero = new Size(0, 0);

        protected Panel PanelMain;

        public FormBase()
        {
            this.PanelMain = new Panel();
            this.SuspendLayout();
            this.PanelMain.Name = "PanelMain";
            this.PanelMain.Location = new Point(0, 0);
            this.PanelMain.Dock = DockStyle.Fill;
            this.Controls.Add(this.PanelMain);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True for a form opened by another form of the program (CreateNewChildForm).
        /// </summary>
        public bool ChildForm { get; set; }

        /// <summary>
        /// True from the moment the form starts closing.
        /// </summary>
        public bool IsFormClosing { get; protected set; }

        /// <summary>
        /// True while the form is maximized (kept in the settings).
        /// </summary>
        public bool Maximized { get; set; }

        public virtual void AddControl(Control control)
        {
            PanelMain.Controls.Add(control);
        }

        public virtual void Disable()
        {
            SetNativeEnabled(false);
        }

        public virtual void Enable()
        {
            SetNativeEnabled(true);
        }

        public virtual void SetNativeEnabled(bool enabled)
        {
            PanelMain.Enabled = enabled;
        }

        /// <summary>
        /// Shows a message dialog over this form and returns the button the user chose.
        /// </summary>
        public virtual DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            const string methodName = "::ShowMessageDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName + ": " + caption);

            using (MessageDialog dialog = new MessageDialog(text, caption, buttons, icon))
            {
                return dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Shows a message dialog with a "show this dialog again" check box; showAgain takes the
        /// box's state when the dialog closes.
        /// </summary>
        public virtual DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, ref bool showAgain)
        {
            const string methodName = "::ShowMessageDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName + ": " + caption);

            using (MessageDialog dialog = new MessageDialog(text, caption, buttons, icon, showAgain))
            {
                DialogResult result = dialog.ShowDialog(this);
                showAgain = dialog.ShowThisDialog;
                return result;
            }
        }

        public void ShowErrorDialog(string text)
        {
            ShowMessageDialog(text, StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowNotImplementedDialog()
        {
            ShowMessageDialog("This function is not available for the selected device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            IsFormClosing = !e.Cancel;
        }

        /// <summary>
        /// Enables or disables one control, on the UI thread.
        /// </summary>
        protected void SetControlEnableState(Control control, bool enabled)
        {
            if (control == null || control.Enabled == enabled)
                return;

            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<Control, bool>(SetControlEnableState), control, enabled);
                return;
            }

            control.Enabled = enabled;
        }
    }
}
