/*
 * Shows a status page for each device of an IDeviceManager, as tabs filling the dialog's main
 * panel. Setting DeviceManager stores the manager and rebuilds the tabs. Each old status control
 * is first detached from its device and the pages are cleared. Then one page is added per device
 * in DeviceList, titled with its DeviceName and holding a TelvotecUserControlStatus bound to that
 * device. Dispose assigns null through the same property, so every status control lets go of its
 * device before the base class disposes.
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
    /// System status: one status page for each device in the device manager's list.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceManagerDialogStatus : DialogBase
    {
        private const string className = "DeviceManagerDialogStatus";

        private IDeviceManager deviceManager;
        private TabControl tabControlDevices;

        public DeviceManagerDialogStatus()
        {
            string methodName = "::DeviceManagerDialogStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.tabControlDevices = new TabControl();
            // Layout is held back while the tab control is set up and resumes without an immediate
            // layout pass.
            this.SuspendLayout();
            this.tabControlDevices.Dock = DockStyle.Fill;
            this.tabControlDevices.Name = "tabControlDevices";
            this.PanelMain.Controls.Add(this.tabControlDevices);
            this.ClientSize = new System.Drawing.Size(460, 360);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringSystemStatus");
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
                // Rebuilds on every assignment, even when the same manager is assigned again.
                handleDeviceListChanged();
            }
        }

        // Builds one page per device; each page's status control follows its own device.
        private void handleDeviceListChanged()
        {
            string methodName = "::handleDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Devices are detached before Clear removes the pages. The cast requires every control
            // on a page to be a TelvotecUserControlStatus, which holds for the pages built below.
            foreach (TabPage page in tabControlDevices.TabPages)
            {
                foreach (Control control in page.Controls)
                {
                    ((TelvotecUserControlStatus)control).Device = null;
                }
            }
            tabControlDevices.TabPages.Clear();

            // With no manager or no list the tab control stays empty; Dispose takes this path.
            if (deviceManager == null || deviceManager.DeviceList == null)
            {
                return;
            }

            // Tabs follow DeviceList order, so a list of three devices gives three tabs, in that
            // order.
            foreach (ICommunicationsDevice device in deviceManager.DeviceList)
            {
                TabPage page = new TabPage(device.DeviceName);
                TelvotecUserControlStatus status = new TelvotecUserControlStatus();
                status.Dock = DockStyle.Fill;
                status.Device = device;
                page.Controls.Add(status);
                tabControlDevices.TabPages.Add(page);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Goes through the property setter so handleDeviceListChanged runs and detaches
                // every status control before base disposal.
                DeviceManager = null;
            }
            base.Dispose(disposing);
        }
    }
}
