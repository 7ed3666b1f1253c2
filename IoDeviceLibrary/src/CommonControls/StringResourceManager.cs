/*
 * Builds interface text from a resource name alone, without looking anything up in resource files.
 * A name found in a small fixed table returns that table's text. Any other name loses a leading
 * "String" and is split into words at case changes and underscores. The one-argument GetString
 * passes a null argument list to the two-argument form, which appends any arguments after the
 * words. The shared instance reached through Instance exists for its named properties, each asking
 * GetString for "String" plus its own name, and for GetConnectionStateString. Nothing is cached,
 * so every property read builds its text again.
 */
using System;
using System.Globalization;
using System.Text;
using CommonLibrary.Devices;

namespace CommonControls
{
    /// <summary>
    /// The user interface strings, read by name. A name "StringXyzAbc" reads as the words of its
    /// name ("Xyz Abc"); arguments, when given, are formatted into the text.
    /// </summary>
    public class StringResourceManager
    {
        private const string className = "StringResourceManager";
        /// <summary>
        /// This prefix is stripped before splitting. The properties also build their names from it,
        /// so both sides use the same spelling.
        /// </summary>
        private const string NAME_PREFIX = "String";

        /// <summary>
        /// Created once when the type is first used. The class keeps no per-instance state, so this
        /// object is only a handle for the instance members.
        /// </summary>
        private static readonly StringResourceManager instance = new StringResourceManager();

        /// <summary>
        /// Strings whose text is not the words of their name (file dialog filters).
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> fixedTexts = new System.Collections.Generic.Dictionary<string, string>
        {
            { "StringFileDialogFilterTxt", "Text files (*.txt)|*.txt|All files (*.*)|*.*" },
        };

        public static StringResourceManager Instance
        {
            // Each read returns the same reference, the one created at type initialisation.
            get { return instance; }
        }

        /// <summary>
        /// The text of the string resource with this name.
        /// </summary>
        public static string GetString(string name)
        {
            // A null argument list makes the two-argument form return the bare words, because its
            // argument step runs only for a non-empty array.
            return GetString(name, null);
        }

        /// <summary>
        /// The text of the string resource with this name, with the arguments formatted into it.
        /// </summary>
        public static string GetString(string name, object[] args)
        {
            // Null or empty names return an empty string before the table lookup, which would
            // throw ArgumentNullException for a null key.
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            string fixedText;
            // A name in the fixed table skips the word splitting and ignores any arguments. For
            // example, "StringFileDialogFilterTxt" returns its filter text unchanged.
            if (fixedTexts.TryGetValue(name, out fixedText))
                return fixedText;

            // The prefix is removed only when something follows it: "StringAbort" becomes "Abort",
            // while the bare name "String" is kept as one word. The ordinal comparison means a
            // lower-case "string..." keeps all its letters.
            string key = name.StartsWith(NAME_PREFIX, StringComparison.Ordinal) && name.Length > NAME_PREFIX.Length ? name.Substring(NAME_PREFIX.Length) : name;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < key.Length; i++)
            {
                char c = key[i];
                // An underscore becomes a space and never adds a second one. The word test below
                // rejects a character that follows an underscore, so "A_B" gives "A B", not "A
                // B".
                if (c == '_')
                {
                    text.Append(' ');
                    continue;
                }
                // A word starts at an upper-case letter after a lower-case one or a digit, and at
                // the last capital of an acronym that a lower-case letter follows (TELVOTECList).
                if (i > 0 && char.IsUpper(c) && key[i - 1] != '_'
                    && (char.IsLower(key[i - 1]) || char.IsDigit(key[i - 1]) || (i + 1 < key.Length && char.IsLower(key[i + 1]) && char.IsUpper(key[i - 1]))))
                {
                    // Worked examples: "AudioDevice" gives "Audio Device" (D after lower-case o).
                    // "FreeHDDSpace" gives "Free HDD Space": H follows a lower-case e, and the
                    // last capital S is preceded by a capital and followed by lower-case p.
                    // "MACAddress" gives "MAC Address". "GPS" and "STOW" stay single words, since
                    // none of their capitals has a lower-case letter on either side.
                    text.Append(' ');
                }
                // Every character except an underscore is kept as written, and its case is never
                // changed, so "IpAddress" gives "Ip Address".
                text.Append(c);
            }

            // An empty array takes the same path as null and returns the bare words. Arguments are
            // added after the words, each with one space before it, rather than placed into the
            // text. For example, ("StringVolume", new object[] { 5 }) gives "Volume 5".
            if (args != null && args.Length > 0)
            {
                StringBuilder formatted = new StringBuilder(text.ToString());
                // Each argument is converted with the current culture, so 1.5 shows as "1,5" under
                // a culture with a decimal comma. A null argument becomes an empty string, which
                // leaves two spaces in a row.
                foreach (object arg in args)
                    formatted.Append(' ').Append(Convert.ToString(arg, CultureInfo.CurrentCulture));
                return formatted.ToString();
            }
            return text.ToString();
        }

        /// <summary>
        /// The display text of a connection state: its name with spaces for underscores, so that
        /// Enum.Parse reads it back once the spaces are turned into underscores again.
        /// </summary>
        public string GetConnectionStateString(ConnectionStateType state)
        {
            // Only underscores are replaced; the name is not split at capitals as GetString does.
            // A member written as A_B shows as "A B", but one written in mixed case keeps no
            // spaces. A value that matches no member prints as its number.
            return state.ToString().Replace('_', ' ');
        }

        public string Abort
        {
            // Each property passes "String" plus its own name, and GetString strips the prefix
            // again, so the text is the property name split into words. No property passes
            // arguments, and none of their names is in the fixed table.
            get { return GetString(NAME_PREFIX + "Abort"); }
        }

        public string AboutGalteRex
        {
            // Reads as "About Galte Rex": each of G and R starts a word because a lower-case
            // letter comes before it.
            get { return GetString(NAME_PREFIX + "AboutGalteRex"); }
        }

        public string AddDeviceLocation
        {
            get { return GetString(NAME_PREFIX + "AddDeviceLocation"); }
        }

        public string AddNew
        {
            get { return GetString(NAME_PREFIX + "AddNew"); }
        }

        public string Advanced
        {
            get { return GetString(NAME_PREFIX + "Advanced"); }
        }

        public string AlarmDialog
        {
            get { return GetString(NAME_PREFIX + "AlarmDialog"); }
        }

        public string Alert
        {
            get { return GetString(NAME_PREFIX + "Alert"); }
        }

        public string AlertTone
        {
            get { return GetString(NAME_PREFIX + "AlertTone"); }
        }

        public string Amplifier
        {
            get { return GetString(NAME_PREFIX + "Amplifier"); }
        }

        public string ArchitectureName
        {
            get { return GetString(NAME_PREFIX + "ArchitectureName"); }
        }

        public string Audio
        {
            get { return GetString(NAME_PREFIX + "Audio"); }
        }

        public string AudioAmplifier
        {
            get { return GetString(NAME_PREFIX + "AudioAmplifier"); }
        }

        public string AudioDevice
        {
            get { return GetString(NAME_PREFIX + "AudioDevice"); }
        }

        public string AudioInput
        {
            get { return GetString(NAME_PREFIX + "AudioInput"); }
        }

        public string AudioStreamer
        {
            get { return GetString(NAME_PREFIX + "AudioStreamer"); }
        }

        public string Axis
        {
            get { return GetString(NAME_PREFIX + "Axis"); }
        }

        public string BadBlocks
        {
            get { return GetString(NAME_PREFIX + "BadBlocks"); }
        }

        public string BasicMode
        {
            get { return GetString(NAME_PREFIX + "BasicMode"); }
        }

        public string BoardName
        {
            get { return GetString(NAME_PREFIX + "BoardName"); }
        }

        public string BuildTime
        {
            get { return GetString(NAME_PREFIX + "BuildTime"); }
        }

        public string CameraController
        {
            get { return GetString(NAME_PREFIX + "CameraController"); }
        }

        public string Cancel
        {
            get { return GetString(NAME_PREFIX + "Cancel"); }
        }

        public string Clip
        {
            get { return GetString(NAME_PREFIX + "Clip"); }
        }

        public string Configure
        {
            get { return GetString(NAME_PREFIX + "Configure"); }
        }

        public string Connect
        {
            get { return GetString(NAME_PREFIX + "Connect"); }
        }

        public string ConnectMicrophone
        {
            get { return GetString(NAME_PREFIX + "ConnectMicrophone"); }
        }

        public string Connected
        {
            get { return GetString(NAME_PREFIX + "Connected"); }
        }

        public string ConnectionStatus
        {
            get { return GetString(NAME_PREFIX + "ConnectionStatus"); }
        }

        public string ControlPort
        {
            get { return GetString(NAME_PREFIX + "ControlPort"); }
        }

        public string Cpu
        {
            // "Cpu" has no inner capital, so it is returned as it is.
            get { return GetString(NAME_PREFIX + "Cpu"); }
        }

        public string CpuCount
        {
            get { return GetString(NAME_PREFIX + "CpuCount"); }
        }

        public string CpuFrequency
        {
            get { return GetString(NAME_PREFIX + "CpuFrequency"); }
        }

        public string CpuLoad
        {
            get { return GetString(NAME_PREFIX + "CpuLoad"); }
        }

        public string CreatingConnections
        {
            get { return GetString(NAME_PREFIX + "CreatingConnections"); }
        }

        public string CustomAlertTone
        {
            get { return GetString(NAME_PREFIX + "CustomAlertTone"); }
        }

        public string Debug
        {
            get { return GetString(NAME_PREFIX + "Debug"); }
        }

        public string DetailedStatus
        {
            get { return GetString(NAME_PREFIX + "DetailedStatus"); }
        }

        public string Details
        {
            get { return GetString(NAME_PREFIX + "Details"); }
        }

        public string Device
        {
            get { return GetString(NAME_PREFIX + "Device"); }
        }

        public string DeviceDialog
        {
            get { return GetString(NAME_PREFIX + "DeviceDialog"); }
        }

        public string DeviceList
        {
            get { return GetString(NAME_PREFIX + "DeviceList"); }
        }

        public string DeviceReset
        {
            get { return GetString(NAME_PREFIX + "DeviceReset"); }
        }

        public string Devices
        {
            get { return GetString(NAME_PREFIX + "Devices"); }
        }

        public string Disconnect
        {
            get { return GetString(NAME_PREFIX + "Disconnect"); }
        }

        public string DiscoveredDevices
        {
            get { return GetString(NAME_PREFIX + "DiscoveredDevices"); }
        }

        public string Driver
        {
            get { return GetString(NAME_PREFIX + "Driver"); }
        }

        public string Enable
        {
            get { return GetString(NAME_PREFIX + "Enable"); }
        }

        public string Error
        {
            get { return GetString(NAME_PREFIX + "Error"); }
        }

        public string ErrorState
        {
            get { return GetString(NAME_PREFIX + "ErrorState"); }
        }

        public string False
        {
            get { return GetString(NAME_PREFIX + "False"); }
        }

        public string Fault
        {
            get { return GetString(NAME_PREFIX + "Fault"); }
        }

        public string FreeHDDSpace
        {
            // Reads as "Free HDD Space"; compare TotalHddSpace, whose mixed case gives "Total Hdd
            // Space".
            get { return GetString(NAME_PREFIX + "FreeHDDSpace"); }
        }

        public string FreeMemory
        {
            get { return GetString(NAME_PREFIX + "FreeMemory"); }
        }

        public string GPS
        {
            // All capitals with nothing after them, so the text is "GPS" with no spaces.
            get { return GetString(NAME_PREFIX + "GPS"); }
        }

        public string GalteRex
        {
            get { return GetString(NAME_PREFIX + "GalteRex"); }
        }

        public string GlobalStats
        {
            get { return GetString(NAME_PREFIX + "GlobalStats"); }
        }

        public string Grab
        {
            get { return GetString(NAME_PREFIX + "Grab"); }
        }

        public string Groups
        {
            get { return GetString(NAME_PREFIX + "Groups"); }
        }

        public string Home
        {
            get { return GetString(NAME_PREFIX + "Home"); }
        }

        public string Hotkey
        {
            get { return GetString(NAME_PREFIX + "Hotkey"); }
        }

        public string ImmediateStop
        {
            get { return GetString(NAME_PREFIX + "ImmediateStop"); }
        }

        public string IoDevice
        {
            // Reads as "Io Device", with the case of each letter kept.
            get { return GetString(NAME_PREFIX + "IoDevice"); }
        }

        public string IpAddress
        {
            get { return GetString(NAME_PREFIX + "IpAddress"); }
        }

        public string LTE
        {
            get { return GetString(NAME_PREFIX + "LTE"); }
        }

        public string Laser
        {
            get { return GetString(NAME_PREFIX + "Laser"); }
        }

        public string LimitSwitches
        {
            get { return GetString(NAME_PREFIX + "LimitSwitches"); }
        }

        public string LoadingSettings
        {
            get { return GetString(NAME_PREFIX + "LoadingSettings"); }
        }

        public string MACAddress
        {
            // Reads as "MAC Address": the last capital of the acronym, A, is followed by
            // lower-case d and so starts the second word.
            get { return GetString(NAME_PREFIX + "MACAddress"); }
        }

        public string Maps
        {
            get { return GetString(NAME_PREFIX + "Maps"); }
        }

        public string MaxaBeam
        {
            // Reads as "Maxa Beam".
            get { return GetString(NAME_PREFIX + "MaxaBeam"); }
        }

        public string MediaType
        {
            get { return GetString(NAME_PREFIX + "MediaType"); }
        }

        public string Mic
        {
            get { return GetString(NAME_PREFIX + "Mic"); }
        }

        public string MicVolume
        {
            get { return GetString(NAME_PREFIX + "MicVolume"); }
        }

        public string Microphone
        {
            get { return GetString(NAME_PREFIX + "Microphone"); }
        }

        public string MicrophoneSettingsDirections
        {
            get { return GetString(NAME_PREFIX + "MicrophoneSettingsDirections"); }
        }

        public string MicrophoneSettingsDirectionsXp
        {
            // Reads as "Microphone Settings Directions Xp": the trailing "Xp" becomes its own word
            // because X follows a lower-case s.
            get { return GetString(NAME_PREFIX + "MicrophoneSettingsDirectionsXp"); }
        }

        public string Monitor
        {
            get { return GetString(NAME_PREFIX + "Monitor"); }
        }

        public string Multiselect
        {
            get { return GetString(NAME_PREFIX + "Multiselect"); }
        }

        public string Nic
        {
            get { return GetString(NAME_PREFIX + "Nic"); }
        }

        public string None
        {
            get { return GetString(NAME_PREFIX + "None"); }
        }

        public string NotConnected
        {
            get { return GetString(NAME_PREFIX + "NotConnected"); }
        }

        public string OK
        {
            // Both letters are capitals and no lower-case letter follows, so the text stays "OK".
            get { return GetString(NAME_PREFIX + "OK"); }
        }

        public string Object
        {
            get { return GetString(NAME_PREFIX + "Object"); }
        }

        public string OpenConfigurationWebPage
        {
            get { return GetString(NAME_PREFIX + "OpenConfigurationWebPage"); }
        }

        public string OpenDeviceWebPage
        {
            get { return GetString(NAME_PREFIX + "OpenDeviceWebPage"); }
        }

        public string PanTilt
        {
            get { return GetString(NAME_PREFIX + "PanTilt"); }
        }

        public string Platform
        {
            get { return GetString(NAME_PREFIX + "Platform"); }
        }

        public string Play
        {
            get { return GetString(NAME_PREFIX + "Play"); }
        }

        public string PlayVideoStream
        {
            get { return GetString(NAME_PREFIX + "PlayVideoStream"); }
        }

        public string Playback
        {
            get { return GetString(NAME_PREFIX + "Playback"); }
        }

        public string PollRate
        {
            get { return GetString(NAME_PREFIX + "PollRate"); }
        }

        public string Port
        {
            get { return GetString(NAME_PREFIX + "Port"); }
        }

        public string PortName
        {
            get { return GetString(NAME_PREFIX + "PortName"); }
        }

        public string PortSettings
        {
            get { return GetString(NAME_PREFIX + "PortSettings"); }
        }

        public string Properties
        {
            get { return GetString(NAME_PREFIX + "Properties"); }
        }

        public string Record
        {
            get { return GetString(NAME_PREFIX + "Record"); }
        }

        public string Remote
        {
            get { return GetString(NAME_PREFIX + "Remote"); }
        }

        public string Remove
        {
            get { return GetString(NAME_PREFIX + "Remove"); }
        }

        public string ResetMikrotik
        {
            get { return GetString(NAME_PREFIX + "ResetMikrotik"); }
        }

        public string Router
        {
            get { return GetString(NAME_PREFIX + "Router"); }
        }

        public string STOW
        {
            get { return GetString(NAME_PREFIX + "STOW"); }
        }

        public string Search
        {
            get { return GetString(NAME_PREFIX + "Search"); }
        }

        public string Select
        {
            get { return GetString(NAME_PREFIX + "Select"); }
        }

        public string SelectDevice
        {
            get { return GetString(NAME_PREFIX + "SelectDevice"); }
        }

        public string SelectMap
        {
            get { return GetString(NAME_PREFIX + "SelectMap"); }
        }

        public string Send
        {
            get { return GetString(NAME_PREFIX + "Send"); }
        }

        public string SerialNumber
        {
            get { return GetString(NAME_PREFIX + "SerialNumber"); }
        }

        public string SerialPortServer
        {
            get { return GetString(NAME_PREFIX + "SerialPortServer"); }
        }

        public string SetVolume
        {
            get { return GetString(NAME_PREFIX + "SetVolume"); }
        }

        public string ShowButton
        {
            get { return GetString(NAME_PREFIX + "ShowButton"); }
        }

        public string ShowImage
        {
            get { return GetString(NAME_PREFIX + "ShowImage"); }
        }

        public string Stop
        {
            get { return GetString(NAME_PREFIX + "Stop"); }
        }

        public string StopRecording
        {
            get { return GetString(NAME_PREFIX + "StopRecording"); }
        }

        public string StopVideoStream
        {
            get { return GetString(NAME_PREFIX + "StopVideoStream"); }
        }

        public string Stream
        {
            get { return GetString(NAME_PREFIX + "Stream"); }
        }

        public string TELVOTECList
        {
            // Reads as "TELVOTEC List", the acronym case in the splitting rule.
            get { return GetString(NAME_PREFIX + "TELVOTECList"); }
        }

        public string Telnet
        {
            get { return GetString(NAME_PREFIX + "Telnet"); }
        }

        public string Text
        {
            get { return GetString(NAME_PREFIX + "Text"); }
        }

        public string Tools
        {
            get { return GetString(NAME_PREFIX + "Tools"); }
        }

        public string TotalHddSpace
        {
            // Reads as "Total Hdd Space"; only case changes split words, so the lower-case "dd"
            // keeps "Hdd" whole.
            get { return GetString(NAME_PREFIX + "TotalHddSpace"); }
        }

        public string TotalMemory
        {
            get { return GetString(NAME_PREFIX + "TotalMemory"); }
        }

        public string Tour
        {
            get { return GetString(NAME_PREFIX + "Tour"); }
        }

        public string True
        {
            get { return GetString(NAME_PREFIX + "True"); }
        }

        public string UpTime
        {
            get { return GetString(NAME_PREFIX + "UpTime"); }
        }

        public string Update
        {
            get { return GetString(NAME_PREFIX + "Update"); }
        }

        public string UseDefaultAlertTone
        {
            get { return GetString(NAME_PREFIX + "UseDefaultAlertTone"); }
        }

        public string Version
        {
            get { return GetString(NAME_PREFIX + "Version"); }
        }

        public string Video
        {
            get { return GetString(NAME_PREFIX + "Video"); }
        }

        public string VideoStreamer
        {
            get { return GetString(NAME_PREFIX + "VideoStreamer"); }
        }

        public string VideoWindow
        {
            get { return GetString(NAME_PREFIX + "VideoWindow"); }
        }

        public string Volume
        {
            get { return GetString(NAME_PREFIX + "Volume"); }
        }

        public string WriteSectSinceReboot
        {
            // Reads as "Write Sect Since Reboot": one word for each capital that follows a
            // lower-case letter.
            get { return GetString(NAME_PREFIX + "WriteSectSinceReboot"); }
        }

        public string WriteSectTotal
        {
            // Reads as "Write Sect Total".
            get { return GetString(NAME_PREFIX + "WriteSectTotal"); }
        }
    }
}
