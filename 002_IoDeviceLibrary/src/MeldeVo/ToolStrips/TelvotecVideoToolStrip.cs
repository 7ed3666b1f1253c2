using System;
using System.Diagnostics;
using CommonLibrary;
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

        public override void LoadSettings()
        {
            const string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            try
            {
                this.Visible = MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripVisible;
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
                MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripVisible = this.Visible;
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
            this.SavedLocation = MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripLocation;
            base.LoadLocation();
        }

        /// <summary>
        /// A strip that was never moved (PointZero) keeps its place unsaved.
        /// </summary>
        public override void SaveLocation()
        {
            if (this.Location != PointZero)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripLocation = this.Location;
                base.SaveLocation();
            }
        }
    }
}
