using System;

using CommonLibrary;
using CommonLibrary.Protocol;


namespace IoDeviceLibrary.LantronixProtocol
{
  /// <summary>
  /// Lantronix discovery response
  /// </summary>
  /// <remarks>
  /// This class parses a discovery response from a device.
  /// </remarks>
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class LantronixDiscoveryResponse :
    DiscoveryResponse
  {
    private const string className = "LantronixDiscoveryResponse";

    /// <summary>
    /// Response header
    /// </summary>
    public static byte[] DISCOVERY_RESPONSE_DATA_HEADER =  { 0x00, 0x00, 0x00 };

    /// <summary>
    /// Length of MAC address in bytes
    /// </summary>
    private const int macAddressLength = 6;

    /// <summary>
    /// Length of IP address in bytes
    /// </summary>
    private const int ipAddressLength = 4;

    /// <summary>
    /// Length of firmware data in bytes
    /// </summary>
    private const int firmwareDataLength = 14;

    /// <summary>
    /// Gets the firmware version of the device
    /// </summary>
    public string FirmwareVersion { get; private set; }

    /// <summary>
    /// Constructor
    /// </summary>
    public LantronixDiscoveryResponse() :
      base()
    {
      var methodName = className + "::LantronixDiscoveryResponse()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ipAddress">Specifies the IP address of the Lantronix device</param>
    /// <param name="data">Specifies the reply from the device</param>
    /// <param name="length">Specifies the length of reply data (number of bytes)</param>
    /// <remarks>
    /// The reply is accepted only when it starts with the expected header,
    /// the fourth byte is 0xF7 and the reply is 30 bytes long.
    /// Offset   Description
    ///  0-2           Header
    ///  3      \xF7 - Firmware data marker
    ///  6             Firmware minor version (upper nibble)
    ///  7             Firmware major version
    ///  8-9           Device type id
    ///  24-29         MAC address
    ///</remarks>

    public LantronixDiscoveryResponse(System.Net.IPAddress ipAddress, byte[] data, int length) :
      base()
    {
      var methodName = className + "::LantronixDiscoveryResponse(IPAddress, byte[], int)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // A null buffer and a zero or negative length are both rejected with the same exception,
      // before anything is traced or parsed.
      if ((null == data) || !(length > 0))
      {
        throw new ArgumentNullException("Invalid data");
      }

      // The reply must hold the header and marker and fit within the buffer
      if ((length > data.Length) || (length <= DISCOVERY_RESPONSE_DATA_HEADER.Length))
      {
        // A length that overruns the buffer, or that leaves no room after the header for the
        // marker byte, is only traced. The object is kept with no firmware version or MAC address
        // filled in.
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
          (int)TraceMessages.InvalidDataReceived,
          "Invalid Lantronix Discovery response length: " + length.ToString());
        return;
      }

      int index = 0;

      // Validate the header
      while (index < DISCOVERY_RESPONSE_DATA_HEADER.Length)
      {
        // Each header byte is appended to Message before it is compared, so a mismatch trace shows
        // every byte read up to and including the one that failed.
        Message += data[index].ToString("X02");
        // The post-increment moves index past the byte, so the comparison uses index - 1 to pick
        // the matching header byte.
        if (data[index++] != DISCOVERY_RESPONSE_DATA_HEADER[index - 1])
        {
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.InvalidDataReceived, "Invalid Lantronix Discovery response: " + Message);
          return;
        }
      }

      // Validate the firmware data marker
      byte check = data[index++];
      Message += check.ToString("X02");
      // Any other marker makes the constructor return without a trace, leaving only the header and
      // marker bytes in Message.
      if (check != 0xF7)
      {
        return;
      }

      // Validate the length of the reply
      if (length != 30)
      {
        // The trace reports the buffer's size, not the reply length that failed the check. The two
        // can differ when the buffer is larger than the reply.
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
          (int)TraceMessages.InvalidDataReceived,
          "Invalid Lantronix Discovery response length: " + data.Length.ToString());
        return;
      }

      // Parse firmware version data pairs
      {
        // The major version comes from byte 7 and the minor version from the upper nibble of byte
        // 6. For example, byte 7 = 6 and byte 6 = 0x50 give "6.5". The lower nibble of byte 6 is
        // dropped.
        FirmwareVersion = data[7].ToString() + "." + (data[6] >> 4).ToString();
        string device = string.Empty;
        // Bytes 8 and 9 are read as one character each to build the two-character type id, such as
        // "U3", that the device type table uses as its key.
        device += ((char)data[8]).ToString();
        device += ((char)data[9]).ToString();
        DeviceName = LantronixDeviceType.GetLantronixDeviceDescription(device);
      }

      // Parse MAC address
      MacAddress = data[24].ToString("X02") + data[25].ToString("X02") +
        data[26].ToString("X02") + data[27].ToString("X02") +
        data[28].ToString("X02") + data[29].ToString("X02");

      // Prepare debugging messages
      index = 0;
      // Message already holds the header and marker bytes from validation. This loop appends the
      // whole reply, so those first four bytes appear twice.
      while (index < length)
      {
        Message += data[index++].ToString("X02");
      }
      // ipAddress is only dereferenced here, after parsing, so a null address throws only once a
      // valid 30-byte reply has been read.
      IpAddress = ipAddress.ToString();
    }

    /// <summary>
    /// Initialize all private properties
    /// </summary>
    protected internal override void InitializeProperties()
    {
      var methodName = className + "::InitializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      base.InitializeProperties();
      FirmwareVersion = string.Empty;
      Message = string.Empty;
      // These defaults apply to every Lantronix response; the parsing constructor overwrites only
      // the fields it decodes.
      DeviceDescription = "Lantronix Serial Port Server";
      // 9999 is the default port for management APIs
      ControlPort = 9999;
    }
  }
}
