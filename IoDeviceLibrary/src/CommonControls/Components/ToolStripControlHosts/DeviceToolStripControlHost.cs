/*
 * Hosts a name label on a ToolStrip or StatusStrip and keeps the item enabled only while its
 * ICommunicationsDevice reports Connected. Assigning Device detaches the handler from the old
 * device and attaches it to the new one. It then hands the device to every nested
 * IDeviceUserControl and re-evaluates enabled state. PropertyChanged notifications from the device
 * go through device_PropertyChanged, which drops them while the item is disposed, hidden or not
 * yet created, and marshals them to the UI thread before calling HandleDevicePropertyChanged.
 * Creation and becoming visible trigger the same refresh, and Text is mirrored into the label.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using CommonControls.Properties;
using CommonControls.Forms;
using CommonControls.UserControls;

using CommonLibrary;
using CommonLibrary.Devices;


namespace CommonControls.Components.ToolStripControlHosts
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class DeviceToolStripControlHost : ToolStripControlHostBase, IDeviceUserControl
    {
        /// <summary>
        /// Prefix for every trace message, joined with each method's method_id.
        /// </summary>
        private const string className = "DeviceToolStripControlHost";
        /// <summary>
        /// Value that ResetText restores and ShouldSerializeText compares against, matching the
        /// DefaultValue attribute on Text.
        /// </summary>
        private const string DEFAULT_TEXT = "";

        /// <summary>
        /// One stored delegate is used to subscribe, to unsubscribe and as the BeginInvoke target,
        /// so all three refer to the same handler.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
        /// <summary>
        /// Starts null, and a null device keeps the item disabled.
        /// </summary>
        private ICommunicationsDevice device = null;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelName;

        // Public Methods
        //
        public DeviceToolStripControlHost()
        {
            const string method_id = "::DeviceToolStripControlHost";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            InitializeComponent();
            this.eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);
        }


        // Public Properties
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice Device
        {
            get
            {
                return this.device;
            }
            set
            {
                // Reference comparison, so assigning the current device again neither resubscribes
                // nor re-pushes it to child controls.
                if (this.device != value)
                {
                    this.setDevice(value);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool DeviceConnected
        {
            get
            {
                // True only when a device is set and its state is exactly Connected; any other
                // state counts as disconnected.
                if (this.Device == null)
                    return false;
                    
                if (this.Device.ConnectionState != ConnectionStateType.Connected)
                    return false;

                return true;
            }
        }

        [System.ComponentModel.DescriptionAttribute("Sets the labelName text")]
        [System.ComponentModel.CategoryAttribute("Values")]
        [System.ComponentModel.DefaultValueAttribute(DEFAULT_TEXT)]
         public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // An unchanged value is skipped, so the label is not rewritten.
                if (base.Text != value)
                {
                    setText(value);
                }
            }
        }

        // Protected Methods
        //
        protected virtual void HandleDeviceChanged()
        {
            const string method_id = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Children receive the new device before enabled state is recomputed, so they already
            // reference it when the item is enabled.
            foreach (Control c in Controls)
            {
                this.initializeControlData(c);
            }

            // The empty property name stands for a general refresh rather than a change to one
            // property.
            this.HandleDevicePropertyChanged(this.Device, string.Empty);
        }

        protected virtual void HandleDevicePropertyChanged(object sender, string propertyName)
        {
            const string method_id = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Enabled state is derived only from the connection state; propertyName is not
            // inspected here.
            if ((this.Device == null) || (this.Device.ConnectionState != ConnectionStateType.Connected))
                this.Disable();
            else
                this.Enable();
        }

        protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string method_id = "::OnSubscribeDeviceEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            if (value != null)
            {
                value.PropertyChanged += this.eventHandlerDevicePropertyChanged;
            }
        }

        protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
        {
            const string method_id = "::UnsubscribeDeviceEvents";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            if (value != null)
            {
                value.PropertyChanged -= this.eventHandlerDevicePropertyChanged;
            }
        }

        protected override void OnControlCreated()
        {
            const string method_id = "::OnControlCreated";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Null sender and empty name force one refresh once the control exists, since no
            // device event may arrive to set the initial state.
            this.device_PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            const string method_id = "::OnVisibleChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            base.OnVisibleChanged(e);

            // Refreshes only when the item becomes visible, because notifications that arrive
            // while it is hidden are dropped.
            if (this.Visible)
            {
                this.device_PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
            }
        }

        // Private Methods
        //
        private void dispose()
        {
            const string method_id = "::dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Detaches the handler so the device no longer calls into this disposed item.
            this.UnsubscribeDeviceEvents(this.Device);
        }

        private void setText(string value)
        {
            const string method_id = "::setText";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            base.Text = value;

            // The base Text and the label are kept identical.
            this.labelName.Text = value;
        }

        private void initializeControlData(System.Windows.Forms.Control control)
        {
            const string method_id = "::initializeControlData";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Recursion stops at the first IDeviceUserControl on each branch, so that control is
            // left to pass the device on itself. For a panel holding a device control, the panel
            // is searched and the device control receives Device.
            if (control is IDeviceUserControl)
                ((IDeviceUserControl)control).Device = this.Device;
            else
                foreach (Control c in control.Controls)
                {
                    this.initializeControlData(c);
                }
        }

        private void setDevice(ICommunicationsDevice value)
        {
            const string method_id = "::setDevice";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // The old device must be unsubscribed before the field is overwritten, or its
            // reference is lost while it still holds the handler.
            this.UnsubscribeDeviceEvents(this.device);
            this.device = value;
            this.SubscribeDeviceEvents(this.device);
            // Runs after subscribing, so changes raised during the refresh also reach the handler.
            this.HandleDeviceChanged();
        }

        private void device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            const string method_id = "::device_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method_id);

            // Notifications are ignored for a disposed, hidden or not yet created item. An
            // exception from these checks is only logged and processing continues.
            try
            {
                if (this.IsDisposed)
                    return;

                if (!this.Visible)
                    return;

                if (!this.Created)
                    return;
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + method_id + ": " + exception.Message);
            }

            // From a worker thread, BeginInvoke queues this same method on the UI thread, where
            // InvokeRequired is false and the else branch runs.
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(this.eventHandlerDevicePropertyChanged, new Object[] { sender, e });
                    return;
                }
                catch (Exception exception)
                {
                    // If BeginInvoke fails, the notification is logged and dropped.
                    string what = ": BeginInvoke Exception: " + exception.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + method_id + what);
                }
            }
            else
            {
                string propertyName = string.Empty;

                // Null event args are treated the same as an empty property name.
                if (e != null)
                    propertyName = e.PropertyName;

                this.HandleDevicePropertyChanged(sender, propertyName);
            }
        }

        // Serialization.
        //   Common practice for exposing properties.
        //   These methods are accessed via reflection and should not be
        //     shown hence they are in the region Serialization.
        //
        #region Serialization
#pragma warning disable 108,109

        public new void ResetText()
        {
            // Goes through the Text setter so the label is updated as well.
            this.Text = DEFAULT_TEXT;
        }

        public new bool ShouldSerializeText()
        {
            // The designer writes Text out only when it is not empty, so the resource text
            // assigned in InitializeComponent is serialized unless it is empty.
            return (this.Text != DEFAULT_TEXT);
        }
#pragma warning restore 108,109
        #endregion

        protected override void Dispose( bool disposing )
        {
            // Components are released only on an explicit Dispose, not from a finalizer.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
            // Device unsubscription runs after base disposal and whether or not disposing is true.
            dispose();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelName = new Label();
            this.labelName.Name = "labelName";

            this.Add(this.labelName);
            this.Text = StringResourceManager.Instance.Device;
        }
        #endregion
    }
}
