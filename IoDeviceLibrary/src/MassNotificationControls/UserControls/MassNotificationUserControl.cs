/*
 * Base user control that exposes its device as a mass notification unit and ties the control's
 * enabled state to whether that unit is connected.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonControls.UserControls;
using CommonLibrary;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Base of the mass notification user controls: holds the unit, follows its property changes
    /// (on the control's thread) and enables the control while the unit is connected.
    /// </summary>
    [ComVisible(false)]
    public class MassNotificationUserControl : DeviceUserControl, IMassNotificationUserControl
    {
        private const string className = "MassNotificationUserControl";

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        protected override void HandleDeviceChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDeviceChanged");

            base.HandleDeviceChanged();
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            // Every property change, whatever its name, rechecks the state: a present unit not
            // flagged NotConnected enables the control, and anything else, including no unit,
            // disables it.
            if ((MassNotifier != null) && !MassNotifier.NotConnected)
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
                // The unit is released only on an explicit dispose, and before the base dispose,
                // while the control still exists.
                ReleaseDevice(true);
            }
            base.Dispose(disposing);
        }
    }
}
