using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls
{
    /// <summary>
    /// Base of the library's user controls: enabling and disabling as a whole.
    /// </summary>
    public class UserControlBase : UserControl, IUserControlBase
    {
        private const string className = "UserControlBase";

        public virtual void Disable()
        {
            const string methodName = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            SetNativeEnabled(false);
        }

        public virtual void Enable()
        {
            const string methodName = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            SetNativeEnabled(true);
        }

        /// <summary>
        /// Sets the control's own Enabled state.
        /// </summary>
        public virtual void SetNativeEnabled(bool enabled)
        {
            base.Enabled = enabled;
        }

        /// <summary>
        /// Shows a message dialog over the form of this control and returns the button chosen.
        /// </summary>
        public virtual DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (CommonControls.Forms.MessageDialog dialog = new CommonControls.Forms.MessageDialog(text, caption, buttons, icon))
            {
                return dialog.ShowDialog(FindForm());
            }
        }

        /// <summary>
        /// Enables or disables one child control, on the UI thread.
        /// </summary>
        protected void SetControlEnableState(Control control, bool enabled)
        {
            if (control == null || control.Enabled == enabled)
                return;

            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new System.Action<Control, bool>(SetControlEnableState), control, enabled);
                return;
            }

            control.Enabled = enabled;
        }
    }
}
