/*
 * Window that shows a device manager's event logger in an EventLoggerUserControlViewer that fills
 * the main panel. Setting DeviceManager hands the manager's DeviceEventLogger to the viewer, or
 * null when the manager is null. Dispose assigns null through that property, so the viewer's
 * logger is cleared before base disposal.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonLibrary;
using CommonLibrary.Devices;
using MeldeVo.UserControls;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Shows the device manager's event log (automation and device events) in the event viewer.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormAutomationEventStatus : FormBase
    {
        private const string className = "FormAutomationEventStatus";

        private IDeviceManager deviceManager;
        private EventLoggerUserControlViewer eventLoggerUserControlViewer;

        public FormAutomationEventStatus()
        {
            string methodName = "::FormAutomationEventStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.eventLoggerUserControlViewer = new EventLoggerUserControlViewer();
            this.SuspendLayout();
            this.eventLoggerUserControlViewer.Dock = DockStyle.Fill;
            this.eventLoggerUserControlViewer.Name = "eventLoggerUserControlViewer";
            this.PanelMain.Controls.Add(this.eventLoggerUserControlViewer);
            this.ClientSize = new System.Drawing.Size(590, 374);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringAutomationEvents");
            this.ResumeLayout(false);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                deviceManager = value;
                // The viewer gets the logger held at the time of assignment; it picks up a later
                // change of DeviceEventLogger only when DeviceManager is set again.
                eventLoggerUserControlViewer.EventLogger = deviceManager == null ? null : deviceManager.DeviceEventLogger;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Goes through the setter so the viewer's EventLogger is set to null before the
                // controls are disposed.
                DeviceManager = null;
            }
            base.Dispose(disposing);
        }
    }
}
