using VideoStreamerControls.Onvif.ToolStrips;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// The Video toolbar of the main window: the video streamer tool strip, with its visibility
    /// and place kept in the MeldeVo settings like the other Telvotec toolbars.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecVideoToolStrip : VideoStreamerToolStrip
    {
        private const string className = "TelvotecVideoToolStrip";

        private static readonly TelvotecToolStripSettings settings = new TelvotecToolStripSettings(
            nameof(MeldeVo.Properties.Settings.SettingTelvotecVideoToolStripVisible),
            nameof(MeldeVo.Properties.Settings.SettingTelvotecVideoToolStripLocation));

        /// <summary>
        /// The Video toolbar offers play and the video window; record stays hidden, as the
        /// video streamer does not record.
        /// </summary>
        public TelvotecVideoToolStrip()
        {
            ShowPlay = true;
            ShowVideo = true;
        }

        /// <summary>
        /// The video streamer tool strip's own LoadSettings is not run; the MeldeVo settings place
        /// the strip.
        /// </summary>
        public override void LoadSettings()
        {
            settings.LoadSettings(this, className, null);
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
