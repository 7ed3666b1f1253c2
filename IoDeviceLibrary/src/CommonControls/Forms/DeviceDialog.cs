/*
 * Binds a configuration dialog to one ICommunicationsDevice. Assigning Device moves the event
 * subscriptions from the old device to the new one, hands the device to every IDeviceUserControl
 * found under PanelMain, and enables or disables the dialog by whether the device is connected.
 * Device property-change and communication-timeout events raised off the UI thread are marshalled
 * back with BeginInvoke before the overridable Handle methods run. Property changes are dropped
 * while the dialog is disposing, disposed, hidden or not yet created, so OnVisibleChanged replays
 * one refresh each time the dialog is shown. Disposal unsubscribes from the device and clears the
 * reference.
 */
using System;
using System.Windows.Forms;
using Common = CommonLibrary;
using System.Diagnostics;

namespace CommonControls.Forms
{
    using CommonControls.UserControls;
    using CommonLibrary.Devices;
    using System.ComponentModel;
    /// <summary>
    /// Dialog for displaying and modifying device configuration.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceDialog : DialogBase
    {
        private const string className = "DeviceDialog";

        /// <summary>
        /// Cached handler delegates, created once in initializeProperties. The same instances are
        /// used to subscribe, to unsubscribe and as the BeginInvoke target that re-enters the
        /// handler on the UI thread.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
        private EventHandler<DeviceCommunicationTimeoutEventArgs> eventHandlerDeviceCommunicationTimeout;

        private ICommunicationsDevice device = null;
        
        /// <summary>
        /// Device to configure.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice Device
        {
            get { return this.device; }
            set 
            {
                // Reference comparison, so assigning the current device again does nothing and
                // never subscribes the handlers a second time.
                if (this.device != value)
                {
                    // Null is accepted: the old device is unsubscribed, child controls receive
                    // null, and the dialog is disabled because DeviceConnected becomes false.
                    this.setDevice(value); 
                }
            }
        }
        /// <summary>
        /// Indication of device communication connected.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool DeviceConnected
        {
            get
            {
                // True only when a device is assigned and its ConnectionState is exactly
                // Connected. Every other state reads as not connected.
                if (this.Device == null)
                {
                    return false;
                }

                if (this.Device.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDialog"/> class.
        /// </summary>
        public DeviceDialog()
        {
            string methodName = "::DeviceDialog"; 
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // initializeProperties runs in the constructor so the handler fields are set before
            // any caller can assign Device. Otherwise setDevice would subscribe null delegates.
            InitializeComponent();

            // Initialize variables.
            initializeProperties();
        }

        #region Event Handlers

        /// <summary>
        /// Device changed.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            string methodName = "::HandleDeviceChanged";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Only the direct children of PanelMain are listed here. InitializeControlData
            // recurses into nested containers.
            foreach (Control control in PanelMain.Controls)
            {
                this.InitializeControlData(control);
            }

            // After the new device has been distributed, the enabled state is recomputed from its
            // connection state.
            this.HandleDevicePropertyChanged();
        }
        /// <summary>
        /// Device property changed.
        /// </summary>
        protected virtual void HandleDevicePropertyChanged()
        {
            string methodName = "::HandleDevicePropertyChanged";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Calls Disable when there is no device or it is not connected, and Enable otherwise.
            if (!this.DeviceConnected)
            {
                this.Disable();
            }
            else
            {
                this.Enable();
            }
        }
        /// <summary>
        /// Device communication timeout.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void HandleDeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            string methodName = "::HandleDeviceCommunicationTimeout";
            // Does nothing beyond tracing here. Derived dialogs override it to react to timeouts,
            // and it is called on the UI thread.
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        #endregion

        /// <summary>
        /// Initialize the control values.
        /// </summary>
        /// <param name="control"></param>
        protected virtual void InitializeControlData(Control control)
        {
            string methodName = "::InitializeControlData";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A control that takes the device receives it, and its own children are not visited.
            // For example, with Panel > TabControl > TabPage > device control, the Panel pass
            // reaches the TabControl, walks its TabPages, and assigns the device to the control on
            // the page.
            if (control is IDeviceUserControl)
            {
                ((IDeviceUserControl)control).Device = this.Device;
            }
            else if (control is TabControl)
            {
                TabControl tabControl = control as TabControl;
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    foreach (Control tabCntrl in tabPage.Controls)
                    {
                        this.InitializeControlData(tabCntrl);
                    }
                }
            }
            else
            {
                foreach (Control cntrl in control.Controls)
                {
                    this.InitializeControlData(cntrl);
                }
            }
        }
        /// <summary>
        /// Subscribe events for the device.
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string methodName = "::SubscribeDeviceEvents";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value != null)
            {
                // Every device gets the property-change subscription. Only IControlDevice devices
                // also raise the communication-timeout event.
                value.PropertyChanged += this.eventHandlerDevicePropertyChanged;

                if (value is IControlDevice)
                {
                    ((IControlDevice)value).DeviceCommunicationTimeout += this.eventHandlerDeviceCommunicationTimeout;
                }
            }
        }
        /// <summary>
        /// Unsubscribe from the device events.
        /// </summary>
        /// <param name="value"></param>
        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            string methodName = "::UnsubscribeDeviceEvents";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value != null)
            {
                // Removes the same cached delegates that SubscribeDeviceEvents added. Null is
                // ignored, so the first assignment from no device is harmless.
                value.PropertyChanged -= this.eventHandlerDevicePropertyChanged;

                if (value is IControlDevice)
                {
                    ((IControlDevice)value).DeviceCommunicationTimeout -= this.eventHandlerDeviceCommunicationTimeout;
                }
            }
        }

        /// <summary>
        /// On visible changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            string methodName = "::OnVisibleChanged";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.OnVisibleChanged(e);

            // While hidden, device_PropertyChanged returns early, so changes can be missed.
            // Showing the dialog replays one change with a null sender and an empty property name,
            // which refreshes the enabled state.
            if (this.Visible)
            {
                //Update
                this.device_PropertyChanged(null, new PropertyChangedEventArgs(string.Empty));
            }
        }

        /// <summary>
        /// Initialize variables.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(this.device_PropertyChanged);
            this.eventHandlerDeviceCommunicationTimeout = new EventHandler<DeviceCommunicationTimeoutEventArgs>(this.device_CommunicationTimeout);
        }
        /// <summary>
        /// Set the active device.
        /// </summary>
        /// <param name="value"></param>
        private void setDevice(ICommunicationsDevice value)
        {
            string methodName = "::setDevice";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The old device is unsubscribed before its reference is overwritten. Otherwise it
            // would keep calling into this dialog with no way to detach it.
            this.UnsubscribeDeviceEvents(this.device);
            this.device = value;
            this.SubscribeDeviceEvents(this.device);
            // Runs after subscribing, so child controls get the new device and the enabled state
            // reflects it.
            this.HandleDeviceChanged();
        }
        /// <summary>
        /// Dispose of the device resources.
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Detaches the handlers so the device no longer holds delegates pointing at this
            // dialog.
            UnsubscribeDeviceEvents(this.device);
            this.device = null;
        }
        /// <summary>
        /// Device property changed.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::device_PropertyChanged";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // These checks filter out events the dialog cannot or need not show. If one of them
            // throws, the error is traced and execution still continues to the dispatch below.
            try
            {
                if (this.Disposing == true)
                {
                    return;
                }

                if (this.IsDisposed == true)
                {
                    return;
                }

                if (this.Visible == false)
                {
                    return;
                }

                if (this.Created == false)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Common.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + ex.Message);
            }

            // On a non-UI thread the cached delegate queues this same method on the UI thread.
            // There InvokeRequired is false, so HandleDevicePropertyChanged runs.
            if (this.InvokeRequired == true)
            {
                try
                {
                    // Any exception, for example when the window handle no longer exists, is
                    // traced and the event is dropped.
                    this.BeginInvoke(this.eventHandlerDevicePropertyChanged, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    string message = ": BeginInvoke Exception: " + ex.ToString();
                    Common.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + message);
                }
            }
            else
            {
                this.HandleDevicePropertyChanged();
            }
        }
        /// <summary>
        /// Device communication timeout.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void device_CommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            string methodName = "::handleDeviceCommunicationTimeout";
            Common.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Unlike device_PropertyChanged, no disposed or visibility checks are made before
            // dispatching. Only the thread hop is applied.
            if (this.InvokeRequired == true)
            {
                try
                {
                    // A failed BeginInvoke is traced and the timeout notification is lost.
                    this.BeginInvoke(this.eventHandlerDeviceCommunicationTimeout, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    string message = ": BeginInvoke Exception: " + ex.ToString();
                    Common.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + message);
                }
            }
            else
            {
                this.HandleDeviceCommunicationTimeout(sender, e);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not on the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Runs on both disposal paths, after the base class has finished, and detaches this
            // dialog from the device.
            dispose();
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(284, 262);
            // 
            // DeviceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = className;
            this.Text = StringResourceManager.Instance.DeviceDialog;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
