/*
 * Shows a two-state picture box whose enabled state tracks the connection state of an attached
 * communications device. Assigning Device unsubscribes from the old device and subscribes to the
 * new one. Every change is then passed to HandleDevicePropertyChanged, which enables the control
 * only while the device is connected. Device notifications may come from any thread. They are
 * dropped while the control is disposing, disposed, hidden or not yet created, and they are
 * marshalled to the UI thread with BeginInvoke when needed. Creation and becoming visible re-run
 * the same check, so notifications dropped earlier are caught up.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.Components
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NetworkDevicePictureBoxBinaryState : PictureBoxBinaryState, IDeviceUserControl
    {
        private static readonly string className = "NetworkDevicePictureBoxBinaryState";

        private const int EVENT_GRP_DEFAULT = 16;
        private const int EVENT_GRP_EXCEPTION = 2;

        private System.ComponentModel.IContainer components = null;

        public NetworkDevicePictureBoxBinaryState()
        {
            string methodName = @"::NetworkDevicePictureBoxBinaryState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            InitializeComponent();

            // The control starts disabled until a connected device is attached.
            Disable();

            // The handler is kept in one field so that subscribe, unsubscribe and the BeginInvoke
            // re-dispatch all use the same delegate.
            eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);
        }

        public virtual void Disable()
        {
            string methodName = @"::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            SetEnableState(this, false);
        }

        public virtual void Enable()
        {
            string methodName = @"::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            SetEnableState(this, true);
        }

        /// <summary>
        /// Treated as a change of every property: an empty name makes the connection check run in
        /// full.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            string methodName = @"::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            HandleDevicePropertyChanged(string.Empty);
        }

        protected virtual void HandleDevicePropertyChanged(String propertyName)
        {
            string methodName = @"::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // The property name is not used, so any device notification re-checks the connection
            // state. A null device counts as disconnected.
            if ((Device == null) || (Device.ConnectionState != ConnectionStateType.Connected))
            {
                Disable();

                return;
            }

            Enable();
        }

        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string methodName = @"::SubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            if (value != null)
            {
                value.PropertyChanged += eventHandlerDevicePropertyChanged;
            }
        }

        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string methodName = @"::UnsubscribeDeviceEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            if (value != null)
            {
                value.PropertyChanged -= eventHandlerDevicePropertyChanged;
            }
        }

        protected void SetEnableState(Control control, Boolean enabled)
        {
            string methodName = @"::SetEnableState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // A null control or an unchanged state leaves Enabled untouched.
            if ((control == null) || (control.Enabled == enabled))
            {
                return;
            }

            control.Enabled = enabled;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            string methodName = @"::OnMouseClick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // Only left clicks with a device attached reach the base handler. Other clicks stop
            // here, so the base class does not receive them.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            if (Device == null)
            {
                return;
            }

            base.OnMouseClick(e);
        }

        protected override void OnCreateControl()
        {
            String methodName = @"::OnCreateControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            base.OnCreateControl();

            // Notifications that arrived before the control was created were dropped by
            // device_PropertyChanged, so the state is synced once here.
            device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            string methodName = @"::OnVisibleChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            base.OnVisibleChanged(e);

            // While hidden, notifications are ignored, so becoming visible triggers a re-sync.
            if (!Visible)
            {
                return;
            }

            device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
        }

        public void dispose()
        {
            string methodName = @"::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // Detaches from the current device so that it no longer calls into this control.
            UnsubscribeDeviceEvents(Device);
        }

        private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;

        private CommonLibrary.Devices.ICommunicationsDevice device;

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the device is assigned
        /// only in code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)]
        public CommonLibrary.Devices.ICommunicationsDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                // Assigning the same device again does nothing, which avoids an unsubscribe and
                // resubscribe cycle.
                if (device != value)
                {
                    setDevice(value);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         Browsable(false)]
        public Boolean DeviceConnected
        {
            get
            {
                if (Device == null)
                {
                    return false;
                }

                if (Device.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                return true;
            }
        }

        private void setDevice(CommonLibrary.Devices.ICommunicationsDevice value)
        {
            string methodName = @"::setDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // The old device is detached before the field changes, so the handler stays subscribed
            // to only one device at a time.
            UnsubscribeDeviceEvents(device);
            device = value;
            SubscribeDeviceEvents(value);

            HandleDeviceChanged();
        }

        private void device_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            string methodName = @"::device_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            // If any of these state checks throws, the error is traced and processing continues
            // past the guard.
            try
            {
                if (Disposing)
                {
                    return;
                }

                if (IsDisposed)
                {
                    return;
                }

                if (!Visible)
                {
                    return;
                }

                if (!Created)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, EVENT_GRP_EXCEPTION, className + methodName + @": " + ex.Message);
            }

            // On a non-UI thread the same handler is queued with BeginInvoke. It runs again on the
            // UI thread, where InvokeRequired is false, and reaches HandleDevicePropertyChanged.
            // Failures to queue it are only traced.
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(eventHandlerDevicePropertyChanged, new Object[] { sender, e });
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, EVENT_GRP_EXCEPTION, className + methodName + @": BeginInvoke Exception: " + ex.ToString());
                }
            }
            else
            {
                // A null argument is treated like an empty property name.
                var propertyName = string.Empty;
                if (e != null)
                {
                    propertyName = e.PropertyName;
                }

                HandleDevicePropertyChanged(propertyName);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // Device unsubscription runs after base disposal on both the disposing and the
            // finalizer path.
            dispose();
        }

        /// <summary>
        /// Starts with no images and takes the true and false tooltip texts from the shared string
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.FalseStateImage = null;
            this.TrueStateImage = null;
            this.TrueStateToolTipText = StringResourceManager.Instance.True;
            this.FalseStateToolTipText = StringResourceManager.Instance.False;
        }
    }
}
