/*
 * Binds a control to a pan-tilt device. PanTilt reads and writes the inherited Device property.
 * Each device property change re-checks the connection state and then enables or disables the
 * control. When disposing, the control clears Device before the base disposal runs.
 */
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
    public class PanTiltUserControl : DeviceUserControl, IPanTiltUserControl
    {
        private const string className = "PanTiltUserControl";

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IPanTiltDevice PanTilt
        {
            // The as cast returns null when Device is unset or is not an IPanTiltDevice.
            get { return Device as IPanTiltDevice; }
            set { Device = value; }
        }

        /// <summary>True while the device is connected.</summary>
        [Browsable(false)]
        public bool DeviceConnected
        {
            // A null device counts as disconnected, and the null test runs first so
            // ConnectionState is never read on null.
            get { return (Device != null) && (Device.ConnectionState == ConnectionStateType.Connected); }
        }

        protected override void HandleDeviceChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, className + "::HandleDeviceChanged");

            base.HandleDeviceChanged();
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            // Every property change re-runs this check, whatever its name, because propertyName is
            // never examined.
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
    }
}
