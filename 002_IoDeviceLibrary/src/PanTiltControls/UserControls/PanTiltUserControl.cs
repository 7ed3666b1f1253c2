using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls.UserControls;

using CommonLibrary;
using CommonLibrary.Devices;

using PanTiltLibrary.Devices;

namespace PanTiltControls.UserControls
{
    /// <summary>
    /// Base of the pan-tilt user controls: holds the device, follows its property changes (on the
    /// control's thread) and enables the control while the device is connected.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PanTiltUserControl : UserControlBase, IPanTiltUserControl
    {
        private const string className = "PanTiltUserControl";

        private ICommunicationsDevice device;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public ICommunicationsDevice Device
        {
            get { return device; }
            set
            {
                if (device == value)
                {
                    return;
                }
                if (device != null)
                {
                    device.PropertyChanged -= device_PropertyChanged;
                }
                device = value;
                if (device != null)
                {
                    device.PropertyChanged += device_PropertyChanged;
                }
                HandleDeviceChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IPanTiltDevice PanTilt
        {
            get { return Device as IPanTiltDevice; }
            set { Device = value; }
        }

        /// <summary>True while the device is connected.</summary>
        [Browsable(false)]
        public bool DeviceConnected
        {
            get { return (Device != null) && (Device.ConnectionState == ConnectionStateType.Connected); }
        }

        protected virtual void HandleDeviceChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, className + "::HandleDeviceChanged");

            // An empty property name re-evaluates the whole state.
            HandleDevicePropertyChanged(string.Empty);
        }

        protected virtual void HandleDevicePropertyChanged(string propertyName)
        {
            if (DeviceConnected)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Device = null;
            }
            base.Dispose(disposing);
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action<string>(HandleDevicePropertyChanged), e.PropertyName);
                }
                return;
            }
            HandleDevicePropertyChanged(e.PropertyName);
        }
    }
}
