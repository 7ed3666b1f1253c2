using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonControls.UserControls.DeviceManagers;
using CommonLibrary;
using CommonLibrary.Devices;
using ObneVex.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Edits the saved device list (search, add, add new, remove, reorder) in a device list
    /// manager panel bound to a Telvotec device manager of its own. That manager works on the
    /// list file of the main window's device manager, which the main window saved before
    /// opening this dialog; OK saves the edited list, and DeviceListModified tells the main
    /// window to load it again.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceFormListManager : DialogBase
    {
        private const string className = "TelvotecDeviceFormListManager";

        private TelvotecDeviceManager telvotecDeviceManager;
        private DeviceListManagerUserControl deviceListManagerUserControl;

        public TelvotecDeviceFormListManager()
        {
            string methodName = "::TelvotecDeviceFormListManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.telvotecDeviceManager = new TelvotecDeviceManager();
            this.deviceListManagerUserControl = new DeviceListManagerUserControl();
            this.SuspendLayout();
            this.deviceListManagerUserControl.Dock = DockStyle.Fill;
            this.deviceListManagerUserControl.Name = "deviceListManagerUserControl";
            this.PanelMain.Controls.Add(this.deviceListManagerUserControl);
            this.ClientSize = new System.Drawing.Size(691, 261);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringManageDeviceList");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True when the list differs from the one loaded (other devices or another order).
        /// </summary>
        public bool DeviceListModified
        {
            get { return deviceListManagerUserControl.DeviceListModified; }
        }

        /// <summary>
        /// Loads the list the main window saved: the list file of the device manager of the
        /// program's open main window (DeviceFormMain), or the manager's own file without one.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            string methodName = "::OnLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            foreach (Form form in Application.OpenForms)
            {
                DeviceFormMain formMain = form as DeviceFormMain;
                DeviceManager deviceManager = formMain != null ? formMain.DeviceManager as DeviceManager : null;
                if (deviceManager != null)
                {
                    telvotecDeviceManager.DeviceListFileName = deviceManager.DeviceListFileName;
                    break;
                }
            }

            deviceListManagerUserControl.DeviceManager = telvotecDeviceManager;
            try
            {
                deviceListManagerUserControl.LoadDeviceList();
            }
            catch (Exception ex)
            {
                ShowErrorDialog(ex.Message);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// OK saves the edited list; any other way out leaves the saved list as it was.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            string methodName = "::OnFormClosing";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            telvotecDeviceManager.CancelDiscovery();
            if (DialogResult == DialogResult.OK && DeviceListModified)
            {
                deviceListManagerUserControl.SaveDeviceList();
            }

            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                deviceListManagerUserControl.DeviceManager = null;
                telvotecDeviceManager.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
