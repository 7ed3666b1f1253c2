/*
 * Binds a spotlight to a tool strip with a power toggle, beam level up and down buttons, and zoom
 * in and out buttons. The toggle is built by the base CreatePowerButton, and the base class
 * updates it and handles its click through PowerDevice. The other buttons call the IMaxaBeamDevice
 * directly. Beam level moves one step per click. Zoom starts on mouse down over a button's picture
 * box and stops on mouse up, so it runs for as long as the button is held. Settings go through one
 * static TelvotecToolStripSettings that every instance shares.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;
using CommonLibrary.Devices;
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
    public class TelvotecSpotlightToolStrip : TelvotecPowerToolStrip, IMaxaBeamUserControl
    {
        private const string className = "TelvotecSpotlightToolStrip";

        /// <summary>
        /// Static, so every spotlight strip shares these two setting keys.
        /// </summary>
        private static readonly TelvotecToolStripSettings settings = new TelvotecToolStripSettings(
            nameof(MeldeVo.Properties.Settings.SettingTelvotecSpotlightToolStripVisible),
            nameof(MeldeVo.Properties.Settings.SettingTelvotecSpotlightToolStripLocation));

        /// <summary>
        /// Holds the same object that the base class keeps for the power toggle; here it is used
        /// only to place the toggle in Items.
        /// </summary>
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

            // CreatePowerButton does not add the button to Items; the adds below do, in display
            // order.
            this.toolStripButtonPower = CreatePowerButton((Image)CommonControls.Properties.Resources.greencircle40x40x32);

            this.toolStripButtonBeamLevelUp = createButton("toolStripButtonBeamLevelUp", CommonControls.Properties.Resources.up_orange, "StringBeamLevelUp");
            this.toolStripButtonBeamLevelUp.Click += new EventHandler(toolStripButtonBeamLevelUp_Click);
            this.toolStripButtonBeamLevelDown = createButton("toolStripButtonBeamLevelDown", CommonControls.Properties.Resources.down_orange, "StringBeamLevelDown");
            this.toolStripButtonBeamLevelDown.Click += new EventHandler(toolStripButtonBeamLevelDown_Click);
            this.toolStripButtonZoomIn = createButton("toolStripButtonZoomIn", CommonControls.Properties.Resources.right_blue, "StringZoomIn");
            // Zoom hooks the hosted picture box's mouse down and up rather than Click, so starting
            // and stopping can be separate calls.
            this.toolStripButtonZoomIn.PictureBoxControl.MouseDown += new MouseEventHandler(toolStripButtonZoomIn_MouseDown);
            this.toolStripButtonZoomIn.PictureBoxControl.MouseUp += new MouseEventHandler(toolStripButtonZoom_MouseUp);
            // Both zoom buttons use the same image, so only their tooltips tell them apart.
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
            // The as cast yields null for a device of another kind, which is why every button
            // handler checks for null first.
            get { return Device as IMaxaBeamDevice; }
            set { Device = value; }
        }

        protected override IControlInterfaceDevice PowerDevice
        {
            get { return MaxaBeam; }
        }

        /// <summary>
        /// Zoom size mode scales the image to fit the button and keeps its aspect ratio; the
        /// tooltip is looked up by its resource name.
        /// </summary>
        private TschPictureBoxButton createButton(string name, Image image, string toolTipName)
        {
            TschPictureBoxButton button = new TschPictureBoxButton();
            button.Name = name;
            button.Image = image;
            button.SizeMode = PictureBoxSizeMode.Zoom;
            button.ToolTipText = CommonControls.StringResourceManager.GetString(toolTipName);
            return button;
        }

        private void toolStripButtonBeamLevelUp_Click(object sender, EventArgs e)
        {
            // Each mention of MaxaBeam casts Device again, so the null check and the call each
            // read the bound device.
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
            // The handler is on the picture box's mouse event, not the item's Click, so it checks
            // the item's Enabled state itself before zooming.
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
            // Enabled is not checked on release, so a zoom that started before the button became
            // disabled is still stopped, provided the device is connected.
            if (MaxaBeam != null && DeviceConnected)
            {
                MaxaBeam.ZoomStop();
            }
        }

        public override void LoadSettings()
        {
            // base.LoadSettings is passed to the shared settings object as a callback.
            settings.LoadSettings(this, className, base.LoadSettings);
        }

        public override void SaveSettings()
        {
            settings.SaveSettings(this, className);
        }

        public override void LoadLocation()
        {
            // base.LoadLocation is passed to the shared settings object as a callback.
            settings.LoadLocation(this, base.LoadLocation);
        }

        public override void SaveLocation()
        {
            settings.SaveLocation(this, base.SaveLocation);
        }
    }
}
