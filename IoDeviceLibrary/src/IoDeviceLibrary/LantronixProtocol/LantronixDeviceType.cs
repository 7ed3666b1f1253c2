using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.LantronixProtocol
{
  /// <summary>
  /// Wraps Lantronix device type data
  /// </summary>
  /// <remarks>
  /// This class defines various types of devices.
  /// </remarks>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class LantronixDeviceType
  {
    private const string className = "LantronixDeviceType";

    /// <summary>
    /// Unknown or unspecified
    /// </summary>
    public const string Unknown = "";
    /// <summary>
    /// UDS200 Universal Device Server
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/uds/uds100-1100-2100.html#anchor1">UDS200</seealso>
    public const string UDS200 = "U2";
    /// <summary>
    /// LTX110
    /// </summary>
    public const string LTX110 = "V2";
    /// <summary>
    /// XPress DR+
    /// </summary>
    public const string XPress_DR = "R1";
    /// <summary>
    /// UDS1100 Universal Device Server
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/uds/uds100-1100-2100.html#anchor1">UDS1100</seealso>
    public const string UDS1100 = "U3";
    /// <summary>
    /// XPort-01 with 6.1 Firmware
    /// </summary>
    public const string XPort_01_with_6_1_Firmware = "X4";
    /// <summary>
    /// EDS4100 Device Server
    /// </summary>
    public const string EDS4100 = "A2";
    /// <summary>
    /// WiPort NR
    /// </summary>
    public const string WiPort_NR = "FX";
    /// <summary>
    /// XPress DR+ Standard Tunneling
    /// </summary>
    public const string XPress_Standard_Tunneling = "rA";
    /// <summary>
    /// UDS1100-IAP
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/uds/uds100-1100-2100.html#anchor1">UDS1100-IAP</seealso>
    public const string UDS1100_IAP = "UA";
    /// <summary>
    /// UDS2100 Universal Device Server
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/uds/uds100-1100-2100.html#anchor1">UDS2100</seealso>
    public const string UDS2100 = "U4";
    /// <summary>
    /// SDS1101
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/serial-board-solutions.html#anchor3">SDS1101</seealso>
    public const string SDS1101 = "D3";
    /// <summary>
    /// SDS2101
    /// </summary>
    /// <seealso href="http://www.lantronix.com/device-networking/serial-board-solutions.html#anchor3">SDS2101</seealso>
    public const string SDS2101 = "D4";
    /// <summary>
    /// WiPort b/g
    /// </summary>
    public const string WiPort = "W6";
    /// <summary>
    /// WiBox b/g
    /// </summary>
    public const string WiBox = "W7";
    /// <summary>
    /// EDS32PR
    /// </summary>
    public const string EDS32PR = "A3";
    /// <summary>
    /// EDS16PR
    /// </summary>
    public const string EDS16PR = "A4";
    /// <summary>
    /// XPress I/O
    /// </summary>
    public const string XPress = "A5";
    /// <summary>
    /// XPress DR+ Wireless
    /// </summary>
    public const string XPress_Wireless = "IA";
    /// <summary>
    /// XPort Direct
    /// </summary>
    public const string XPort_Direct = "X7";
    /// <summary>
    /// EDS8PR
    /// </summary>
    public const string EDS8PR = "A7";
    /// <summary>
    /// MatchPort b/g Direct
    /// </summary>
    public const string MatchPort_Direct = "W8";
    /// <summary>
    /// MatchPort AR
    /// </summary>
    public const string MatchPort_AR = "A8";
    /// <summary>
    /// MatchPort b/g Plus
    /// </summary>
    public const string MatchPort_Plus = "A9";
    /// <summary>
    /// WiSpan
    /// </summary>
    public const string WiSpan = "W9";
    /// <summary>
    /// IntelliBox I/O 2100
    /// </summary>
    public const string IntelliBox = "I1";

    /// <summary>
    /// Returns a string describing this Lantronix device type
    /// </summary>
    /// <param name="typeid">Specifies the type id of the Lantronix device</param>
    /// <returns>This method returns a string</returns>
    public static string GetLantronixDeviceDescription(
      string typeid)
    {
      var methodName = className + "::GetLantronixDeviceDescription";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // Null and empty ids get the same "unknown" text as unlisted ids, so callers never receive
      // null.
      if (string.IsNullOrEmpty(typeid))
      {
        return ("unknown");
      }

      // The match is case-sensitive. "rA" and "RA" are different ids, so an id must be passed
      // exactly as the two reply bytes give it.
      switch (typeid)
      {
        // Each case returns the product text directly. Adding a type needs both a new constant and
        // a new case here; otherwise the new id falls through to "unknown".
        case UDS200:
          return ("UDS200");
        case LTX110:
          return ("LTX110");
        case XPress_DR:
          return ("XPress DR+");
        case UDS1100:
          return ("UDS1100");
        case XPort_01_with_6_1_Firmware:
          return ("XPort-01 with 6.1 Firmware");
        case EDS4100:
          return ("EDS4100");
        case WiPort_NR:
          return ("WiPort NR");
        case XPress_Standard_Tunneling:
          return ("XPress DR+ Standard Tunneling");
        case UDS1100_IAP:
          return ("UDS1100-IAP");
        case UDS2100:
          return ("UDS2100");
        case SDS1101:
          return ("SDS1101");
        case SDS2101:
          return ("SDS2101");
        case WiPort:
          return ("WiPort b/g");
        case WiBox:
          return ("WiBox b/g");
        case EDS32PR:
          return ("EDS32PR");
        case EDS16PR:
          return ("EDS16PR");
        case XPress:
          return ("XPress I/O");
        case XPress_Wireless:
          return ("XPress DR+ Wireless");
        case XPort_Direct:
          return ("XPort Direct");
        case EDS8PR:
          return ("EDS8PR");
        case MatchPort_Direct:
          return ("MatchPort b/g Direct");
        case MatchPort_AR:
          return ("MatchPort AR");
        case MatchPort_Plus:
          return ("MatchPort b/g Plus");
        case WiSpan:
          return ("WiSpan");
        case IntelliBox:
          return ("IntelliBox I/O 2100");
        // Any two-character id not listed above, including the empty Unknown constant, ends up
        // returning "unknown".
        default:
          break;
      }
      return ("unknown");
    }
  }
}
