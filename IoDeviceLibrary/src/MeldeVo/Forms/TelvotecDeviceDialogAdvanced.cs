using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using PanTiltControls.UserControls;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Advanced settings of a Custom unit whose pan-tilt part is a Moxa controller: its serial
    /// number and firmware version, a firmware update and a telnet session
    /// (MoxaUserControlAdvancedFlow, bound to the unit's pan-tilt controller).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogAdvanced : TelvotecDeviceDialog
    {
        private const string className = "TelvotecDeviceDialogAdvanced";

        private MoxaUserControlAdvancedFlow moxaUserControlAdvancedFlow;

        public TelvotecDeviceDialogAdvanced()
        {
            string methodName = "::TelvotecDeviceDialogAdvanced";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.moxaUserControlAdvancedFlow = new MoxaUserControlAdvancedFlow();
            this.SuspendLayout();
            this.moxaUserControlAdvancedFlow.Dock = DockStyle.Fill;
            this.moxaUserControlAdvancedFlow.Name = "moxaUserControlAdvancedFlow";
            this.PanelMain.Controls.Add(this.moxaUserControlAdvancedFlow);
            this.ClientSize = new System.Drawing.Size(320, 160);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringAdvanced");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The pan-tilt control gets the unit's pan-tilt controller, not the unit.
        /// </summary>
        protected override void InitializeControlData(Control control)
        {
            string methodName = "::InitializeControlData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (control is IPanTiltUserControl)
            {
                ((IPanTiltUserControl)control).PanTilt = TelvotecDevice != null ? TelvotecDevice.PanTiltController : null;
                return;
            }

            base.InitializeControlData(control);
        }
    }
}
