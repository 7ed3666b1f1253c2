/*
 * Typed, user-scoped settings held by the ApplicationSettingsSingleton base and read and written
 * through its string indexer. Each getter casts the stored object to the property's type. The key
 * string in every accessor equals its property name, and the audio toolbar looks up its two
 * settings with nameof, so renaming a property means changing its key as well. DefaultSettingValue
 * strings are parsed into the property type, for example "0, 0" into a Point.
 */
namespace MeldeVo.Properties
{
    /// <summary>
    /// User settings of MeldeVo: start-up connection, the Telvotec tool strips' visibility and
    /// position, and the tour dialog. A location of (0, 0) means "never placed".
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        /// <summary>
        /// Off by default, so the program does not connect at start-up unless the user turns it on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingConnectOnStartup
        {
            // The getter casts directly, so a stored value of another type throws
            // InvalidCastException here rather than falling back to the default.
            get { return ((bool)(this["SettingConnectOnStartup"])); }
            set { this["SettingConnectOnStartup"] = value; }
        }

        /// <summary>
        /// On by default, so closing the tour dialog warns while a tour runs until the user turns
        /// the warning off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingShowTourIsRunningWarningOnTourDialogClose
        {
            get { return ((bool)(this["SettingShowTourIsRunningWarningOnTourDialogClose"])); }
            set { this["SettingShowTourIsRunningWarningOnTourDialogClose"] = value; }
        }

        /// <summary>
        /// Shares the "0, 0" default with the tool strip locations below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTourDialogLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTourDialogLocation"])); }
            set { this["SettingTourDialogLocation"] = value; }
        }

        /// <summary>
        /// Each Telvotec tool strip has one visibility flag and one location, named
        /// Setting&lt;Strip&gt;ToolStripVisible and Setting&lt;Strip&gt;ToolStripLocation. The
        /// visibility defaults to True for every strip except the laser strip.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingTelvotecPanTiltToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecPanTiltToolStripVisible"])); }
            set { this["SettingTelvotecPanTiltToolStripVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingTelvotecVideoToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecVideoToolStripVisible"])); }
            set { this["SettingTelvotecVideoToolStripVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingTelvotecSpotlightToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecSpotlightToolStripVisible"])); }
            set { this["SettingTelvotecSpotlightToolStripVisible"] = value; }
        }

        /// <summary>
        /// The only tool strip hidden by default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingTelvotecLaserToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecLaserToolStripVisible"])); }
            set { this["SettingTelvotecLaserToolStripVisible"] = value; }
        }

        /// <summary>
        /// Read by TelvotecAudioToolStrip through nameof in its static TelvotecToolStripSettings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingTelvotecAudioToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecAudioToolStripVisible"])); }
            set { this["SettingTelvotecAudioToolStripVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingTelvotecVolumeToolStripVisible
        {
            get { return ((bool)(this["SettingTelvotecVolumeToolStripVisible"])); }
            set { this["SettingTelvotecVolumeToolStripVisible"] = value; }
        }

        /// <summary>
        /// Left at (0, 0) until a location is saved for the pan-tilt strip.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecPanTiltToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecPanTiltToolStripLocation"])); }
            set { this["SettingTelvotecPanTiltToolStripLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecVideoToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecVideoToolStripLocation"])); }
            set { this["SettingTelvotecVideoToolStripLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecSpotlightToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecSpotlightToolStripLocation"])); }
            set { this["SettingTelvotecSpotlightToolStripLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecLaserToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecLaserToolStripLocation"])); }
            set { this["SettingTelvotecLaserToolStripLocation"] = value; }
        }

        /// <summary>
        /// The audio strip's location, also read through nameof by TelvotecAudioToolStrip.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecAudioToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecAudioToolStripLocation"])); }
            set { this["SettingTelvotecAudioToolStripLocation"] = value; }
        }

        /// <summary>
        /// The volume strip keeps its own location, separate from the volume track bar inside the
        /// audio strip.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingTelvotecVolumeToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingTelvotecVolumeToolStripLocation"])); }
            set { this["SettingTelvotecVolumeToolStripLocation"] = value; }
        }
    }
}
