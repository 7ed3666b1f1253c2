using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Base of the mass notification user controls: holds the unit, follows its property changes
    /// (on the control's thread) and enables the control while the unit is connected.
    /// </summary>
    [ComVisible(false)]
    public class MassNotificationUserControl : UserControlBase, IMassNotificationUserControl
    {
        private const string className = "MassNotificationUserControl";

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
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        protected virtual void HandleDeviceChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDeviceChanged");

            // An empty property name re-evaluates the whole state.
            HandleDevicePropertyChanged(string.Empty);
        }

        protected virtual void HandleDevicePropertyChanged(string propertyName)
        {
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
            if (disposing && device != null)
            {
                device.PropertyChanged -= device_PropertyChanged;
                device = null;
            }
            base.Dispose(disposing);
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            string propertyName = e != null ? e.PropertyName : string.Empty;
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action<string>(HandleDevicePropertyChanged), propertyName);
                }
                return;
            }
            HandleDevicePropertyChanged(propertyName);
        }
    }
}
