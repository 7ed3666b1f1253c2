using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using IoDeviceControls.UserControls;
using MassNotificationControls.Forms;
using MassNotificationLibrary.Devices;
using MeldeVo.UserControls;
using ObneVex.Devices;
using PanTiltControls.UserControls;
using RouterControls.UserControls;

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
        private Form statusView;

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
            this.telvotecUserControlStatus.ViewStatus += new EventHandler<ViewStatusEventArgs>(telvotecUserControlStatus_ViewStatus);
            this.telvotecUserControlStatus.ButtonConnectClick += new EventHandler(telvotecUserControlStatus_ButtonConnectClick);
            this.PanelMain.Controls.Add(this.telvotecUserControlStatus);
            this.ClientSize = new System.Drawing.Size(420, 330);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringStatus");
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A component's row was clicked: shows that part in its own non-modal window, one at a
        /// time: the notifier's detailed status, the part's status control where the part has
        /// one, its details otherwise.
        /// </summary>
        private void telvotecUserControlStatus_ViewStatus(object sender, ViewStatusEventArgs e)
        {
            string methodName = "::telvotecUserControlStatus_ViewStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ICommunicationsDevice device = null;
            DeviceUserControl status = null;
            switch (e.DeviceType)
            {
                case DeviceTypes.MikroTik_Router:
                    // A unit that is not a full Telvotec device has its router as an I/O unit.
                    device = TelvotecDevice != null ? TelvotecDevice.Router : ((TelvotecIoDevice)Telvotec).Router;
                    status = new RouterUserControlStatus();
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    device = TelvotecDevice.PanTiltController;
                    status = new PanTiltUserControlStatus();
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    if (TelvotecDevice == null)
                    {
                        // A TELVOTEC_IO unit's row is its I/O device, or its serial port server
                        // where it has one, as the status control's row reads it.
                        TelvotecIoDevice telvotecIoDevice = (TelvotecIoDevice)Telvotec;
                        device = telvotecIoDevice.HasSerialPortServer ? (ICommunicationsDevice)telvotecIoDevice.SerialPortServer : telvotecIoDevice.IoDevice;
                        status = new IoDeviceUserControlStatus();
                        break;
                    }
                    device = TelvotecDevice.SerialPortServer;
                    status = new SerialPortServerUserControlStatus();
                    break;
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    device = TelvotecDevice.AudioStreamer;
                    break;
                case DeviceTypes.SAM_Audio_Amplifier:
                    device = TelvotecDevice.AudioAmplifier;
                    break;
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    device = TelvotecDevice.CameraController;
                    break;
                case DeviceTypes.Axis_Video_Streamer:
                    device = TelvotecDevice.VideoStreamer;
                    break;
                case DeviceTypes.Maxa_Beam_Spotlight:
                    device = TelvotecDevice.Spotlight;
                    break;
                case DeviceTypes.Priletra_Systems_Laser:
                case DeviceTypes.TELVOTEC_Laser:
                    device = TelvotecDevice.Laser;
                    break;
                case DeviceTypes.TELVOTEC_MNS:
                    device = ((ITelvotecMnsDevice)TelvotecDevice).MassNotifier;
                    break;
            }

            Form view;
            if (e.DeviceType == DeviceTypes.TELVOTEC_MNS)
            {
                view = new MassNotificationDialogDetailedStatus { MassNotifier = (IMassNotificationDevice)device };
            }
            else if (status == null)
            {
                view = new DeviceDialogDetails { Device = device };
            }
            else
            {
                // A TELVOTEC_IO unit's I/O row has the serial port server's type: its view is titled by the device it shows.
                view = new Form { Text = status is IoDeviceUserControlStatus ? device.DeviceDescription : e.DeviceType.ToString().Replace('_', ' '), ClientSize = this.ClientSize };
                status.Dock = DockStyle.Fill;
                view.Controls.Add(status);
            }

            if (statusView != null && !statusView.IsDisposed)
            {
                statusView.Close();
            }
            statusView = view;
            view.Show(this);
            // A status control fills only while its window is shown, so it gets its device now.
            if (status != null)
            {
                status.Device = device;
            }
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
