using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.ToolStrips;
using CommonLibrary;
using ObneVex.Devices;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// A device tool strip whose device is a Telvotec unit; it opens child windows and is told
    /// when one of them closes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceToolStrip : DeviceToolStrip
    {
        private const string className = "TelvotecDeviceToolStrip";

        private FormClosedEventHandler eventHandlerChildFormClosed;

        public TelvotecDeviceToolStrip()
        {
            eventHandlerChildFormClosed = new FormClosedEventHandler(childForm_FormClosed);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecBase Telvotec
        {
            get { return Device as ITelvotecBase; }
            set { Device = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecDevice TelvotecDevice
        {
            get { return Device as ITelvotecDevice; }
        }

        /// <summary>
        /// Creates a form of the given type, centred over this strip's form; its closing is
        /// reported through HandleChildFormClose.
        /// </summary>
        protected Form CreateNewChildForm(Type formType)
        {
            const string methodName = "::CreateNewChildForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Form form = (Form)Activator.CreateInstance(formType);
            if (form is CommonControls.Forms.FormBase)
            {
                ((CommonControls.Forms.FormBase)form).ChildForm = true;
            }
            form.Owner = FindForm();
            SetChildFormStartPosition(form);
            form.FormClosed += eventHandlerChildFormClosed;
            return form;
        }

        /// <summary>
        /// Tells the user of an error over this strip's form.
        /// </summary>
        public void ShowErrorDialog(string text)
        {
            ShowMessageDialog(text, CommonControls.StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// A child form opened with CreateNewChildForm has closed.
        /// </summary>
        protected virtual void HandleChildFormClose(object sender, FormClosedEventArgs e)
        {
            const string methodName = "::HandleChildFormClose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Form form = sender as Form;
            if (form != null)
            {
                form.FormClosed -= eventHandlerChildFormClosed;
            }
        }

        private void childForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            HandleChildFormClose(sender, e);
        }
    }
}
