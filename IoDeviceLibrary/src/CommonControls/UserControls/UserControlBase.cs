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
        protected const string STR_MethodSeparator = "::";

        /// <summary>
        /// The panel that holds the control's own controls.
        /// </summary>
        protected Panel PanelMain;

        public UserControlBase()
        {
            this.PanelMain = new Panel();
            this.SuspendLayout();
            this.PanelMain.Name = "PanelMain";
            this.PanelMain.Dock = DockStyle.Fill;
            this.Controls.Add(this.PanelMain);
            this.ResumeLayout(false);
        }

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

        /// <summary>
        /// Enables or disables one tool strip or menu item, on the UI thread.
        /// </summary>
        protected void SetControlEnableState(ToolStripItem item, bool enabled)
        {
            if (item == null || item.Enabled == enabled)
                return;

            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new System.Action<ToolStripItem, bool>(SetControlEnableState), item, enabled);
                return;
            }

            item.Enabled = enabled;
        }

        protected void SetControlText(Control control, string text)
        {
            if (control != null && control.Text != text)
                control.Text = text;
        }

        protected void SetControlVisibleState(Control control, bool visible)
        {
            if (control != null && control.Visible != visible)
                control.Visible = visible;
        }

        /// <summary>
        /// Creates a form of the given type, owned by the form of this control.
        /// </summary>
        protected Form CreateNewChildForm(System.Type formType)
        {
            Form form = (Form)System.Activator.CreateInstance(formType);
            if (form is CommonControls.Forms.FormBase)
                ((CommonControls.Forms.FormBase)form).ChildForm = true;
            form.StartPosition = FormStartPosition.CenterParent;
            return form;
        }

        /// <summary>
        /// Places the form over the centre of this control's form.
        /// </summary>
        protected void SetChildFormStartPosition(Form form)
        {
            SetChildFormStartPosition(this, form);
        }

        internal static void SetChildFormStartPosition(Control owner, Form form)
        {
            Form ownerForm = owner.FindForm();
            if (form == null || ownerForm == null)
                return;

            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(
                System.Math.Max(0, ownerForm.Location.X + (ownerForm.Width - form.Width) / 2),
                System.Math.Max(0, ownerForm.Location.Y + (ownerForm.Height - form.Height) / 2));
        }

        /// <summary>
        /// The child forms of the hosting DeviceFormMain; null when the control is hosted elsewhere.
        /// </summary>
        protected System.Collections.Generic.List<Form> ChildFormList
        {
            get { return (FindForm() as CommonControls.Forms.DeviceFormMain)?.ChildFormList; }
        }

        /// <summary>
        /// Hooked to a child dialog's FormClosed: takes the dialog out of ChildFormList.
        /// </summary>
        protected FormClosedEventHandler EventHandlerChildFormClosed
        {
            get { return childFormClosed; }
        }

        private void childFormClosed(object sender, FormClosedEventArgs e)
        {
            Form form = sender as Form;
            if (form == null)
                return;

            form.FormClosed -= childFormClosed;
            ChildFormList?.Remove(form);
            (form.Owner as CommonControls.Forms.DeviceFormMain)?.ChildFormList.Remove(form);
        }

        protected void ShowErrorDialog(string text)
        {
            ShowMessageDialog(text, StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        protected void ShowWarningDialog(string text)
        {
            ShowMessageDialog(text, StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected void ShowNotImplementedDialog()
        {
            ShowMessageDialog("This function is not available for the selected device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
