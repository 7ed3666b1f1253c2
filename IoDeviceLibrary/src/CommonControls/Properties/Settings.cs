/*
 * Keeps per-user values for the common controls under fixed names: main window placement, the
 * device tool strip, the map view and its audio marker, DirectInput device options and a few
 * general switches. Each property is a typed view of one stored entry. It reads the entry through
 * the inherited indexer with a cast and writes it back the same way, and in each accessor the key
 * string equals the property name. Each default is written as text in
 * DefaultSettingValueAttribute, and the settings system turns it into the property's type (int,
 * bool, Point, Size, Color, double, Guid or StringCollection).
 */
namespace CommonControls.Properties
{
    /// <summary>
    /// User settings of the common controls: the main window's position and size, the device
    /// tool strip, the map navigator and general options.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        /// <summary>
        /// The automation dialog choice (AutomationExecuteDialogType: 0 abort, 1 execute, 2 none).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int SettingAutomationExecuteDialog
        {
            // The cast unboxes the stored object, so the entry must hold an int; any other boxed
            // type throws InvalidCastException here, not in the caller.
            get { return ((int)(this["SettingAutomationExecuteDialog"])); }
            set { this["SettingAutomationExecuteDialog"] = value; }
        }

        /// <summary>
        /// The default is true, so this flag reads as set until a stored user value turns it off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingShowPowerOffWarning
        {
            get { return ((bool)(this["SettingShowPowerOffWarning"])); }
            set { this["SettingShowPowerOffWarning"] = value; }
        }

        /// <summary>
        /// The default is false; the flag reads true only after code or a stored user value sets
        /// it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingTestMode
        {
            get { return ((bool)(this["SettingTestMode"])); }
            set { this["SettingTestMode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingTemperatureFahrenheit
        {
            get { return ((bool)(this["SettingTemperatureFahrenheit"])); }
            set { this["SettingTemperatureFahrenheit"] = value; }
        }

        /// <summary>
        /// A negative coordinate means none was saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1, -1")]
        public global::System.Drawing.Point SettingFormMainPosition
        {
            // The default text "-1, -1" becomes Point(-1, -1), not Point.Empty, so a position
            // really saved at the screen origin (0, 0) can still be told apart from no saved
            // position.
            get { return ((global::System.Drawing.Point)(this["SettingFormMainPosition"])); }
            set { this["SettingFormMainPosition"] = value; }
        }

        /// <summary>
        /// A zero size means none was saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size SettingFormMainSize
        {
            // The default text "0, 0" becomes Size.Empty, so comparing the value with Size.Empty
            // tells whether a size was ever stored.
            get { return ((global::System.Drawing.Size)(this["SettingFormMainSize"])); }
            set { this["SettingFormMainSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingFormMainMaximized
        {
            get { return ((bool)(this["SettingFormMainMaximized"])); }
            set { this["SettingFormMainMaximized"] = value; }
        }

        /// <summary>
        /// PointZero means never placed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingToolStripDeviceLocation
        {
            // The default "0, 0" equals ToolStripBase.PointZero, the one value
            // ToolStripBase.LoadLocation skips, so a strip placed from this default keeps its
            // layout position.
            get { return ((global::System.Drawing.Point)(this["SettingToolStripDeviceLocation"])); }
            set { this["SettingToolStripDeviceLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingToolStripDeviceVisible
        {
            get { return ((bool)(this["SettingToolStripDeviceVisible"])); }
            set { this["SettingToolStripDeviceVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SettingMapIndex
        {
            get { return ((int)(this["SettingMapIndex"])); }
            set { this["SettingMapIndex"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int SettingMapZoom
        {
            get { return ((int)(this["SettingMapZoom"])); }
            set { this["SettingMapZoom"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingMapLocation
        {
            // The default text "0, 0" becomes Point.Empty.
            get { return ((global::System.Drawing.Point)(this["SettingMapLocation"])); }
            set { this["SettingMapLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SettingDefaultMapAudioLevelOffset
        {
            get { return ((int)(this["SettingDefaultMapAudioLevelOffset"])); }
            set { this["SettingDefaultMapAudioLevelOffset"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color SettingDefaultMapAudioColor
        {
            // The default text "Red" is a named color and reads back as Color.Red, a known color
            // rather than a bare ARGB value.
            get { return ((global::System.Drawing.Color)(this["SettingDefaultMapAudioColor"])); }
            set { this["SettingDefaultMapAudioColor"] = value; }
        }

        /// <summary>
        /// One entry per map (MapProperties list); an empty list at first.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection SettingMapProperties
        {
            // The default is the XML of an empty ArrayOfString, so the first read gives a
            // StringCollection with no entries instead of null.
            get { return ((global::System.Collections.Specialized.StringCollection)(this["SettingMapProperties"])); }
            set { this["SettingMapProperties"] = value; }
        }
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double SettingDirectInputDevicePollRate
        {
            // The value is a double; the default text "100" is parsed into 100.0.
            get { return ((double)(this["SettingDirectInputDevicePollRate"])); }
            set { this["SettingDirectInputDevicePollRate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SettingDirectInputDeviceDeadZone
        {
            get { return ((int)(this["SettingDirectInputDeviceDeadZone"])); }
            set { this["SettingDirectInputDeviceDeadZone"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingDirectInputInvertTiltAxis
        {
            get { return ((bool)(this["SettingDirectInputInvertTiltAxis"])); }
            set { this["SettingDirectInputInvertTiltAxis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingDirectInputCameraZoom
        {
            get { return ((bool)(this["SettingDirectInputCameraZoom"])); }
            set { this["SettingDirectInputCameraZoom"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public global::System.Guid SettingDirectInputDeviceInstanceGuid
        {
            // Guid is a value type, so this getter cannot return null; an entry never stored reads
            // as the Guid parsed from the attribute text.
            get { return ((global::System.Guid)(this["SettingDirectInputDeviceInstanceGuid"])); }
            set { this["SettingDirectInputDeviceInstanceGuid"] = value; }
        }
    }
}
