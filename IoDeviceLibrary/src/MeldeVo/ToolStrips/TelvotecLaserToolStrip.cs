/*
 * Binds a laser to a tool strip that holds only a power toggle. The base TelvotecPowerToolStrip
 * drives the toggle's state and click through PowerDevice, which here is the bound device read as
 * ILaserDevice. Visibility and location are saved and restored through one static
 * TelvotecToolStripSettings that every instance shares.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using CommonLibrary;
using CommonLibrary.Devices;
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
    public class TelvotecLaserToolStrip : TelvotecPowerToolStrip, ILaserUserControl
    {
        private const string className = "TelvotecLaserToolStrip";

        /// <summary>
        /// Static, so every laser strip reads and writes the same two settings; nameof keeps the
        /// keys in step if those settings properties are renamed.
        /// </summary>
        private static readonly TelvotecToolStripSettings settings = new TelvotecToolStripSettings(
            nameof(MeldeVo.Properties.Settings.SettingTelvotecLaserToolStripVisible),
            nameof(MeldeVo.Properties.Settings.SettingTelvotecLaserToolStripLocation));

        public TelvotecLaserToolStrip()
        {
            const string methodName = "::TelvotecLaserToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.SuspendLayout();

            // CreatePowerButton records the button in the base class, where device property
            // changes update it, but does not add it to Items, so the add is done here.
            this.Items.Add(CreatePowerButton((Image)CommonControls.Properties.Resources.redcircle40x40x32));

            this.Text = CommonControls.StringResourceManager.Instance.Laser;
            this.ResumeLayout(false);

            this.Disable();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ILaserDevice Laser
        {
            // The as cast yields null for a device of another kind, so the toggle then shows off
            // and its click does nothing.
            get { return Device as ILaserDevice; }
            set { Device = value; }
        }

        protected override IControlInterfaceDevice PowerDevice
        {
            get { return Laser; }
        }

        public override void LoadSettings()
        {
            // base.LoadSettings is handed to the shared settings object as a callback rather than
            // being called here.
            settings.LoadSettings(this, className, base.LoadSettings);
        }

        public override void SaveSettings()
        {
            settings.SaveSettings(this, className);
        }

        public override void LoadLocation()
        {
            settings.LoadLocation(this, base.LoadLocation);
        }

        public override void SaveLocation()
        {
            settings.SaveLocation(this, base.SaveLocation);
        }
    }
}
