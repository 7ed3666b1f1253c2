/*
 * Hosts a check-box tree, docked to fill the main panel, that follows whichever device manager is
 * assigned. Setting DeviceManager moves two event subscriptions from the old manager to the new
 * one, then runs the list and selection handlers, which derived controls override to fill the
 * tree. Manager and device property events raised off the UI thread are posted to it with
 * BeginInvoke; they are dropped after disposal or while no handle exists. Four public events are
 * raised through protected On methods, and Dispose unsubscribes from the current manager.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Components;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.UserControls.DeviceNavigators
{
    /// <summary>
    /// Base of the device tree navigator: a check box tree (TreeViewCheckBoxDeviceList) that
    /// derived controls fill from the device manager. It follows the device manager's list,
    /// selection and device property changes, on the UI thread.
    /// </summary>
    public class DeviceNavigatorTreeView : UserControlBase, IDeviceNavigator
    {
        private const string className = "DeviceNavigatorTreeView";

        protected TreeViewCheckBox TreeViewCheckBoxDeviceList;

        private IDeviceManager deviceManager;
        private readonly PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged;
        private readonly EventHandler<DevicePropertyChangedEventArgs> eventHandlerDevicePropertyChanged;

        public DeviceNavigatorTreeView()
        {
            // The handlers are built once and kept in readonly fields, so the same delegate
            // instances can be removed again in the DeviceManager setter and in Dispose.
            eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler(deviceManager_PropertyChanged);
            eventHandlerDevicePropertyChanged = new EventHandler<DevicePropertyChangedEventArgs>(deviceManager_DevicePropertyChanged);

            TreeViewCheckBoxDeviceList = new TreeViewCheckBox();
            TreeViewCheckBoxDeviceList.Name = "TreeViewCheckBoxDeviceList";
            TreeViewCheckBoxDeviceList.Dock = DockStyle.Fill;
            PanelMain.Controls.Add(TreeViewCheckBoxDeviceList);
        }

        public event EventHandler SelectedDeviceConnectToggle;
        public event EventHandler SelectedDeviceConfigure;
        public event EventHandler ChangeMulticastGroupSubscription;
        public event EventHandler ManageDeviceList;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                // Assigning the current manager again returns early, so it is not subscribed twice
                // and no refresh runs.
                if (deviceManager == value)
                    return;

                if (deviceManager != null)
                {
                    deviceManager.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
                    deviceManager.DevicePropertyChanged -= eventHandlerDevicePropertyChanged;
                }
                deviceManager = value;
                if (deviceManager != null)
                {
                    deviceManager.PropertyChanged += eventHandlerDeviceManagerPropertyChanged;
                    deviceManager.DevicePropertyChanged += eventHandlerDevicePropertyChanged;
                }
                // This also runs when the new value is null, so overrides get a chance to empty
                // the tree.
                HandleDeviceManagerChanged();
            }
        }

        /// <summary>
        /// The multicaster of a routing scheme manager, or null.
        /// </summary>
        protected IMulticastStreamDevice Multicaster
        {
            get
            {
                // Returns null when the manager does not implement IRoutingSchemeManager,
                // including when no manager is set.
                IRoutingSchemeManager routingSchemeManager = deviceManager as IRoutingSchemeManager;
                return routingSchemeManager != null ? routingSchemeManager.Multicaster : null;
            }
        }

        protected virtual void HandleDeviceManagerChanged()
        {
            const string methodName = "::HandleDeviceManagerChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            // The list is refreshed before the selection, so a HandleSelectedDeviceChanged
            // override runs after the list handler for the new manager.
            HandleDeviceListChanged();
            HandleSelectedDeviceChanged();
        }

        protected virtual void HandleDeviceManagerPropertyChanged(object sender, string propertyName)
        {
            // Any other property name is ignored, including the empty string that a null event
            // argument becomes; both selection names lead to the same handler.
            switch (propertyName)
            {
                case "DeviceList":
                    HandleDeviceListChanged();
                    break;
                case "SelectedDeviceIndex":
                case "SelectedDevice":
                    HandleSelectedDeviceChanged();
                    break;
            }
        }

        protected virtual void HandleDeviceListChanged()
        {
        }

        protected virtual void HandleSelectedDeviceChanged()
        {
        }

        protected virtual void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
        {
        }

        protected void OnSelectedDeviceConnectToggle(EventArgs e) { raise(SelectedDeviceConnectToggle, e); }
        protected void OnSelectedDeviceConfigure(EventArgs e) { raise(SelectedDeviceConfigure, e); }
        protected void OnChangeMulticastGroupSubscription(EventArgs e) { raise(ChangeMulticastGroupSubscription, e); }
        protected void OnManageDeviceList(EventArgs e) { raise(ManageDeviceList, e); }

        /// <summary>
        /// The event's delegate is passed in as a value, so the null check and the call use the
        /// same snapshot; with no subscribers nothing is called.
        /// </summary>
        private void raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
                handler(this, e);
        }

        private void deviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is taken before any marshalling, so only a string, not the event
            // argument object, is posted to the UI thread.
            string propertyName = e != null ? e.PropertyName : string.Empty;
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Without a window handle BeginInvoke cannot post the call, so the notification is
                // dropped instead of being handled on the wrong thread.
                if (IsHandleCreated)
                    BeginInvoke(new Action<object, string>(HandleDeviceManagerPropertyChanged), sender, propertyName);
                return;
            }
            HandleDeviceManagerPropertyChanged(sender, propertyName);
        }

        private void deviceManager_DevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
        {
            // Device events that arrive after disposal are ignored.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action<DevicePropertyChangedEventArgs>(HandleDevicePropertyChanged), e);
                return;
            }
            HandleDevicePropertyChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing keeps the manager from calling into a disposed control; the
            // deviceManager field itself is left set.
            if (disposing && deviceManager != null)
            {
                deviceManager.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
                deviceManager.DevicePropertyChanged -= eventHandlerDevicePropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
