/*
 * Builds the device toolbar's connect and power toggles and keeps their enabled state and pictures
 * in step with the device held by the base strip. Each toggle's click is passed on as the
 * IDeviceMenuStripMain connect or power event. The constructor adds both items, hides the power
 * toggle and ends disabled. From then on HandleDevicePropertyChanged calls Enable while a device
 * is set and Disable otherwise, and Enable recomputes both pictures through updateStates. The
 * strip's place is stored in the CommonControls setting SettingToolStripDeviceLocation around the
 * base LoadLocation and SaveLocation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.MenuStrips;
using CommonLibrary;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// The Device toolbar of the main window: the device label, a connect toggle for the selected
    /// device and its power toggle (hidden unless the program shows it). As an
    /// IDeviceMenuStripMain the main window routes its items like the menu's Device Connect and
    /// Power items.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecToolStripDevice : TelvotecDeviceToolStrip, IDeviceMenuStripMain
    {
        /// <summary>
        /// Prefixes every trace message written by this class.
        /// </summary>
        private const string className = "TelvotecToolStripDevice";

        /// <summary>
        /// With State true it shows the green picture and the Disconnect tooltip; with State false,
        /// red and Connect. updateStates sets State to DeviceConnected.
        /// </summary>
        private ToolStripControlHostPictureBoxBinaryState toolStripItemDeviceConnect;
        /// <summary>
        /// With State true it shows green and the power-off tooltip; otherwise blue and power-on.
        /// State is true only for a connected IControlDevice whose PowerState is true.
        /// </summary>
        private ToolStripControlHostPictureBoxBinaryState toolStripItemPower;

        #region IDeviceMenuStripMain
        /// <summary>
        /// Of the events in this region, only the connect and power ones are raised by this class's
        /// code.
        /// </summary>
        public event EventHandler ToolStripItemDeviceConnectClick;
        public event EventHandler ToolStripItemPowerClick;
        public event EventHandler ToolStripItemAboutClick;
        public event EventHandler ToolStripItemConfigureClick;
        public event EventHandler ToolStripItemSystemConnectClick;
        public event EventHandler ToolStripItemExitClick;
        public event EventHandler ToolStripItemManageDeviceListClick;
        public event EventHandler ToolStripItemOptionsAndSettingsClick;
        public event EventHandler ToolStripItemStatusClick;
        public event EventHandler ToolStripItemToolsClick;
        public event EventHandler ToolStripItemViewChangeLogClick;
        public event EventHandler ToolStripItemManageGroupsClick;
        public event EventHandler ToolStripItemAutomationClick;
        public event EventHandler ToolStripItemTelvotecDeviceWizardClick;
        public event EventHandler ToolStripItemVisibleChanged;
        public event EventHandler ToolStripItemModeClick;
        public event EventHandler ToolStripItemSystemStatusClick;
        public event EventHandler ToolStripItemCapAlertsClick;
        #endregion

        public TelvotecToolStripDevice()
        {
            const string methodName = "::TelvotecToolStripDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Layout stays suspended while both items are added and resumes once, without an
            // immediate layout pass.
            this.SuspendLayout();

            this.toolStripItemDeviceConnect = new ToolStripControlHostPictureBoxBinaryState();
            this.toolStripItemDeviceConnect.Name = "toolStripItemDeviceConnect";
            this.toolStripItemDeviceConnect.TrueStateImage = (Image)CommonControls.Properties.Resources.greencircle40x40x32;
            this.toolStripItemDeviceConnect.FalseStateImage = (Image)CommonControls.Properties.Resources.redcircle40x40x32;
            this.toolStripItemDeviceConnect.TrueStateToolTipText = CommonControls.StringResourceManager.Instance.Disconnect;
            this.toolStripItemDeviceConnect.FalseStateToolTipText = CommonControls.StringResourceManager.Instance.Connect;
            this.toolStripItemDeviceConnect.Click += new EventHandler(toolStripItemDeviceConnect_Click);
            this.Items.Add(this.toolStripItemDeviceConnect);

            this.toolStripItemPower = new ToolStripControlHostPictureBoxBinaryState();
            this.toolStripItemPower.Name = "toolStripItemPower";
            this.toolStripItemPower.TrueStateImage = (Image)CommonControls.Properties.Resources.greencircle40x40x32;
            this.toolStripItemPower.FalseStateImage = (Image)CommonControls.Properties.Resources.bluecircle40x40x32;
            this.toolStripItemPower.TrueStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOff");
            this.toolStripItemPower.FalseStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOn");
            // Available false takes the item out of the strip's layout as well as hiding it, which
            // matches the DefaultValue(false) of ToolStripItemPowerVisible.
            this.toolStripItemPower.Available = false;
            this.toolStripItemPower.Click += new EventHandler(toolStripItemPower_Click);
            this.Items.Add(this.toolStripItemPower);

            this.ResumeLayout(false);

            // The toolbar starts unusable until Enable runs, which HandleDevicePropertyChanged
            // does once a device is set.
            this.Disable();
        }

        /// <summary>
        /// Shows or hides the power toggle (the program shows it with its power-button setting).
        /// </summary>
        [DefaultValue(false)]
        public bool ToolStripItemPowerVisible
        {
            // Available is used rather than Visible because Available reports the item's own
            // setting even while the strip itself is hidden.
            get { return toolStripItemPower.Available; }
            set { toolStripItemPower.Available = value; }
        }

        /// <summary>
        /// The connect toggle works on any selected device, connected or not; the power toggle
        /// only on a connected one.
        /// </summary>
        public override void Enable()
        {
            const string methodName = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // For example, a selected but disconnected device leaves connect enabled and power
            // disabled, and with no device both stay off.
            SetControlEnableState(toolStripItemDeviceConnect, Device != null);
            SetControlEnableState(toolStripItemPower, DeviceConnected);
            // Runs after the enable states so the pictures also match the current connection and
            // power state.
            updateStates();
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The property name is not inspected: any device property change re-runs Enable, so
            // connection and power changes reach the toggles.
            if (Device == null)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }

        private void updateStates()
        {
            toolStripItemDeviceConnect.State = DeviceConnected;
            // The type test guards the cast. A connected device that is not an IControlDevice
            // shows the blue picture.
            toolStripItemPower.State = DeviceConnected && (Device is CommonLibrary.Devices.IControlDevice) && ((CommonLibrary.Devices.IControlDevice)Device).PowerState;
        }

        private void toolStripItemDeviceConnect_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripItemDeviceConnect_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // With no subscriber the click does nothing. The toolbar, not the item, is passed as
            // the sender.
            if (ToolStripItemDeviceConnectClick != null)
            {
                ToolStripItemDeviceConnectClick(this, e);
            }
        }

        private void toolStripItemPower_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripItemPower_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (ToolStripItemPowerClick != null)
            {
                ToolStripItemPowerClick(this, e);
            }
        }

        public override void LoadLocation()
        {
            // The stored place is put into SavedLocation before the base LoadLocation runs.
            SavedLocation = CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation;
            base.LoadLocation();
        }

        /// <summary>
        /// A strip that was never moved (PointZero) keeps its place unsaved.
        /// </summary>
        public override void SaveLocation()
        {
            // At PointZero neither the setting nor the base SaveLocation is touched, so the
            // previously stored place stays.
            if (Location != PointZero)
            {
                // The value is only put into the settings object here; nothing in this method
                // calls Save.
                CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation = Location;
                base.SaveLocation();
            }
        }
    }
}
