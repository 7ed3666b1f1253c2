using System;
using System.ComponentModel;
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    /// <summary>
    /// Base of the user controls that show one device: holds the device, follows its property
    /// changes on the control's thread (HandleDevicePropertyChanged) and calls HandleDeviceChanged
    /// whenever another device is set. Disposing stops following the device.
    /// </summary>
    public class DeviceUserControl : UserControlBase, IDeviceUserControl
    {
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

        /// <summary>
        /// Called after another device (or none) was set.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            // An empty property name re-evaluates the whole state.
            HandleDevicePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Called on the control's thread for each property change of the device.
        /// </summary>
        protected virtual void HandleDevicePropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Stops following the device; with forget set Device also reads null afterwards (without
        /// a call of HandleDeviceChanged).
        /// </summary>
        protected void ReleaseDevice(bool forget)
        {
            if (device == null)
            {
                return;
            }
            device.PropertyChanged -= device_PropertyChanged;
            if (forget)
            {
                device = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseDevice(false);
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
