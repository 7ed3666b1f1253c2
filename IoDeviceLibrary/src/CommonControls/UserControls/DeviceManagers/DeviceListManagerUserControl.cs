/*
 * Provides a two-pane editor for a device list: the left pane shows devices found by a discovery
 * search on DeviceManager, and the right pane shows the saved device list, each with a read-only
 * properties panel. Button clicks, double-clicks and drag and drop are forwarded to DeviceManager
 * as search, cancel, add, remove and move requests. The base class's notification hooks (manager
 * changed, list changed, selection changed, discovery completed, state changed) rebuild the list
 * boxes and then call SetButtonState to recompute which controls are enabled. LoadDeviceList
 * snapshots the manager's devices into InitialDeviceList so that DeviceListModified can later
 * compare the current list with it. Discovery port errors may arrive on a worker thread and are
 * marshalled to the UI thread before a message box is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using static CommonLibrary.Debugging;

using CommonLibrary.Devices;
using CommonLibrary.Protocol;

using CommonControls.Forms;

namespace CommonControls.UserControls.DeviceManagers
{
    /// <summary>
    /// Hidden from COM; DeviceManager, PanelMain and the Handle and Subscribe hooks overridden here
    /// come from DeviceManagerUserControl.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceListManagerUserControl : DeviceManagerUserControl
    {
        // class
        private const string className = "DeviceListManagerUserControl";

        // properties
        protected List<ICommunicationsDevice> InitialDeviceList;

        /// <summary>
        /// Set by MouseDown on a valid row and cleared by the first MouseMove, which then starts
        /// the drag; MouseUp and DragDrop also clear it, so a click without movement never starts a
        /// drag.
        /// </summary>
        private bool doDragDrop;

        // delegates
        private EventHandler eventHandlerDeviceManagerDiscoveryPortAccessError;

        // controls
        private Button buttonAddNewDevice;
        private Button buttonSearchForDevices;
        private Label labelDeviceList;
        private Label labelDiscoveredDevices;
        private Button buttonDown;
        private Button buttonUp;
        private Button buttonRemove;
        private Button buttonAdd;
        private Label labelProperties;
        private Label label1;
        /// <summary>
        /// Shows the selected saved device; HandleSelectedDeviceChanged fills it.
        /// </summary>
        protected UserControlNetworkDevicePropertiesReadOnly networkDevicePropertiesDeviceList;
        /// <summary>
        /// Shows the selected discovery response; listBoxDiscoveryResponses_SelectedIndexChanged
        /// fills it.
        /// </summary>
        protected UserControlNetworkDevicePropertiesReadOnly networkDevicePropertiesDiscoveryResponse;
        private Button buttonOk;
        private Button buttonCancel;
        /// <summary>
        /// Holds display strings only; row i stands for DeviceManager.DeviceList[i], and every
        /// handler relies on this when it maps a row back to a device.
        /// </summary>
        protected ListBox listBoxDeviceList;
        /// <summary>
        /// Row i stands for DeviceManager.DiscoveryResponseList[i]; HandleDiscoveryCompleted
        /// rebuilds the whole list.
        /// </summary>
        protected ListBox listBoxDiscoveryResponses;

        /// <summary>
        /// Recomputed on every read against the snapshot taken by LoadDeviceList; it is false when
        /// there is no manager or no snapshot.
        /// </summary>
        public bool DeviceListModified
        {
            get
            {
                return CheckForDeviceListModified();
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        // constructors/destructor
        public DeviceListManagerUserControl()
        {
            const string methodName = "::DeviceListManagerUserControl";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // Must run before InitializeProperties, because SetButtonState there reads the buttons
            // and list boxes created here.
            InitializeComponent();

            InitializeProperties();
        }

        #region Public methods
        public virtual void StartDiscovery()
        {
            const string methodName = "::StartDiscovery";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // Each public entry point returns without doing anything when no manager is attached.
            if (DeviceManager == null) return;

            // The old responses and their properties are cleared after the manager is asked to
            // search, so a new result list starts empty.
            DeviceManager.StartDiscovery();
            networkDevicePropertiesDiscoveryResponse.Clear();
            listBoxDiscoveryResponses.Items.Clear();
            // Only a state read right after the call switches the caption to Cancel; otherwise
            // HandleStateChanged sets the caption when the state later changes.
            if (
                (DeviceManager.State == DeviceManagerStateType.Searching)
                || (DeviceManager.State == DeviceManagerStateType.Waiting_For_Port)
            )
            {
                SetControlText(buttonSearchForDevices, StringResourceManager.Instance.Cancel);
            }
        }

        public virtual void CancelDiscovery()
        {
            const string methodName = "::CancelDiscovery";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // The Search caption is restored unless the manager still reports Searching or Ready
            // right after the call; HandleStateChanged and HandleDiscoveryCompleted also reset it.
            DeviceManager.CancelDiscovery();
            if (
                (DeviceManager.State != DeviceManagerStateType.Searching)
                && (DeviceManager.State != DeviceManagerStateType.Ready)
            )
            {
                SetControlText(buttonSearchForDevices, StringResourceManager.Instance.Search);
            }
        }

        public void LoadDeviceList()
        {
            const string methodName = "::LoadDeviceList";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // The list and option settings are loaded into the manager before the snapshot is
            // taken, so the snapshot reflects the loaded state.
            DeviceManager.LoadDeviceList();
            DeviceManager.LoadOptionSettings();

            // archive the initial list
            ICommunicationsDevice[] deviceList = new ICommunicationsDevice[DeviceManager.DeviceCount];
            // The array is sized from DeviceCount, so CopyTo relies on that count matching the
            // length of DeviceList.
            DeviceManager.DeviceList.CopyTo(deviceList, 0);
            // Clearing before AddRange makes a repeated load replace the snapshot instead of
            // appending to it.
            InitialDeviceList.Clear();
            InitialDeviceList.AddRange(deviceList);
        }

        public virtual void SaveDeviceList()
        {
            const string methodName = "::SaveDeviceList";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            DeviceManager.SaveDeviceList();
        }

        #endregion

        #region Protected methods
        protected override void HandleDeviceManagerChanged()
        {
            const string methodName = "::HandleDeviceManagerChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // With no manager, both lists, both property panels and the snapshot are emptied so
            // nothing from the previous manager stays visible.
            if (DeviceManager == null)
            {
                InitialDeviceList.Clear();
                listBoxDiscoveryResponses.Items.Clear();
                listBoxDeviceList.Items.Clear();
                networkDevicePropertiesDeviceList.Clear();
                networkDevicePropertiesDiscoveryResponse.Clear();

                // Disabling PanelMain disables all of its child controls at once.
                SetControlEnableState(PanelMain, false);
                return;
            }

            SetControlEnableState(PanelMain, true);

            base.HandleDeviceManagerChanged();
        }

        protected override void HandleDeviceListChanged()
        {
            const string methodName = "::HandleDeviceListChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // The previous row is kept so that, after the rebuild, the code can tell whether the
            // selected index came out unchanged.
            int saveIndex = listBoxDeviceList.SelectedIndex;
            listBoxDeviceList.Items.Clear();
            networkDevicePropertiesDeviceList.Clear();

            // display all the devices
            if (DeviceManager == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)TraceEvents.TraceWarning,
                    className + methodName + ": DeviceManager == null"
                );
                SetButtonState();
                return;
            }
            if (DeviceManager.DeviceList == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)TraceEvents.TraceWarning,
                    className + methodName + ": DeviceManager.DeviceList == null"
                );
                SetButtonState();
                return;
            }

            // Each entry must implement INetworkDevice; otherwise the foreach cast throws
            // InvalidCastException.
            foreach (INetworkDevice networkDevice in DeviceManager.DeviceList)
            {
                string deviceName = networkDevice.DeviceName;
                // A device with a null or empty name is shown by its remote IP address.
                if (string.IsNullOrEmpty(deviceName)) deviceName = networkDevice.RemoteIpAddress;
                listBoxDeviceList.Items.Add(deviceName);
            }

            // select the current device
            int selectedDeviceIndex = DeviceManager.SelectedDeviceIndex;
            // Clamps a stale manager index to the last row; for example, SelectedDeviceIndex 5
            // with 3 rows becomes 2. With no rows it becomes -1, and no selection is made.
            if (!(selectedDeviceIndex < listBoxDeviceList.Items.Count))
                selectedDeviceIndex = listBoxDeviceList.Items.Count - 1;
            if ((listBoxDeviceList.Items.Count > 0) && (selectedDeviceIndex >= 0))
                listBoxDeviceList.SelectedIndex = selectedDeviceIndex;

            // ListBox raises SelectedIndexChanged only when the index actually changes, so an
            // equal index would leave the properties panel showing the cleared state.
            if (saveIndex == listBoxDeviceList.SelectedIndex)
            {
                // if the index has not changed, the device has changed;
                // we need to simulate a selection change
                HandleSelectedDeviceChanged();
            }

            SetButtonState();
        }

        protected override void HandleSelectedDeviceChanged()
        {
            const string methodName = "::HandleSelectedDeviceChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // fire parent class event
            base.HandleSelectedDeviceChanged();

            // Buttons are refreshed before the null and empty check, so they still end up disabled
            // when there is nothing to show.
            SetButtonState();
            if ((DeviceManager == null) || (DeviceManager.DeviceCount <= 0))
                return;

            // show the properties
            ICommunicationsDevice remoteDevice = DeviceManager.SelectedDevice;
            // only handled for network devices
            INetworkDevice networkDevice = remoteDevice as INetworkDevice;
            // A device that is not a network device leaves the properties panel as it was.
            if (networkDevice == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)TraceEvents.TraceWarning,
                    className + methodName + ": networkDevice == null"
                );
                return;
            }

            // Setting SelectedIndex can raise listBoxDeviceList_SelectedIndexChanged, which writes
            // the same index back to the manager.
            listBoxDeviceList.SelectedIndex = DeviceManager.SelectedDeviceIndex;
            networkDevicePropertiesDeviceList.DeviceName = networkDevice.DeviceName;
            networkDevicePropertiesDeviceList.MacAddress = networkDevice.MacAddress;
            networkDevicePropertiesDeviceList.IpAddress = networkDevice.RemoteIpAddress;
            networkDevicePropertiesDeviceList.ControlPort = networkDevice.RemotePort;
        }

        /// <summary>
        /// Runs when a search finishes: it resets the caption, rebuilds the response list from the
        /// manager and restores a selection.
        /// </summary>
        protected override void HandleDiscoveryCompleted()
        {
            const string methodName = "::HandleDiscoveryCompleted";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            buttonSearchForDevices.Text = StringResourceManager.Instance.Search;

            // The saved row is reapplied only when it is greater than 0; any other value,
            // including -1 for no selection, selects the first response.
            int saveIndex = listBoxDiscoveryResponses.SelectedIndex;
            listBoxDiscoveryResponses.Items.Clear();

            // display all the devices
            if (DeviceManager == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)TraceEvents.TraceWarning,
                    className + methodName + ": DeviceManager == null"
                );
                SetButtonState();
                return;
            }
            // With no responses the list stays empty, and SetButtonState then disables Add and the
            // left properties panel.
            if (DeviceManager.DiscoveryResponseCount <= 0)
            {
                SetButtonState();
                return;
            }

            foreach (
                IDiscoveryResponse discoveryResponse in DeviceManager.DiscoveryResponseList
            )
            {
                string deviceName = discoveryResponse.DeviceName;
                // Only an exactly empty name falls back to the IP address; a null name is added as
                // it is.
                if (deviceName == string.Empty) deviceName = discoveryResponse.IpAddress;
                listBoxDiscoveryResponses.Items.Add(deviceName);
            }

            // select the current device
            if (saveIndex > 0) listBoxDiscoveryResponses.SelectedIndex = saveIndex;
            else listBoxDiscoveryResponses.SelectedIndex = 0;

            SetButtonState();
        }

        protected override void HandleStateChanged()
        {
            const string methodName = "::HandleStateChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // fire parent class event
            base.HandleStateChanged();

            if (DeviceManager == null) return;

            // Keeps the search button caption in step with the manager state: Cancel while
            // Searching or Waiting_For_Port, and Search in every other state.
            switch (DeviceManager.State)
            {
                case DeviceManagerStateType.Searching:
                case DeviceManagerStateType.Waiting_For_Port:
                    {
                        SetControlText(
                            buttonSearchForDevices,
                            StringResourceManager.Instance.Cancel
                        );
                        break;
                    }
                default:
                    {
                        SetControlText(
                            buttonSearchForDevices,
                            StringResourceManager.Instance.Search
                        );
                        break;
                    }
            }
        }

        protected virtual void AddNewDevice()
        {
            const string methodName = "::AddNewDevice";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // show the add new device dialog
            DialogAddNewNetworkDevice dialog = new DialogAddNewNetworkDevice();
            // The dialog is modal; only an OK result hands dialog.NetworkDevice to the manager.
            DialogResult result = dialog.ShowDialog();

            // abort if user clicked Cancel
            if (result != DialogResult.OK) return;

            DeviceManager.AddDevice(dialog.NetworkDevice);
        }

        protected virtual void AddDiscoveredDevice()
        {
            const string methodName = "::AddDiscoveredDevice";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // Needs a selected response row; the Add button and the double-click path are enabled
            // only when SetButtonState finds one.
            DeviceManager.AddDevice(
                DeviceManager.DiscoveryResponseList[listBoxDiscoveryResponses.SelectedIndex]
            );

            //select the just-added device
            DeviceManager.SelectedDeviceIndex = DeviceManager.DeviceCount - 1;
            // After an add, the manager selects the last device and the left selection moves down
            // one row, wrapping to the first; for example, with 3 responses and row 2 selected,
            // the selection becomes row 0.
            int newIndex = listBoxDiscoveryResponses.SelectedIndex + 1;
            if (newIndex >= listBoxDiscoveryResponses.Items.Count)
                newIndex = 0;
            listBoxDiscoveryResponses.SelectedIndex = newIndex;
        }

        #endregion

        #region Private Methods
        protected override void SubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string methodName = "::SubscribeDeviceManagerEvents";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // subscribe
            base.SubscribeDeviceManagerEvents(value);
            // The base class subscribes its own handlers first; a null manager is passed through
            // to the base and then ignored here.
            if (value == null) return;

            value.DiscoveryPortAccessError += eventHandlerDeviceManagerDiscoveryPortAccessError;
        }

        protected override void UnsubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string methodName = "::UnsubscribeDeviceManagerEvents";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // unsubscribe
            base.UnsubscribeDeviceManagerEvents(value);
            // Removes the same cached delegate that SubscribeDeviceManagerEvents added, so the
            // handler is fully detached from the old manager.
            if (value == null) return;

            value.DiscoveryPortAccessError -= eventHandlerDeviceManagerDiscoveryPortAccessError;
        }

        private void InitializeProperties()
        {
            const string methodName = "::initializeProperties";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            SetButtonState();

            // Creates the empty snapshot that LoadDeviceList fills and that DeviceListModified and
            // the private Dispose read.
            InitialDeviceList = new List<ICommunicationsDevice>();

            doDragDrop = false;

            // Subscription adds this cached delegate, so it must be set before a manager is
            // attached.
            eventHandlerDeviceManagerDiscoveryPortAccessError = deviceManager_DiscoveryPortAccessError;
        }

        /// <summary>
        /// Disposes the archived devices that the manager no longer holds and empties the archive.
        /// It is a no-op if the archive was never created.
        /// </summary>
        private void Dispose()
        {
            const string methodName = "::dispose";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (InitialDeviceList == null) return;

            // A device still held by the manager is left alone; only archived devices that were
            // removed from the list are disposed here.
            foreach (ICommunicationsDevice device in InitialDeviceList)
                if (!IsManagedDevice(device)) device.Dispose();
            InitialDeviceList.Clear();
        }

        /// <summary>
        /// Matches by reference, not by Equals, so an equal but different instance counts as
        /// unmanaged; with no manager or list, every archived device counts as unmanaged.
        /// </summary>
        private bool IsManagedDevice(ICommunicationsDevice device)
        {
            if ((DeviceManager == null) || (DeviceManager.DeviceList == null)) return false;
            foreach (ICommunicationsDevice managed in DeviceManager.DeviceList)
                if (ReferenceEquals(managed, device)) return true;
            return false;
        }

        /// <summary>
        /// Works out the enable state of every button and both property panels from the manager and
        /// the two list selections; called after any change that can alter the lists or selections.
        /// </summary>
        private void SetButtonState()
        {
            const string methodName = "::setButtonState";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // With no manager, everything that acts on the saved list is disabled, and both
            // property panels are disabled.
            if (DeviceManager == null)
            {
                SetControlEnableState(buttonRemove, false);
                SetControlEnableState(buttonDown, false);
                SetControlEnableState(buttonUp, false);

                if (networkDevicePropertiesDeviceList != null)
                {
                    networkDevicePropertiesDeviceList.DisableStreamPort();
                    networkDevicePropertiesDeviceList.Disable();
                }

                if (networkDevicePropertiesDiscoveryResponse != null)
                {
                    networkDevicePropertiesDiscoveryResponse.DisableStreamPort();
                    networkDevicePropertiesDiscoveryResponse.Disable();
                }
            }
            else
            {
                // An empty saved list disables Remove, Up and Down and the right properties panel;
                // the discovery side is handled separately below.
                if (DeviceManager.DeviceCount <= 0)
                {
                    SetControlEnableState(buttonRemove, false);
                    SetControlEnableState(buttonDown, false);
                    SetControlEnableState(buttonUp, false);
                    if (networkDevicePropertiesDeviceList != null)
                    {
                        networkDevicePropertiesDeviceList.DisableStreamPort();
                        networkDevicePropertiesDeviceList.Disable();
                    }
                }
                else
                {
                    networkDevicePropertiesDeviceList.Enable();
                    SetControlEnableState(buttonRemove, true);
                    if (listBoxDeviceList.Items.Count == 1)
                    {
                        SetControlEnableState(buttonUp, false);
                        SetControlEnableState(buttonDown, false);
                    }
                    // Up is disabled on the first row and Down on the last; for example, with 4
                    // rows and row 3 selected, Up is enabled and Down is disabled.
                    if (listBoxDeviceList.SelectedIndex == 0)
                        SetControlEnableState(buttonUp, false);
                    else
                        SetControlEnableState(buttonUp, true);
                    if (listBoxDeviceList.SelectedIndex == (listBoxDeviceList.Items.Count - 1))
                        SetControlEnableState(buttonDown, false);
                    else
                        SetControlEnableState(buttonDown, true);
                }

                // Add needs at least one response and a selected response row.
                if ((DeviceManager.DiscoveryResponseCount <= 0)
                    || (listBoxDiscoveryResponses.SelectedIndex < 0))
                {
                    SetControlEnableState(buttonAdd, false);
                    if (networkDevicePropertiesDiscoveryResponse != null)
                    {
                        networkDevicePropertiesDiscoveryResponse.DisableStreamPort();
                        networkDevicePropertiesDiscoveryResponse.Disable();
                    }
                }

                else
                {
                    networkDevicePropertiesDiscoveryResponse.Enable();

                    // add button is enabled depending on whether or not an item is
                    //	selected in the list and/or whether the corresponding device
                    //	is already in the device list.
                    bool isAddAllowed = true;

                    // shouldn't need this, but just to be safe...
                    if (listBoxDiscoveryResponses.Items.Count != DeviceManager.DiscoveryResponseCount)
                        TRACE_EVENT(TraceEventType.Verbose,
                                    (int) TraceEvents.General, className + methodName);

                    // Add stays disabled when any saved device's Equals returns true for the
                    // selected response, which stops the same device from being added twice; this
                    // depends on the device type's Equals accepting a discovery response.
                    IDiscoveryResponse discoveryResponse = DeviceManager.DiscoveryResponseList[
                        listBoxDiscoveryResponses.SelectedIndex];
                    foreach (INetworkDevice networkDevice in DeviceManager.DeviceList)
                    {
                        if (networkDevice.Equals(discoveryResponse))
                        {
                            isAddAllowed = false;
                            break;
                        }
                    }

                    SetControlEnableState(buttonAdd, isAddAllowed);
                }
            }
        }

        /// <summary>
        /// Compares counts first, then compares items pairwise by position with Equals, so a
        /// reorder counts as a change; for example, [A,B] against a snapshot of [B,A] returns true
        /// at index 0.
        /// </summary>
        private bool CheckForDeviceListModified()
        {
            const string methodName = "::checkForDeviceListModified";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if ((InitialDeviceList == null) || (DeviceManager == null))
            {
                TRACE_EVENT(
                    TraceEventType.Error,
                    (int)TraceEvents.TraceError,
                    className + methodName + ": InitialDeviceList == null || this.DeviceManager == null"
                );
                return false;
            }
            // quick check
            if (DeviceManager.DeviceCount != InitialDeviceList.Count)
            {
                TRACE_EVENT(
                    TraceEventType.Information,
                    (int)TraceEvents.TraceInformation,
                    className + methodName + ": DeviceList changed."
                );
                return true;
            }
            for (int index = 0; index < DeviceManager.DeviceCount; index++)
            {
                if (!DeviceManager.DeviceList[index].Equals(InitialDeviceList[index]))
                {
                    TRACE_EVENT(
                        TraceEventType.Information,
                        (int)TraceEvents.TraceInformation,
                        className + methodName + ": DeviceList changed."
                    );
                    return true;
                }
            }
            TRACE_EVENT(
                TraceEventType.Information,
                (int)TraceEvents.TraceInformation,
                className + methodName + ": DeviceList unchanged."
            );
            return false;
        }

        #endregion

        #region Event Hanllers
        private void listBoxDiscoveryResponses_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string methodName = "::listBoxDiscoveryResponses_SelectedIndexChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // Ignores the event when there is no selection, no manager or no response list.
            if ((listBoxDiscoveryResponses.SelectedItem == null)
                || (DeviceManager == null)
                || (DeviceManager.DiscoveryResponseList == null))
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)TraceEvents.TraceWarning,
                    className + methodName + ": listBoxDiscoveryResponses.SelectedItem == null" +
                        " || this.DeviceManager == null" +
                        " || this.DeviceManager.DiscoveryResponseList == null"
                );
                return;
            }

            // Buttons are refreshed first, so Add reflects whether the newly selected response is
            // already saved.
            SetButtonState();

            // Each field is read from the manager's list by the list box row, which relies on both
            // lists keeping the same order.
            networkDevicePropertiesDiscoveryResponse.DeviceName =
                DeviceManager.DiscoveryResponseList[listBoxDiscoveryResponses.SelectedIndex].DeviceName;

            networkDevicePropertiesDiscoveryResponse.MacAddress =
                DeviceManager.DiscoveryResponseList[listBoxDiscoveryResponses.SelectedIndex].MacAddress;

            networkDevicePropertiesDiscoveryResponse.IpAddress =
                DeviceManager.DiscoveryResponseList[listBoxDiscoveryResponses.SelectedIndex].IpAddress;

            networkDevicePropertiesDiscoveryResponse.ControlPort =
                DeviceManager.DiscoveryResponseList[listBoxDiscoveryResponses.SelectedIndex].ControlPort;
        }

        private void listBoxDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string methodName = "::listBoxDeviceList_SelectedIndexChanged";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // Also wired to Click, so clicking the row that is already selected sends the same
            // index to the manager again.
            if ((listBoxDeviceList.SelectedItem == null) || (DeviceManager == null)) return;

            DeviceManager.SelectedDeviceIndex = listBoxDeviceList.SelectedIndex;
        }

        #endregion

        #region Controls Event hanllers
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonAdd_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            AddDiscoveredDevice();
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonUp_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // Calls the manager's MoveDeviceDown with the selected row, selects the row above it,
            // then rebuilds the list so the names follow the new order; SetButtonState keeps this
            // button disabled on the first row.
            int index = listBoxDeviceList.SelectedIndex;
            DeviceManager.MoveDeviceDown(index);
            listBoxDeviceList.SelectedIndex = index - 1;
            HandleDeviceListChanged();
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonDown_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // Calls the manager's MoveDeviceUp with the selected row, selects the row below it,
            // then rebuilds the list; SetButtonState keeps this button disabled on the last row.
            int index = listBoxDeviceList.SelectedIndex;
            DeviceManager.MoveDeviceUp(index);
            listBoxDeviceList.SelectedIndex = index + 1;
            HandleDeviceListChanged();
        }

        private void buttonSearchForDevices_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonSearchForDevices_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // Acts as a toggle: a search in progress is cancelled, and otherwise a new one is
            // started, matching the caption that HandleStateChanged shows.
            if (
                (DeviceManager.State == DeviceManagerStateType.Searching)
                || (DeviceManager.State == DeviceManagerStateType.Waiting_For_Port)
            )
            {
                CancelDiscovery();
            }
            else
            {
                StartDiscovery();
            }
        }

        private void buttonAddNewDevice_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonAddNewDevice_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            AddNewDevice();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonRemove_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceManager == null) return;

            // Removes the device the manager considers selected, which
            // listBoxDeviceList_SelectedIndexChanged keeps equal to the list box row.
            DeviceManager.RemoveDevice(DeviceManager.SelectedDeviceIndex);
        }

        /// <summary>
        /// buttonOk also carries DialogResult.OK, so clicking it sets that result on a hosting
        /// form.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            const string methodName = "::buttonOk_Click";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (DeviceListModified)
            {
            }
        }

        private void listBoxDiscoveryResponses_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            const string methodName = "::listBoxDiscoveryResponses_MouseDoubleClick";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            // A double-click adds the response only when Add is enabled and the click landed on a
            // row; it reuses the Add button's handler.
            if (!buttonAdd.Enabled) return;

            int index = listBoxDiscoveryResponses.IndexFromPoint(e.Location);
            if (index == ListBox.NoMatches) return;

            buttonAdd_Click(sender, e);
        }

        private void listBoxDeviceList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_MouseDoubleClick";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            int index = listBoxDeviceList.IndexFromPoint(e.Location);
            if (index == ListBox.NoMatches) return;
        }

        private void listBoxDeviceList_MouseDown(object sender, MouseEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_MouseDoubleClick";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // Starts a drag only when the selected row maps to an existing device, and makes that
            // row the manager's selection so DragDrop can move it by SelectedDeviceIndex.
            if ((listBoxDeviceList.SelectedItem == null)
                || (listBoxDeviceList.SelectedIndex < 0)
                || (listBoxDeviceList.SelectedIndex >= DeviceManager.DeviceCount))
                return;

            doDragDrop = true;
            DeviceManager.SelectedDeviceIndex = listBoxDeviceList.SelectedIndex;
        }
        private void listBoxDeviceList_MouseUp(object sender, MouseEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_MouseUp";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            doDragDrop = false;
        }

        private void listBoxDeviceList_MouseMove(object sender, MouseEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_MouseMove";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);
            if (!doDragDrop) return;

            // Cleared before DoDragDrop, which blocks until the drop ends, so later MouseMove
            // events cannot start a second drag.
            doDragDrop = false;
            // The dragged data is the row's display string, which is why DragOver accepts only
            // text.
            listBoxDeviceList.DoDragDrop(listBoxDeviceList.SelectedItem, DragDropEffects.Move);
        }

        private void listBoxDeviceList_DragOver(object sender, DragEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_DragOver";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // Only a text payload gets the Move effect; any other data gets None and shows the
            // no-drop cursor.
            if (!e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        private void listBoxDeviceList_DragDrop(object sender, DragEventArgs e)
        {
            const string methodName = "::listBoxDeviceList_DragDrop";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            doDragDrop = false;

            // compensate for window coordinate
            Point p = listBoxDeviceList.PointToClient(new Point(e.X, e.Y));
            int targetIndex = listBoxDeviceList.IndexFromPoint(p);
            if (targetIndex == DeviceManager.SelectedDeviceIndex) return; //same position, return

            // may have dropped on blank part of list due to parallax
            if ((targetIndex < 0) || (targetIndex >= DeviceManager.DeviceCount))
                targetIndex = listBoxDeviceList.Items.Count - 1;
            // For example, dragging row 0 onto the empty space below 3 rows gives index -1, which
            // becomes 2, so the device moves to the end.
            DeviceManager.MoveDevice(DeviceManager.SelectedDeviceIndex, targetIndex);

            // Selecting the target row and then rebuilding leaves the moved device selected.
            listBoxDeviceList.SelectedIndex = targetIndex;
            HandleDeviceListChanged();
        }
        #endregion

        #region Event handlers for some events
        private void deviceManager_DiscoveryPortAccessError(object sender, EventArgs e)
        {
            const string methodName = "::deviceManager_DiscoveryPortAccessError";
            TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.General, className + methodName);

            // callback on non-GUI thread? invoke on GUI thread
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(
                        eventHandlerDeviceManagerDiscoveryPortAccessError,
                        new object[] { sender, e }
                    );
                }
                catch (Exception ex)
                {
                    TRACE_EVENT(
                        TraceEventType.Error,
                        (int)TraceEvents.TraceError,
                        className + methodName + ": BeginInvoke Exception: " + ex.ToString()
                    );
                }
                return;
            }

            DiscoveryPortAccessErrorEventArgs discoveryPortAccessErrorEventArgs =
                e as DiscoveryPortAccessErrorEventArgs;
            // Falls back to "unknown" when the arguments are not
            // DiscoveryPortAccessErrorEventArgs.
            string port = "unknown";
            if (discoveryPortAccessErrorEventArgs != null)
                port = discoveryPortAccessErrorEventArgs.LocalEndpoint.Port.ToString();

            string errorMessage =
                "Unable to access port " + port + ". " +
                "Please stop any applications that may be using this port or disable " +
                "this port in the Discovery Options and Settings.";
            string caption = "Error";
            MessageBoxIcon messageBoxIcon = MessageBoxIcon.Error;
            MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
            // The dialog offers only OK, so its result is not used.
            DialogResult messageBoxResult =
                ShowMessageDialog(errorMessage, caption, messageBoxButtons, messageBoxIcon);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Releases the designer components, lets the base class dispose, then releases the
        /// archived devices; the call with no arguments binds to the private parameterless Dispose
        /// of this class. It runs for both values of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            Dispose();
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Creates the controls, places them inside PanelMain and wires every event handler;
        /// SuspendLayout and ResumeLayout bracket the changes so layout runs once at the end. The
        /// device list has AllowDrop set for reordering, and its Click and SelectedIndexChanged
        /// events share one handler.
        /// </summary>
        private void InitializeComponent()
        {
            labelDeviceList = new Label();
            labelDiscoveredDevices = new Label();
            listBoxDeviceList = new ListBox();
            buttonDown = new Button();
            buttonUp = new Button();
            buttonRemove = new Button();
            buttonAdd = new Button();
            listBoxDiscoveryResponses = new ListBox();
            buttonSearchForDevices = new Button();
            buttonAddNewDevice = new Button();
            labelProperties = new Label();
            label1 = new Label();
            networkDevicePropertiesDiscoveryResponse = new UserControlNetworkDevicePropertiesReadOnly();
            networkDevicePropertiesDeviceList = new UserControlNetworkDevicePropertiesReadOnly();
            buttonOk = new Button();
            buttonCancel = new Button();
            PanelMain.SuspendLayout();
            SuspendLayout();
            //
            // PanelMain
            //
            PanelMain.Controls.Add(buttonOk);
            PanelMain.Controls.Add(buttonCancel);
            PanelMain.Controls.Add(networkDevicePropertiesDeviceList);
            PanelMain.Controls.Add(networkDevicePropertiesDiscoveryResponse);
            PanelMain.Controls.Add(label1);
            PanelMain.Controls.Add(buttonAddNewDevice);
            PanelMain.Controls.Add(labelProperties);
            PanelMain.Controls.Add(buttonSearchForDevices);
            PanelMain.Controls.Add(labelDeviceList);
            PanelMain.Controls.Add(labelDiscoveredDevices);
            PanelMain.Controls.Add(listBoxDeviceList);
            PanelMain.Controls.Add(buttonDown);
            PanelMain.Controls.Add(buttonUp);
            PanelMain.Controls.Add(buttonRemove);
            PanelMain.Controls.Add(buttonAdd);
            PanelMain.Controls.Add(listBoxDiscoveryResponses);
            PanelMain.Margin = new Padding(5);
            PanelMain.Padding = new Padding(2);
            PanelMain.Size = new Size(691, 261);
            //
            // labelDeviceList
            //
            labelDeviceList.Anchor = AnchorStyles.None;
            labelDeviceList.AutoSize = true;
            labelDeviceList.Location = new Point(345, 5);
            labelDeviceList.Margin = new Padding(3);
            labelDeviceList.Name = "labelDeviceList";
            labelDeviceList.Size = new Size(60, 13);
            labelDeviceList.TabIndex = 20;
            labelDeviceList.Text = StringResourceManager.Instance.DeviceList;
            //
            // labelDiscoveredDevices
            //
            labelDiscoveredDevices.Anchor = AnchorStyles.None;
            labelDiscoveredDevices.AutoSize = true;
            labelDiscoveredDevices.Location = new Point(157, 5);
            labelDiscoveredDevices.Margin = new Padding(3);
            labelDiscoveredDevices.Name = "labelDiscoveredDevices";
            labelDiscoveredDevices.Size = new Size(103, 13);
            labelDiscoveredDevices.TabIndex = 19;
            labelDiscoveredDevices.Text = StringResourceManager.Instance.DiscoveredDevices;
            //
            // listBoxDeviceList
            //
            listBoxDeviceList.AllowDrop = true;
            listBoxDeviceList.Anchor = AnchorStyles.None;
            listBoxDeviceList.FormattingEnabled = true;
            listBoxDeviceList.Location = new Point(348, 22);
            listBoxDeviceList.Name = "listBoxDeviceList";
            listBoxDeviceList.Size = new Size(146, 199);
            listBoxDeviceList.TabIndex = 18;
            listBoxDeviceList.Click += new EventHandler(listBoxDeviceList_SelectedIndexChanged);
            listBoxDeviceList.SelectedIndexChanged += new EventHandler(listBoxDeviceList_SelectedIndexChanged);
            listBoxDeviceList.DragDrop += new DragEventHandler(listBoxDeviceList_DragDrop);
            listBoxDeviceList.DragOver += new DragEventHandler(listBoxDeviceList_DragOver);
            listBoxDeviceList.MouseDoubleClick += new MouseEventHandler(listBoxDeviceList_MouseDoubleClick);
            listBoxDeviceList.MouseDown += new MouseEventHandler(listBoxDeviceList_MouseDown);
            listBoxDeviceList.MouseUp += new MouseEventHandler(listBoxDeviceList_MouseUp);
            listBoxDeviceList.MouseMove += new MouseEventHandler(listBoxDeviceList_MouseMove);
            //
            // buttonDown
            //
            buttonDown.Anchor = AnchorStyles.None;
            buttonDown.Image = CommonControls.Properties.Resources.down_orange;
            buttonDown.Location = new Point(500, 125);
            buttonDown.Name = "buttonDown";
            buttonDown.Size = new Size(30, 30);
            buttonDown.TabIndex = 17;
            buttonDown.UseVisualStyleBackColor = true;
            buttonDown.Click += new EventHandler(buttonDown_Click);
            //
            // buttonUp
            //
            buttonUp.Anchor = AnchorStyles.None;
            buttonUp.Image = CommonControls.Properties.Resources.up_orange;
            buttonUp.Location = new Point(500, 90);
            buttonUp.Name = "buttonUp";
            buttonUp.Size = new Size(30, 30);
            buttonUp.TabIndex = 16;
            buttonUp.UseVisualStyleBackColor = true;
            buttonUp.Click += new EventHandler(buttonUp_Click);
            //
            // buttonRemove
            //
            buttonRemove.Anchor = AnchorStyles.None;
            buttonRemove.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonRemove.Location = new Point(424, 229);
            buttonRemove.Name = "buttonRemove";
            buttonRemove.Size = new Size(70, 23);
            buttonRemove.TabIndex = 15;
            buttonRemove.Text = StringResourceManager.Instance.Remove;
            buttonRemove.UseVisualStyleBackColor = true;
            buttonRemove.Click += new EventHandler(buttonRemove_Click);
            //
            // buttonAdd
            //
            buttonAdd.Anchor = AnchorStyles.None;
            buttonAdd.Image = CommonControls.Properties.Resources.right_blue;
            buttonAdd.Location = new Point(312, 109);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new Size(30, 30);
            buttonAdd.TabIndex = 14;
            buttonAdd.UseVisualStyleBackColor = true;
            buttonAdd.Click += new EventHandler(buttonAdd_Click);
            //
            // listBoxDiscoveryResponses
            //
            listBoxDiscoveryResponses.Anchor = AnchorStyles.None;
            listBoxDiscoveryResponses.FormattingEnabled = true;
            listBoxDiscoveryResponses.Location = new Point(160, 24);
            listBoxDiscoveryResponses.Name = "listBoxDiscoveryResponses";
            listBoxDiscoveryResponses.Size = new Size(146, 199);
            listBoxDiscoveryResponses.TabIndex = 13;
            listBoxDiscoveryResponses.SelectedIndexChanged += new EventHandler(listBoxDiscoveryResponses_SelectedIndexChanged);
            listBoxDiscoveryResponses.MouseDoubleClick += new MouseEventHandler(listBoxDiscoveryResponses_MouseDoubleClick);
            //
            // buttonSearchForDevices
            //
            buttonSearchForDevices.Anchor = AnchorStyles.None;
            buttonSearchForDevices.AutoSize = true;
            buttonSearchForDevices.Location = new Point(177, 229);
            buttonSearchForDevices.Name = "buttonSearchForDevices";
            buttonSearchForDevices.Size = new Size(111, 23);
            buttonSearchForDevices.TabIndex = 21;
            buttonSearchForDevices.Text = StringResourceManager.Instance.Search;
            buttonSearchForDevices.UseVisualStyleBackColor = true;
            buttonSearchForDevices.Click += new EventHandler(buttonSearchForDevices_Click);
            //
            // buttonAddNewDevice
            //
            buttonAddNewDevice.Anchor = AnchorStyles.None;
            buttonAddNewDevice.AutoSize = true;
            buttonAddNewDevice.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonAddNewDevice.Location = new Point(348, 229);
            buttonAddNewDevice.Name = "buttonAddNewDevice";
            buttonAddNewDevice.Size = new Size(70, 23);
            buttonAddNewDevice.TabIndex = 22;
            buttonAddNewDevice.Text = StringResourceManager.Instance.AddNew;
            buttonAddNewDevice.UseVisualStyleBackColor = true;
            buttonAddNewDevice.Click += new EventHandler(buttonAddNewDevice_Click);
            //
            // labelProperties
            //
            labelProperties.Anchor = AnchorStyles.None;
            labelProperties.AutoSize = true;
            labelProperties.Location = new Point(534, 5);
            labelProperties.Margin = new Padding(3);
            labelProperties.Name = "labelProperties";
            labelProperties.Size = new Size(54, 13);
            labelProperties.TabIndex = 15;
            labelProperties.Text = StringResourceManager.Instance.Properties;
            //
            // label1
            //
            label1.Anchor = AnchorStyles.None;
            label1.AutoSize = true;
            label1.Location = new Point(6, 5);
            label1.Margin = new Padding(3);
            label1.Name = "label1";
            label1.Size = new Size(54, 13);
            label1.TabIndex = 23;
            label1.Text = StringResourceManager.Instance.Properties;
            //
            // networkDevicePropertiesDiscoveryResponse
            //
            networkDevicePropertiesDiscoveryResponse.Anchor = AnchorStyles.None;
            networkDevicePropertiesDiscoveryResponse.BackColor = Color.Transparent;
            networkDevicePropertiesDiscoveryResponse.BorderStyle = BorderStyle.FixedSingle;
            networkDevicePropertiesDiscoveryResponse.Location = new Point(8, 24);
            networkDevicePropertiesDiscoveryResponse.Margin = new Padding(1);
            networkDevicePropertiesDiscoveryResponse.Name = "networkDevicePropertiesDiscoveryResponse";
            networkDevicePropertiesDiscoveryResponse.Size = new Size(146, 199);
            networkDevicePropertiesDiscoveryResponse.TabIndex = 24;
            //
            // networkDevicePropertiesDeviceList
            //
            networkDevicePropertiesDeviceList.Anchor = AnchorStyles.None;
            networkDevicePropertiesDeviceList.BackColor = Color.Transparent;
            networkDevicePropertiesDeviceList.BorderStyle = BorderStyle.FixedSingle;
            networkDevicePropertiesDeviceList.Location = new Point(536, 22);
            networkDevicePropertiesDeviceList.Margin = new Padding(1);
            networkDevicePropertiesDeviceList.Name = "networkDevicePropertiesDeviceList";
            networkDevicePropertiesDeviceList.Size = new Size(146, 199);
            networkDevicePropertiesDeviceList.TabIndex = 25;
            //
            // buttonOk
            //
            buttonOk.Anchor = AnchorStyles.None;
            buttonOk.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(536, 229);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(70, 23);
            buttonOk.TabIndex = 27;
            buttonOk.Text = StringResourceManager.Instance.OK;
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            //
            // buttonCancel
            //
            buttonCancel.Anchor = AnchorStyles.None;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.DialogResult = DialogResult.Ignore;
            buttonCancel.Location = new Point(612, 229);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(70, 23);
            buttonCancel.TabIndex = 26;
            buttonCancel.Text = StringResourceManager.Instance.Cancel;
            buttonCancel.UseVisualStyleBackColor = true;
            //
            // DeviceListManagerUserControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            Name = className;
            Size = new Size(691, 261);
            PanelMain.ResumeLayout(false);
            PanelMain.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

    }
}
