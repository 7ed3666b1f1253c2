/*
 * Hosts the automation event editor in a resizable dialog and passes the group manager through to
 * it; the form keeps no copy of its own. TelvotecGroupManager reads and writes the user control's
 * property, and disposal sets that property back to null.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonLibrary;
using MeldeVo.UserControls;
using ObneVex.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// The automation events of the group manager (menu "Automation"): the event editor
    /// TelvotecAutomationManagerUserControl bound to TelvotecGroupManager.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecAutomationManagerForm : DialogBase
    {
        private const string className = "TelvotecAutomationManagerForm";

        private TelvotecAutomationManagerUserControl telvotecAutomationManagerUserControl;

        public TelvotecAutomationManagerForm()
        {
            string methodName = "::TelvotecAutomationManagerForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.telvotecAutomationManagerUserControl = new TelvotecAutomationManagerUserControl();
            this.SuspendLayout();
            this.telvotecAutomationManagerUserControl.Dock = DockStyle.Fill;
            this.telvotecAutomationManagerUserControl.Name = "telvotecAutomationManagerUserControl";
            this.PanelMain.Controls.Add(this.telvotecAutomationManagerUserControl);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ClientSize = new System.Drawing.Size(640, 400);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringAutomation");
            this.ResumeLayout(false);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TelvotecGroupManager TelvotecGroupManager
        {
            // Get and set both forward to the user control, so the value read here is always the
            // one the control holds.
            get { return telvotecAutomationManagerUserControl.TelvotecGroupManager; }
            set { telvotecAutomationManagerUserControl.TelvotecGroupManager = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager is cleared before base.Dispose, while the user control still exists,
                // and only when disposing, since other managed objects must not be touched from
                // the finalizer path.
                telvotecAutomationManagerUserControl.TelvotecGroupManager = null;
            }
            base.Dispose(disposing);
        }
    }
}
