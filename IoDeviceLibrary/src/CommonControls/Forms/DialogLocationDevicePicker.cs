/*
 * Lets the user pick a location device from a device manager and shows that device's heading and
 * elevation in a spatial coordinate control. Assigning DeviceManager moves the property-change
 * subscription from the old manager to the new one and rebuilds the list box from the manager's
 * location devices. Each entry is labelled by device name or, for a nameless network device, by
 * remote IP address. Rebuilding selects the entry that matches the manager's selected device and
 * enables OK only when an entry exists. Each selection change looks the device up again by its
 * label and copies its heading and elevation, or 0 when nothing matches.
 */
using CommonLibrary.Devices;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Forms
{
    /// <summary>Dialog allowing user to select one of the available location devices</summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DialogLocationDevicePicker : Forms.DialogBase
    {
        // Variables
        private const string className = "DialogLocationDevicePicker";
        protected System.Collections.Generic.List<CommonLibrary.Devices.ILocationDevice> DeviceList;
        /// <summary>
        /// Current manager. It is null until DeviceManager is assigned, and Dispose sets it back to
        /// null, which also drops the event subscription.
        /// </summary>
        private CommonLibrary.Devices.IDeviceManager deviceManager = null;
        /// <summary>
        /// Created once in the constructor and kept, so subscribing, unsubscribing and the
        /// BeginInvoke re-entry all use the same delegate instance.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged = null;

        /// <summary>
        /// Items are plain strings, each a device name or remote IP address. They follow the order
        /// of the location devices in the manager's DeviceList.
        /// </summary>
        protected System.Windows.Forms.ListBox listBoxDeviceList;
        private CommonControls.UserControls.Map.UserControlSpatialCoordinate3d userControlSpatialCoordinate;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Forwards to the coordinate control. UpdateElevation overwrites it on every selection
        /// change, so a value set here lasts only until the next one.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public double Elevation
        {
            get { return userControlSpatialCoordinate.Elevation; }
            set { userControlSpatialCoordinate.Elevation = value; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public double Heading
        {
            get { return userControlSpatialCoordinate.Heading; }
            set { userControlSpatialCoordinate.Heading = value; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public double Latitude
        {
            get { return userControlSpatialCoordinate.Latitude; }
            set { userControlSpatialCoordinate.Latitude = value; }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public double Longitude
        {
            get { return userControlSpatialCoordinate.Longitude; }
            set { userControlSpatialCoordinate.Longitude = value; }
        }

        /// <summary>
        /// Assigning the instance already held does nothing. Any other value, null included, goes
        /// through setDeviceManager, which resubscribes and rebuilds the list.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public CommonLibrary.Devices.IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                if (deviceManager != value)
                { setDeviceManager(value); }
            }
        }

        /// <summary>
        /// Returns the label of the selected entry, or null when SelectedIndex is -1.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public string SelectedDevice
        { get { return (string)listBoxDeviceList.SelectedItem; } }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public int SelectedIndex
        { get { return listBoxDeviceList.SelectedIndex; } }

        /// <summary>
        /// The four ReadOnly properties pass straight through to the coordinate control. The
        /// constructor sets all of them to false, matching the declared default.
        /// </summary>
        [Description("Gets/sets the ElevationReadOnly property"), Category("Values"), DefaultValue(false), RefreshProperties(RefreshProperties.Repaint)]
        public bool ElevationReadOnly
        {
            get { return userControlSpatialCoordinate.ElevationReadOnly; }
            set { userControlSpatialCoordinate.ElevationReadOnly = value; }
        }

        [Description("Gets/sets the HeadingReadOnly property"), Category("Values"), DefaultValue(false), RefreshProperties(RefreshProperties.Repaint)]
        public bool HeadingReadOnly
        {
            get { return userControlSpatialCoordinate.HeadingReadOnly; }
            set { userControlSpatialCoordinate.HeadingReadOnly = value; }
        }

        [Description("Gets/sets the LatitudeReadOnly property"), Category("Values"), DefaultValue(false), RefreshProperties(RefreshProperties.Repaint)]
        public bool LatitudeReadOnly
        {
            get { return userControlSpatialCoordinate.LatitudeReadOnly; }
            set { userControlSpatialCoordinate.LatitudeReadOnly = value; }
        }

        [Description("Gets/sets the LongitudeReadOnly property"), Category("Values"), DefaultValue(false), RefreshProperties(RefreshProperties.Repaint)]
        public bool LongitudeReadOnly
        {
            get { return userControlSpatialCoordinate.LongitudeReadOnly; }
            set { userControlSpatialCoordinate.LongitudeReadOnly = value; }
        }

        private System.ComponentModel.IContainer components = null;

        public DialogLocationDevicePicker()
        {
            const string methodName = "::DialogLocationDevicePicker";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Must run first, because every later line in the constructor uses controls created
            // here.
            InitializeComponent();

            eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler(deviceManager_PropertyChanged);

            buttonCancel.Text = StringResourceManager.Instance.Cancel;
            buttonOk.Text = StringResourceManager.Instance.OK;
            Text = StringResourceManager.Instance.SelectDevice;

            userControlSpatialCoordinate.HeadingReadOnly = false;
            userControlSpatialCoordinate.LatitudeReadOnly = false;
            userControlSpatialCoordinate.LongitudeReadOnly = false;
            userControlSpatialCoordinate.ElevationReadOnly = false;
        }

#region Method Section
        /// <summary>
        /// Setting listBoxDeviceList.SelectedIndex to a new value raises SelectedIndexChanged. That
        /// event refreshes heading and elevation through SelectedDeviceChanged.
        /// </summary>
        protected void UpdateButtonOkState()
        {
            const string methodName = "::UpdateButtonOkState";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (listBoxDeviceList.Items.Count > 0)
            {
                // When the manager reports devices, the list entry for its SelectedDeviceIndex is
                // selected. Otherwise the first entry is selected. Either way the OK button is enabled
                // as long as at least one entry exists.
                if ((DeviceManager != null) && (DeviceManager.DeviceCount > 0))
                { listBoxDeviceList.SelectedIndex = getListIndexOfSelectedDevice(); }
                else
                { listBoxDeviceList.SelectedIndex = 0; }
                SetControlEnableState(buttonOk, true);
            }
            else
            {
                // -1 clears the selection, so SelectedDevice becomes null and the user cannot
                // confirm an empty list.
                listBoxDeviceList.SelectedIndex = -1;
                SetControlEnableState(buttonOk, false);
            }
        }

        /// <summary>
        /// Returns early when there is no manager, leaving the current elevation untouched.
        /// Otherwise the elevation is reset to 0 first, so it stays 0 when no device matches.
        /// </summary>
        protected virtual void UpdateElevation()
        {
            const string methodName = "::UpdateElevation";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (DeviceManager == null)
            { return; }

            Elevation = 0.0;
            ILocationDevice locationDevice = null;
            // The first device whose DeviceName equals the selected label ends the search. If that
            // device is not a location device, the as-cast yields null and the value stays 0. A
            // network device's remote IP is compared only when its name differs.
            foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
            {
                if (d.DeviceName == SelectedDevice)
                {
                    locationDevice = d as ILocationDevice;
                    break;
                }
                else if (d is INetworkDevice)
                {
                    INetworkDevice netD = (INetworkDevice)d;
                    if (netD.RemoteIpAddress == SelectedDevice)
                    {
                        locationDevice = d as ILocationDevice;
                        break;
                    }
                }
            }
            if (locationDevice != null)
            { Elevation = locationDevice.Elevation; }
        }
        /// <summary>
        /// Uses the same lookup as UpdateElevation. Keep the two searches identical so heading and
        /// elevation always come from the same device.
        /// </summary>
        protected virtual void UpdateHeading()
        {
            const string methodName = "::UpdateHeading";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (DeviceManager == null)
            { return; }

            Heading = 0.0;
            ILocationDevice locationDevice = null;
            foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
            {
                if (d.DeviceName == SelectedDevice)
                {
                    locationDevice = d as ILocationDevice;
                    break;
                }
                else if (d is INetworkDevice)
                {
                    INetworkDevice netD = (INetworkDevice)d;
                    if (netD.RemoteIpAddress == SelectedDevice)
                    {
                        locationDevice = d as ILocationDevice;
                        break;
                    }
                }
            }
            if (locationDevice != null)
            { Heading = locationDevice.Heading; }
        }

        /// <summary>
        /// Called for every list selection change. Heading is updated before elevation, and each
        /// makes its own pass over the manager's device list.
        /// </summary>
        protected virtual void SelectedDeviceChanged()
        {
            const string methodName = "::SelectedDeviceChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            UpdateHeading();
            UpdateElevation();
        }

        /// <summary>
        /// Accepts null, so setDeviceManager can pass either the old or the new manager without
        /// checking first.
        /// </summary>
        protected virtual void SubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string methodName = "::SubscribeDeviceManagerEvents";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value != null)
            { value.PropertyChanged += eventHandlerDeviceManagerPropertyChanged; }
        }
        protected virtual void UnsubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string methodName = "::UnsubscribeDeviceManagerEvents";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value != null)
            { value.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged; }
        }

        /// <summary>
        /// After the base close handling, input focus is moved to PanelMain.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            const string methodName = "::OnClosed";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.OnClosed(e);
            PanelMain.Focus();
        }

        /// <summary>
        /// The old manager must be unsubscribed before the field is overwritten, since afterwards
        /// nothing references it. Otherwise its events would keep reaching this dialog.
        /// </summary>
        private void setDeviceManager(IDeviceManager value)
        {
            const string methodName = "::setDeviceManager";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            UnsubscribeDeviceManagerEvents(deviceManager);
            deviceManager = value;
            SubscribeDeviceManagerEvents(deviceManager);
            updateDeviceList();
        }
        /// <summary>
        /// Maps the manager's SelectedDeviceIndex, which counts all devices, to a list box index,
        /// which counts only location devices. Example: with the manager list [A location, B other,
        /// C location] and SelectedDeviceIndex 2, A raises listIndex to 1 and B does not, so at C
        /// the method returns 1. It returns 0 if the selected device is not a location device, if
        /// the index is past the list box's count, or if SelectedDeviceIndex is never reached.
        /// </summary>
        private int getListIndexOfSelectedDevice()
        {
            int managerIndex = 0;
            int listIndex = 0;
            foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
            {
                bool isLocation = d is ILocationDevice;
                if (managerIndex == DeviceManager.SelectedDeviceIndex)
                { return (isLocation && (listIndex < listBoxDeviceList.Items.Count)) ? listIndex : 0; }
                if (isLocation)
                { listIndex++; }
                managerIndex++;
            }
            return 0;
        }
        private void updateDeviceList()
        {
            const string methodName = "::updateDeviceList";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            listBoxDeviceList.Items.Clear();

            if (DeviceManager != null)
            {
                foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
                {
                    // Non-location devices are skipped, which is why list box indices differ from
                    // manager indices.
                    if (!(d is ILocationDevice))
                    { continue; }
                    string name = d.DeviceName;
                    // A network device with no name is listed by its remote IP. UpdateHeading and
                    // UpdateElevation use the same fallback to find it again.
                    if (string.IsNullOrEmpty(name))
                    {
                        if (d is INetworkDevice)
                        { name = ((INetworkDevice)d).RemoteIpAddress; }
                    }
                    listBoxDeviceList.Items.Add(name);
                }
                // Reached only when a manager exists. With no manager, the list is cleared but the
                // OK button state is left as it was.
                UpdateButtonOkState();
            }
        }

        /// <summary>
        /// May be raised on any thread. Off the UI thread, the handler posts itself through
        /// BeginInvoke and returns, then runs the else-branch on the UI thread. If BeginInvoke
        /// throws, the failure is traced as an error and the event is dropped.
        /// </summary>
        private void deviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = "::deviceManager_DeviceListChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (InvokeRequired)
            {
                try
                { BeginInvoke(eventHandlerDeviceManagerPropertyChanged, new object[] { sender, e }); }
                catch (Exception ex)
                {
                    string eMsg = ": BeginInvoke Exception: " + ex.ToString();
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + eMsg);
                }
            }
            else
            {
                if (e == null)
                { return; }

                // Only a DeviceList change rebuilds the list. SelectedDevice, State and any other
                // property names cause no action.
                if (e.PropertyName == "DeviceList")
                { updateDeviceList(); }
                else if (e.PropertyName == "SelectedDevice")
                { return; }
                else if (e.PropertyName == "State")
                { return; }
            }
        }

        private void listBoxDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string methodName = "::listBoxDeviceList_SelectedIndexChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Fires both for user clicks and for programmatic SelectedIndex changes made in
            // UpdateButtonOkState.
            SelectedDeviceChanged();
        }

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Goes through the DeviceManager setter, so a held manager is unsubscribed and the
            // list cleared before the components are disposed.
            DeviceManager = null;
            if (disposing && (components != null))
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list is docked at the top and the coordinate control sits below it. OK and Cancel
        /// are anchored bottom-right and serve as AcceptButton and CancelButton, each with the
        /// matching DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxDeviceList = new System.Windows.Forms.ListBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.userControlSpatialCoordinate = new CommonControls.UserControls.Map.UserControlSpatialCoordinate3d();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.userControlSpatialCoordinate);
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.PanelMain.Controls.Add(this.listBoxDeviceList);
            this.PanelMain.Size = new System.Drawing.Size(199, 273);
            // 
            // listBoxDeviceList
            // 
            this.listBoxDeviceList.Dock = System.Windows.Forms.DockStyle.Top;
            this.listBoxDeviceList.FormattingEnabled = true;
            this.listBoxDeviceList.Location = new System.Drawing.Point(0, 0);
            this.listBoxDeviceList.Name = "listBoxDeviceList";
            this.listBoxDeviceList.Size = new System.Drawing.Size(199, 121);
            this.listBoxDeviceList.TabIndex = 19;
            this.listBoxDeviceList.SelectedIndexChanged += new System.EventHandler(this.listBoxDeviceList_SelectedIndexChanged);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(41, 238);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(70, 23);
            this.buttonOk.TabIndex = 29;
            this.buttonOk.Text = StringResourceManager.Instance.OK;
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(117, 238);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(70, 23);
            this.buttonCancel.TabIndex = 28;
            this.buttonCancel.Text = StringResourceManager.Instance.Cancel;
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // userControlSpatialCoordinate
            // 
            this.userControlSpatialCoordinate.BackColor = System.Drawing.Color.Transparent;
            this.userControlSpatialCoordinate.Location = new System.Drawing.Point(0, 124);
            this.userControlSpatialCoordinate.Margin = new System.Windows.Forms.Padding(0);
            this.userControlSpatialCoordinate.Name = "userControlSpatialCoordinate";
            this.userControlSpatialCoordinate.Size = new System.Drawing.Size(197, 104);
            this.userControlSpatialCoordinate.TabIndex = 30;
            // 
            // DialogLocationDevicePicker
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(199, 273);
            this.Name = "DialogLocationDevicePicker";
            this.Text = StringResourceManager.Instance.SelectDevice;
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
#endregion

    }
}
