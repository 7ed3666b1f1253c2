using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;
using SpotlightControls.UserControls;
using SpotlightLibrary.Devices;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// The MaxaBeam toolbar of the main window: the spotlight's power toggle, beam level up and
    /// down, and zoom in and out (the zoom runs while the button is held). The main window binds
    /// the selected unit's spotlight as IMaxaBeamUserControl.MaxaBeam.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecSpotlightToolStrip : TelvotecDeviceToolStrip, IMaxaBeamUserControl
    {
        private const string className = "TelvotecSpotlightToolStrip";

        private ToolStripControlHostPictureBoxBinaryState toolStripButtonPower;
        private TschPictureBoxButton toolStripButtonBeamLevelUp;
        private TschPictureBoxButton toolStripButtonBeamLevelDown;
        private TschPictureBoxButton toolStripButtonZoomIn;
        private TschPictureBoxButton toolStripButtonZoomOut;

        public TelvotecSpotlightToolStrip()
        {
            const string methodName = "::TelvotecSpotlightToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.SuspendLayout();

            this.toolStripButtonPower = new ToolStripControlHostPictureBoxBinaryState();
            this.toolStripButtonPower.Name = "toolStripButtonPower";
            this.toolStripButtonPower.TrueStateImage = (Image)CommonControls.Properties.Resources.greencircle40x40x32;
            this.toolStripButtonPower.FalseStateImage = (Image)CommonControls.Properties.Resources.bluecircle40x40x32;
            this.toolStripButtonPower.TrueStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOff");
            this.toolStripButtonPower.FalseStateToolTipText = CommonControls.StringResourceManager.GetString("StringPowerOn");
            this.toolStripButtonPower.Click += new EventHandler(toolStripButtonPower_Click);

            this.toolStripButtonBeamLevelUp = createButton("toolStripButtonBeamLevelUp", CommonControls.Properties.Resources.up_orange, "StringBeamLevelUp");
            this.toolStripButtonBeamLevelUp.Click += new EventHandler(toolStripButtonBeamLevelUp_Click);
            this.toolStripButtonBeamLevelDown = createButton("toolStripButtonBeamLevelDown", CommonControls.Properties.Resources.down_orange, "StringBeamLevelDown");
            this.toolStripButtonBeamLevelDown.Click += new EventHandler(toolStripButtonBeamLevelDown_Click);
            this.toolStripButtonZoomIn = createButton("toolStripButtonZoomIn", CommonControls.Properties.Resources.right_blue, "StringZoomIn");
            this.toolStripButtonZoomIn.PictureBoxControl.MouseDown += new MouseEventHandler(toolStripButtonZoomIn_MouseDown);
            this.toolStripButtonZoomIn.PictureBoxControl.MouseUp += new MouseEventHandler(toolStripButtonZoom_MouseUp);
            this.toolStripButtonZoomOut = createButton("toolStripButtonZoomOut", CommonControls.Properties.Resources.right_blue, "StringZoomOut");
            this.toolStripButtonZoomOut.PictureBoxControl.MouseDown += new MouseEventHandler(toolStripButtonZoomOut_MouseDown);
            this.toolStripButtonZoomOut.PictureBoxControl.MouseUp += new MouseEventHandler(toolStripButtonZoom_MouseUp);

            this.Items.Add(this.toolStripButtonPower);
            this.Items.Add(this.toolStripButtonBeamLevelUp);
            this.Items.Add(this.toolStripButtonBeamLevelDown);
            this.Items.Add(this.toolStripButtonZoomIn);
            this.Items.Add(this.toolStripButtonZoomOut);

            this.Text = CommonControls.StringResourceManager.Instance.MaxaBeam;
            this.ResumeLayout(false);

            this.Disable();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IMaxaBeamDevice MaxaBeam
        {
            get { return Device as IMaxaBeamDevice; }
            set { Device = value; }
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.HandleDevicePropertyChanged(propertyName);

            // The power toggle shows the state the spotlight last reported.
            toolStripButtonPower.State = DeviceConnected && MaxaBeam != null && MaxaBeam.PowerState;
        }

        private TschPictureBoxButton createButton(string name, Image image, string toolTipName)
        {
            TschPictureBoxButton button = new TschPictureBoxButton();
            button.Name = name;
            button.Image = image;
            button.SizeMode = PictureBoxSizeMode.Zoom;
            button.ToolTipText = CommonControls.StringResourceManager.GetString(toolTipName);
            return button;
        }

        private void toolStripButtonPower_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonPower_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (MaxaBeam == null)
            {
                return;
            }
            MaxaBeam.PowerState = !MaxaBeam.PowerState;
        }

        private void toolStripButtonBeamLevelUp_Click(object sender, EventArgs e)
        {
            if (MaxaBeam != null)
            {
                MaxaBeam.IncrementBeamLevel();
            }
        }

        private void toolStripButtonBeamLevelDown_Click(object sender, EventArgs e)
        {
            if (MaxaBeam != null)
            {
                MaxaBeam.DecrementBeamLevel();
            }
        }

        private void toolStripButtonZoomIn_MouseDown(object sender, MouseEventArgs e)
        {
            if (MaxaBeam != null && toolStripButtonZoomIn.Enabled)
            {
                MaxaBeam.ZoomIn();
            }
        }

        private void toolStripButtonZoomOut_MouseDown(object sender, MouseEventArgs e)
        {
            if (MaxaBeam != null && toolStripButtonZoomOut.Enabled)
            {
                MaxaBeam.ZoomOut();
            }
        }

        private void toolStripButtonZoom_MouseUp(object sender, MouseEventArgs e)
        {
            if (MaxaBeam != null && DeviceConnected)
            {
                MaxaBeam.ZoomStop();
            }
        }

        public override void LoadSettings()
        {
            const string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.LoadSettings();
            try
            {
                this.Visible = MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripVisible;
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
                MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripVisible = this.Visible;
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
            this.SavedLocation = MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripLocation;
            base.LoadLocation();
        }

        /// <summary>
        /// A strip that was never moved (PointZero) keeps its place unsaved.
        /// </summary>
        public override void SaveLocation()
        {
            if (this.Location != PointZero)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripLocation = this.Location;
                base.SaveLocation();
            }
        }
    }
}
