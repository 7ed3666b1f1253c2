using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using MeldeVo.UserControls;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Shows the status of the selected Telvotec device's components; its connect button asks
    /// the main window to connect or disconnect the device.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogStatus : TelvotecDeviceDialog
    {
        private const string className = "TelvotecDeviceDialogStatus";

        private TelvotecUserControlStatus telvotecUserControlStatus;

        /// <summary>
        /// Raised when the user clicks the status control's connect button.
        /// </summary>
        public event EventHandler TelvotecConnectToggle;

        public TelvotecDeviceDialogStatus()
        {
            string methodName = "::TelvotecDeviceDialogStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.telvotecUserControlStatus = new TelvotecUserControlStatus();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.telvotecUserControlStatus.Dock = DockStyle.Fill;
            this.telvotecUserControlStatus.Name = "telvotecUserControlStatus";
            this.telvotecUserControlStatus.ButtonConnectClick += new EventHandler(telvotecUserControlStatus_ButtonConnectClick);
            this.PanelMain.Controls.Add(this.telvotecUserControlStatus);
            this.ClientSize = new System.Drawing.Size(420, 330);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringStatus");
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void telvotecUserControlStatus_ButtonConnectClick(object sender, EventArgs e)
        {
            string methodName = "::telvotecUserControlStatus_ButtonConnectClick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            EventHandler handler = TelvotecConnectToggle;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// A disconnected device leaves the dialog usable: the status control enables its own
        /// connect toggle, which reconnects the device.
        /// </summary>
        public override void Disable()
        {
        }
    }
}
