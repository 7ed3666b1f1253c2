using System;
using System.Diagnostics;
using System.Drawing;
using CommonControls.ToolStrips;
using CommonLibrary;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// Keeps a Telvotec toolbar's visibility and place in the MeldeVo settings, under the two
    /// setting names it is made with. The toolbars derive from different strips, so each one's
    /// LoadSettings, SaveSettings, LoadLocation and SaveLocation hand their work to one of these.
    /// </summary>
    internal sealed class TelvotecToolStripSettings
    {
        private readonly string visibleSettingName;
        private readonly string locationSettingName;

        public TelvotecToolStripSettings(string visibleSettingName, string locationSettingName)
        {
            this.visibleSettingName = visibleSettingName;
            this.locationSettingName = locationSettingName;
        }

        /// <summary>
        /// Runs the strip's base LoadSettings (when given), then loadMore (when given), the
        /// visibility and the place; an error there is traced.
        /// </summary>
        public void LoadSettings(ToolStripBase toolStrip, string className, Action baseLoadSettings, Action loadMore = null)
        {
            const string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (baseLoadSettings != null)
            {
                baseLoadSettings();
            }
            try
            {
                if (loadMore != null)
                {
                    loadMore();
                }
                toolStrip.Visible = (bool)MeldeVo.Properties.Settings.Default[visibleSettingName];
                toolStrip.LoadLocation();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading settings: " + exception.ToString());
            }
        }

        public void SaveSettings(ToolStripBase toolStrip, string className)
        {
            const string methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            try
            {
                MeldeVo.Properties.Settings.Default[visibleSettingName] = toolStrip.Visible;
                toolStrip.SaveLocation();
                MeldeVo.Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error saving settings: " + exception.ToString());
            }
        }

        /// <summary>
        /// Reads the saved place into SavedLocation, then runs the strip's base LoadLocation.
        /// </summary>
        public void LoadLocation(ToolStripBase toolStrip, Action baseLoadLocation)
        {
            toolStrip.SavedLocation = (Point)MeldeVo.Properties.Settings.Default[locationSettingName];
            baseLoadLocation();
        }

        /// <summary>
        /// A strip that stands in no panel (a hidden one) keeps the place it had (SavedLocation);
        /// one that was never moved (PointZero) keeps its place unsaved.
        /// </summary>
        public void SaveLocation(ToolStripBase toolStrip, Action baseSaveLocation)
        {
            if (toolStrip.Parent == null)
            {
                MeldeVo.Properties.Settings.Default[locationSettingName] = toolStrip.SavedLocation;
            }
            else if (toolStrip.Location != ToolStripBase.PointZero)
            {
                MeldeVo.Properties.Settings.Default[locationSettingName] = toolStrip.Location;
                baseSaveLocation();
            }
        }
    }
}
