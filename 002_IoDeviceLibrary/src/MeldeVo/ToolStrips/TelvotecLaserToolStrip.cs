using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;
using SpotlightControls.UserControls;
using SpotlightLibrary.Devices;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// The Laser toolbar of the main window: the laser's power toggle. The main window binds the
    /// selected unit's laser as ILaserUserControl.Laser and shows the strip only for a unit with
    /// a laser (or with the laser toolbar setting on).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecLaserToolStrip : TelvotecDeviceToolStrip, ILaserUserControl
    {
        private const string className = "TelvotecLaserToolStrip";

        private ToolStripControlHostPictureBoxBinaryState toolStripButtonPower;

        public TelvotecLaserToolStrip()
        {
            const string methodName = "::TelvotecLaserToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.SuspendLayout();

            this.toolStripButtonPower = new ToolStripControlHostPictureBoxBinaryState();
            this.toolStripButtonPower.Name = "toolStripButtonPower";
            this.toolStripButtonPower.TrueStateImage = (Image)CommonControls.Properties.Resources.redcircle40x40x32;
            this.toolStripButtonPower.FalseStateImage = (Image)CommonControls.Properties.Resources.bluecircle40x40x32;
            this.toolStripButtonPower.TrueStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOff");
            this.toolStripButtonPower.FalseStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOn");
            this.toolStripButtonPower.Click += new EventHandler(toolStripButtonPower_Click);
            this.Items.Add(this.toolStripButtonPower);

            this.Text = CommonControls.StringResourceManager.Instance.Laser;
            this.ResumeLayout(false);

            this.Disable();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ILaserDevice Laser
        {
            get { return Device as ILaserDevice; }
            set { Device = value; }
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.HandleDevicePropertyChanged(propertyName);

            // The toggle shows the power state the laser last reported.
            toolStripButtonPower.State = DeviceConnected && Laser != null && Laser.PowerState;
        }

        private void toolStripButtonPower_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonPower_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (Laser == null)
            {
                return;
            }
            Laser.PowerState = !Laser.PowerState;
        }

        public override void LoadSettings()
        {
            const string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.LoadSettings();
            try
            {
                this.Visible = MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripVisible;
                this.LoadLocation();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading settings: " + exception.ToString());
            }
        }

        public override void SaveSettings()
        {
            const string methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            try
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripVisible = this.Visible;
                this.SaveLocation();
                MeldeVo.Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error saving settings: " + exception.ToString());
            }
        }

        public override void LoadLocation()
        {
            this.SavedLocation = MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripLocation;
            base.LoadLocation();
        }

        /// <summary>
        /// A strip that was never moved (PointZero) keeps its place unsaved.
        /// </summary>
        public override void SaveLocation()
        {
            if (this.Location != PointZero)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripLocation = this.Location;
                base.SaveLocation();
            }
        }
    }
}
