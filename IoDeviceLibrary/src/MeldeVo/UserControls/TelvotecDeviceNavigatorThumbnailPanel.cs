/*
 * Keeps a column of TelvotecDeviceThumbnail tiles in step with an IDeviceManager. Setting
 * DeviceManager moves the PropertyChanged subscription and rebuilds the tiles. The change handler
 * moves to the UI thread and dispatches by name: DeviceList rebuilds, while SelectedDeviceIndex or
 * SelectedDevice re-marks. Clicking a tile turns its position in the thumbnails list into a device
 * index and sets SelectedDeviceIndex on the manager. Marking then follows from the manager's
 * property change. The thumbnails list and the panel's controls hold the same tiles in the order
 * of DeviceList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using CommonControls.Components;
using CommonControls.UserControls;
using CommonControls.UserControls.DeviceNavigators;
using CommonLibrary;
using CommonLibrary.Devices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// The TELVOTEC list tab: one TelvotecDeviceThumbnail per device of the device manager, one
    /// under the other (LayoutEngineThumbnailPanel) in a scrolling panel. Clicking a tile selects
    /// its device; the selected device's tile is marked.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceNavigatorThumbnailPanel : UserControlBase, IDeviceNavigator
    {
        private const string className = "TelvotecDeviceNavigatorThumbnailPanel";

        /// <summary>
        /// The panel that holds the tiles; it grows with them inside the scrolling PanelMain.
        /// </summary>
        private class ThumbnailPanel : Panel
        {
            /// <summary>
            /// Each panel owns its layout engine. Overriding LayoutEngine makes Windows Forms use
            /// it to arrange the tiles.
            /// </summary>
            private readonly LayoutEngineThumbnailPanel layoutEngine = new LayoutEngineThumbnailPanel();

            public override LayoutEngine LayoutEngine
            {
                get { return layoutEngine; }
            }
        }

        private readonly ThumbnailPanel thumbnailPanel;
        /// <summary>
        /// Index i here is the tile of device i in DeviceList; thumbnail_Click and
        /// handleSelectedDeviceChanged rely on this.
        /// </summary>
        private readonly List<TelvotecDeviceThumbnail> thumbnails = new List<TelvotecDeviceThumbnail>();
        /// <summary>
        /// Kept so the exact handler can be unsubscribed in the setter and in Dispose.
        /// </summary>
        private readonly PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged;
        private IDeviceManager deviceManager;

        /// <summary>
        /// None of these four events is raised by this class's code.
        /// </summary>
        public event EventHandler SelectedDeviceConnectToggle;
        public event EventHandler SelectedDeviceConfigure;
        public event EventHandler ChangeMulticastGroupSubscription;
        public event EventHandler ManageDeviceList;

        public TelvotecDeviceNavigatorThumbnailPanel()
        {
            const string methodName = "::TelvotecDeviceNavigatorThumbnailPanel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler(deviceManager_PropertyChanged);

            this.SuspendLayout();
            this.thumbnailPanel = new ThumbnailPanel();
            this.thumbnailPanel.Name = "thumbnailPanel";
            this.thumbnailPanel.Location = new System.Drawing.Point(0, 0);
            // The inner panel is placed at 0,0 inside the auto-scrolling PanelMain, so PanelMain
            // scrolls when the tiles outgrow it.
            this.PanelMain.AutoScroll = true;
            this.PanelMain.Controls.Add(this.thumbnailPanel);
            this.ResumeLayout(false);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                if (deviceManager == value)
                {
                    return;
                }
                // The old manager is unsubscribed first, so it no longer reaches this control.
                if (deviceManager != null)
                {
                    deviceManager.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
                }
                deviceManager = value;
                if (deviceManager != null)
                {
                    deviceManager.PropertyChanged += eventHandlerDeviceManagerPropertyChanged;
                }
                // Also runs for null, which removes every tile.
                handleDeviceListChanged();
            }
        }

        /// <summary>
        /// One tile per device, in the order of the device list.
        /// </summary>
        private void handleDeviceListChanged()
        {
            const string methodName = "::handleDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            thumbnailPanel.SuspendLayout();
            foreach (TelvotecDeviceThumbnail thumbnail in thumbnails)
            {
                thumbnailPanel.Controls.Remove(thumbnail);
                // Setting Device to null clears the tile's label and detaches its video panel from
                // the video streamer before the tile is disposed.
                thumbnail.Device = null;
                thumbnail.Dispose();
            }
            thumbnails.Clear();

            if (deviceManager != null)
            {
                // Tiles are made in DeviceList order, which keeps position and device index equal.
                foreach (ICommunicationsDevice device in deviceManager.DeviceList)
                {
                    TelvotecDeviceThumbnail thumbnail = new TelvotecDeviceThumbnail();
                    thumbnail.Device = device;
                    thumbnail.Click += new EventHandler(thumbnail_Click);
                    thumbnails.Add(thumbnail);
                    thumbnailPanel.Controls.Add(thumbnail);
                }
            }
            // ResumeLayout(true) lays out all new tiles in one pass.
            thumbnailPanel.ResumeLayout(true);
            // The new tiles start unmarked, so the selection is applied again.
            handleSelectedDeviceChanged();
        }

        private void handleSelectedDeviceChanged()
        {
            // With no manager the index is -1 and every tile is unmarked. With SelectedDeviceIndex
            // 2 only thumbnails[2] is marked.
            int selectedIndex = (deviceManager == null) ? -1 : deviceManager.SelectedDeviceIndex;
            for (int index = 0; index < thumbnails.Count; index++)
            {
                thumbnails[index].Selected = (index == selectedIndex);
            }
        }

        private void handleDeviceManagerPropertyChanged(string propertyName)
        {
            // Other property names are ignored.
            switch (propertyName)
            {
                case "DeviceList":
                    handleDeviceListChanged();
                    break;
                case "SelectedDeviceIndex":
                case "SelectedDevice":
                    handleSelectedDeviceChanged();
                    break;
            }
        }

        private void deviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the name is carried across threads; BeginInvoke passes it to
            // handleDeviceManagerPropertyChanged on the UI thread.
            string propertyName = (e != null) ? e.PropertyName : string.Empty;
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Without a window handle nothing can be posted, so the change is dropped.
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action<string>(handleDeviceManagerPropertyChanged), propertyName);
                }
                return;
            }
            handleDeviceManagerPropertyChanged(propertyName);
        }

        private void thumbnail_Click(object sender, EventArgs e)
        {
            const string methodName = "::thumbnail_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // IndexOf gives -1 for a sender that is not one of the tiles. The DeviceCount test
            // skips a tile left over from a list that changed since the last rebuild.
            int index = thumbnails.IndexOf(sender as TelvotecDeviceThumbnail);
            if (deviceManager != null && index >= 0 && index < deviceManager.DeviceCount)
            {
                deviceManager.SelectedDeviceIndex = index;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && deviceManager != null)
            {
                // Unsubscribing on dispose keeps the manager from calling into the disposed
                // control.
                deviceManager.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
