/*
 * Translates a two-character device type id, as read from a discovery reply by DiscoveryResponse,
 * into a display name, using a table of public string constants and a switch over them.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    [ComVisible(false)]
    public class LantronixDeviceType
    {
        #region Methods

        /// <summary>
        /// Returns the display name for typeid, or "unknown" when typeid is null, empty or not
        /// among the constants below.
        /// </summary>
        public static string GetLantronixDeviceDescription(string typeid)
        {
            const string
            METHOD = "::GetLantronixDeviceDescription";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // Null and empty ids return "unknown" early, skipping the switch.
            if (string.IsNullOrEmpty(typeid))
            {
                return "unknown";
            }

            // The switch compares ordinally and case-sensitively, so "u2" does not match the "U2"
            // constant and falls through to "unknown"; each constant must be unique, since C#
            // rejects duplicate case labels at compile time.
            switch (typeid)
            {
                case UDS200:
                    return "UDS200";
                case LTX110:
                    return "LTX110";
                case XPress_DR:
                    return "XPress DR+";
                case UDS1100:
                    return "UDS1100";
                case XPort_01_with_6_1_Firmware:
                    return "XPort-01 with 6.1 Firmware";
                case EDS4100:
                    return "EDS4100";
                case WiPort_NR:
                    return "WiPort NR";
                case XPress_Standard_Tunneling:
                    return "XPress DR+ Standard Tunneling";
                case UDS1100_IAP:
                    return "UDS1100-IAP";
                case UDS2100:
                    return "UDS2100";
                case SDS1101:
                    return "SDS1101";
                case SDS2101:
                    return "SDS2101";
                case WiPort:
                    return "WiPort b/g";
                case WiBox:
                    return "WiBox b/g";
                case EDS32PR:
                    return "EDS32PR";
                case EDS16PR:
                    return "EDS16PR";
                case XPress:
                    return "XPress I/O";
                case XPress_Wireless:
                    return "XPress DR+ Wireless";
                case XPort_Direct:
                    return "XPort Direct";
                case EDS8PR:
                    return "EDS8PR";
                case MatchPort_Direct:
                    return "MatchPort b/g Direct";
                case MatchPort_AR:
                    return "MatchPort AR";
                case MatchPort_Plus:
                    return "MatchPort b/g Plus";
                case WiSpan:
                    return "WiSpan";
                case IntelliBox:
                    return "IntelliBox I/O 2100";
            }

            // Reached for any id with no matching case, including ids longer or shorter than two
            // characters.
            return "unknown";
        }

        #endregion // Methods

        #region Constants

        const string
        className = "LantronixDeviceType";

        /// <summary>
        /// The device ids are two characters each, matching the two bytes DiscoveryResponse reads;
        /// adding a device needs both a constant here and a case in the switch, otherwise the new
        /// id still yields "unknown".
        /// </summary>
        public
        const
        string
        Unknown = ""
        ,
        UDS200 = "U2"
        ,
        LTX110 = "V2"
        ,
        XPress_DR = "R1"
        ,
        UDS1100 = "U3"
        ,
        XPort_01_with_6_1_Firmware = "X4"
        ,
        EDS4100 = "A2"
        ,
        WiPort_NR = "FX"
        ,
        XPress_Standard_Tunneling = "rA"
        ,
        UDS1100_IAP = "UA"
        ,
        UDS2100 = "U4"
        ,
        SDS1101 = "D3"
        ,
        SDS2101 = "D4"
        ,
        WiPort = "W6"
        ,
        WiBox = "W7"
        ,
        EDS32PR = "A3"
        ,
        EDS16PR = "A4"
        ,
        XPress = "A5"
        ,
        XPress_Wireless = "IA"
        ,
        XPort_Direct = "X7"
        ,
        EDS8PR = "A7"
        ,
        MatchPort_Direct = "W8"
        ,
        MatchPort_AR = "A8"
        ,
        MatchPort_Plus = "A9"
        ,
        WiSpan = "W9"
        ,
        IntelliBox = "I1";

        #endregion // Constants
    }
}
