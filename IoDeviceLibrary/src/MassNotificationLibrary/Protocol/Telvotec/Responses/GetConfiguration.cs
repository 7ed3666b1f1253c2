using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Get Configuration" command message.
  /// </summary>
  [ComVisible(false)]
  public class GetConfiguration : MassNotificationResponse
  {
    #region Constants

    private const string className = "GetConfiguration";

    /// <summary>
    /// Command code for "Get Configuration" response message.
    /// </summary>
    private const byte COMMAND = 45;

    /// <summary>
    /// Offsets into Data for the fixed-position fields; each multi-byte field is little-endian.
    /// </summary>
    private const int indexOfConfigFlags  = 4;
    private const int indexOfAmplifierCount = 6;
    private const int indexOfDriverCount = 7;
    private const int indexOfLatitude = 8;
    private const int indexOfLongitude = 12;
    private const int indexOfFwVersion = 16;
    private const int indexOfName = 20;

    /// <summary>
    /// These offsets follow the variable-length name and serial number, so they are recomputed by
    /// updateIndexes whenever either string changes.
    /// </summary>
    private int indexOfSerialNumber;
    private int indexOfControlPort;
    private int indexOfStreamPort;
    private int indexOfWebPagePort;
    private int indexOfNicCount;
    private int indexOfDriverMuteMask;
    private int indexOfHeading;
    private int indexOfElevation;
    #endregion Constants

    #region Properties

    /// <summary>
    /// Gets and sets the Flags value for the message using little-endian notation.
    /// </summary>
    protected ushort ConfigFlags
    {
        get
        {
            // Low byte first: bytes 0x34, 0x12 give 0x1234.
            return (ushort)(Data[indexOfConfigFlags] | (Data[indexOfConfigFlags + 1] << 8));
        }
        set
        {
            Data[indexOfConfigFlags]     = (byte)value;
            Data[indexOfConfigFlags + 1] = (byte)(value >> 8);
        }
    }

    /// <summary>
    /// Gets and sets the amplifier count for the message.
    /// </summary>
    protected byte AmplifierCount
    {
      get
      {
        return Data[indexOfAmplifierCount];
      }
      set
      {
        Data[indexOfAmplifierCount] = value;
      }
    }

    /// <summary>
    /// Gets and sets the driver count for the message.
    /// </summary>
    protected byte DriverCount
    {
      get
      {
        return Data[indexOfDriverCount];
      }
      set
      {
        Data[indexOfDriverCount] = value;
      }
    }

    /// <summary>
    /// Gets and sets the Latitude value for the message using little-endian notation.
    /// </summary>
    protected int Latitude
    {
      get
      {
        // Latitude is stored in millionths of a degree as a signed 32-bit value; the sign comes
        // from the top byte shifted into bit 31.
        return (int)(Data[indexOfLatitude] | (Data[indexOfLatitude + 1] << 8) |
          (Data[indexOfLatitude + 2] << 16) | (Data[indexOfLatitude + 3] << 24));
      }
      set
      {
        Data[indexOfLatitude] = (byte)value;
        Data[indexOfLatitude + 1] = (byte)(value >> 8);
        Data[indexOfLatitude + 2] = (byte)(value >> 16);
        Data[indexOfLatitude + 3] = (byte)(value >> 24);
      }
    }

    /// <summary>
    /// Gets and sets the Longitude value for the message using little-endian notation.
    /// </summary>
    protected int Longitude
    {
      get
      {
        return (int)(Data[indexOfLongitude] | (Data[indexOfLongitude + 1] << 8) |
          (Data[indexOfLongitude + 2] << 16) | (Data[indexOfLongitude + 3] << 24));
      }
      set
      {
        Data[indexOfLongitude] = (byte)value;
        Data[indexOfLongitude + 1] = (byte)(value >> 8);
        Data[indexOfLongitude + 2] = (byte)(value >> 16);
        Data[indexOfLongitude + 3] = (byte)(value >> 24);
      }
    }

    protected uint Heading
    {
        set
        {
            // Heading and elevation sit at the end of the payload, so a shorter payload makes the
            // setter a no-op and the getter return 0. The test uses >=, so the field also counts
            // as absent when it ends exactly at DataLength.
            if (indexOfHeading + 4 >= DataLength)
            {
                // this is most probably a preceding firmware that does not support heading and elevation data
                return;
            }
            Data[indexOfHeading]     = (byte)value;
            Data[indexOfHeading + 1] = (byte)(value >> 8);
            Data[indexOfHeading + 2] = (byte)(value >> 16);
            Data[indexOfHeading + 3] = (byte)(value >> 24);
        }
        get
        {
            if (indexOfHeading + 4 >= DataLength)
            {
                // this is most probably a preceding firmware that does not support heading and elevation data 
                return 0;
            }
            return (uint)(Data[indexOfHeading] | (Data[indexOfHeading + 1] << 8) |
              (Data[indexOfHeading + 2] << 16) | (Data[indexOfHeading + 3] << 24));
        }
    }

    public int Elevation
    {
        set
        {
            // Same length rule as Heading: when the payload is too short, nothing is written and
            // the getter reports 0.
            if (indexOfElevation + 4 >= DataLength)
            {
                // this is most probably a preceding firmware that does not support heading and elevation data
                return;
            }
            Data[indexOfElevation] = (byte)value;
            Data[indexOfElevation + 1] = (byte)(value >> 8);
            Data[indexOfElevation + 2] = (byte)(value >> 16);
            Data[indexOfElevation + 3] = (byte)(value >> 24);
        }
        get
        {
            if (indexOfElevation+4 >= DataLength)
            {
                // this is most probably a preceding firmware that does not support heading and elevation data 
                return 0;
            }
            return (int)(Data[indexOfElevation] | (Data[indexOfElevation + 1] << 8) |
                (Data[indexOfElevation + 2] << 16) | (Data[indexOfElevation + 3] << 24));
        }
    }

    /// <summary>
    /// Gets and sets the firmware version as a string value for the message.
    /// </summary>
    protected string FwVersion
    {
        get
        {
            return Data[indexOfFwVersion].ToString() + "." + Data[indexOfFwVersion + 1].ToString() + "." + Data[indexOfFwVersion + 2].ToString() + "." + Data[indexOfFwVersion + 3].ToString();
        }
        set
        {
            string[] versions;
            // Null or empty writes 0.0.0.0.
            if (String.IsNullOrEmpty(value))
            {
                versions = new string[] { "0", "0", "0", "0" };
            }
            else
            {
                versions = value.Split('.');
            }
            int i;
            // Only the first four parts are used. A part that does not parse becomes 0, and values
            // above 255 are clamped to 255.
            for (i = 0; (i < 4) && (i < versions.Length); ++i)
            {
                int num = 0;
                int.TryParse(versions[i], out num);
                if (num > 255)
                {
                    num = 255;
                }
                Data[indexOfFwVersion + i] = (byte)num;
            }
            // Missing parts are zero-filled, so "2.3" is stored as 2.3.0.0.
            for (; i < 4; ++i)
            {
                Data[indexOfFwVersion + i] = 0;
            }
        }
    }

    /// <summary>
    /// Gets and sets the name as a string value for the message.
    /// </summary>
    protected string Name
    {
      get
      {
        string name = string.Empty;
        // The name is read byte by byte up to the first NUL, and never reads the final byte of the
        // payload.
        for(int i = indexOfName; i < DataLength - 1; ++ i)
        {
          char val = (char)Data[i];
          if (val == '\0')
          {
            break;
          }
          name += val.ToString();
        }
        return name;
      }
      set
      {
        // This local shadows the constant with the same value, so it can be advanced while
        // writing.
        int indexOfName = 20;
        if (string.IsNullOrEmpty(value))
        {
          Data[indexOfName++] = (byte)'\0';
        }
        else
        {
          int index = 0;
          // Characters are truncated to one byte each. The copy stops one byte short of DataLength
          // so the NUL terminator always fits.
          while (indexOfName < (DataLength - 1) && index < value.Length)
          {
            Data[indexOfName++] = (byte)value[index++];
          }
          Data[indexOfName] = (byte)'\0';
        }
        // Writing the name shifts every later field, so all dependent offsets are recomputed.
        updateIndexes();
      }
    }

    /// <summary>
    /// Gets and sets the serial number as a string value for the message.
    /// </summary>
    protected string SerialNumber
    {
      get
      {
        int i = indexOfSerialNumber;
        string serialNumber = string.Empty;
        // Starts at the offset computed from the current name length, so the name must be in place
        // before this is read.
        for (; i < DataLength - 1; ++i)
        {
          char val = (char)Data[i];
          if (val == '\0')
          {
            break;
          }
          serialNumber += val.ToString();
        }
        return serialNumber;
      }
      set
      {
        // Copies the field into a local so the cursor can advance without moving the stored
        // offset.
        int indexOfSerialNumber = this.indexOfSerialNumber;
        if (string.IsNullOrEmpty(value))
        {
          Data[indexOfSerialNumber++] = (byte)'\0';
        }
        else
        {
          int index = 0;
          while (indexOfSerialNumber < (DataLength - 1) && index < value.Length)
          {
            Data[indexOfSerialNumber++] = (byte)value[index++];
          }
          Data[indexOfSerialNumber] = (byte)'\0';
        }
        // Writing the serial number moves the ports and every field after them.
        updateIndexes();
      }
    }
   
    /// <summary>
    /// Get and set the Control Port for the message using little-endian notation.
    /// </summary>
    public ushort ControlPort
    {
        set
        {
            // Port fields beyond the payload are treated as absent: the setter does nothing and
            // the getter returns 0.
            if (DataLength <= indexOfControlPort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return;
            }
            Data[indexOfControlPort]     = (byte)value;
            Data[indexOfControlPort + 1] = (byte)(value >> 8);
        }
        get
        {
            if (DataLength <= indexOfControlPort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return 0;
            }
            return (ushort)(Data[indexOfControlPort] | (Data[indexOfControlPort + 1] << 8));
        }
    }

    /// <summary>
    /// Get and set the Stream Port for the message using little-endian notation.
    /// </summary>
    public ushort StreamPort
    {
        set
        {
            if (DataLength <= indexOfStreamPort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return;
            }
            Data[indexOfStreamPort]     = (byte)value;
            Data[indexOfStreamPort + 1] = (byte)(value >> 8);
        }
        get
        {
            if (DataLength <= indexOfStreamPort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return 0;
            }
            return (ushort)(Data[indexOfStreamPort] | (Data[indexOfStreamPort + 1] << 8));
        }
    }

    /// <summary>
    /// Get and set the Web Page Port for the message using little-endian notation.
    /// </summary>
    public ushort WebPagePort
    {
        set
        {
            if (DataLength <= indexOfWebPagePort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return;
            }
            Data[indexOfWebPagePort]     = (byte)value;
            Data[indexOfWebPagePort + 1] = (byte)(value >> 8);
        }
        get
        {
            if (DataLength <= indexOfWebPagePort + 2)
            {
                // this is most probably a preceding firmware that does not support these port values
                return 0;
            }
            return (ushort)(Data[indexOfWebPagePort] | (Data[indexOfWebPagePort + 1] << 8));
        }
    }

    public byte NicCount
    {
        set
        {
            // One-byte field; absent when the payload ends at or before it.
            if (DataLength <= indexOfNicCount + 1)
            {
                // this is most probably a preceding firmware that does not support nic count
                return;
            }
            Data[indexOfNicCount] = value;
        }
        get
        {
            if (DataLength <= indexOfNicCount + 1)
            {
                // this is most probably a preceding firmware that does not support nic count
                return 0;
            }
            return Data[indexOfNicCount];
        }
    }

    public uint DriverMuteMask
    {
        set
        {
            // Four-byte field after the NIC count; absent when the payload does not extend past
            // it.
            if (DataLength <= indexOfDriverMuteMask + 4)
            {
                // this is most probably a preceding firmware that does not support driver mute mask
                return;
            }
            Data[indexOfDriverMuteMask] = (byte)value;
            Data[indexOfDriverMuteMask + 1] = (byte)(value >> 8);
            Data[indexOfDriverMuteMask + 2] = (byte)(value >> 16);
            Data[indexOfDriverMuteMask + 3] = (byte)(value >> 24);
        }
        get
        {
            if (DataLength <= indexOfDriverMuteMask + 4)
            {
                // this is most probably a preceding firmware that does not support driver mute mask
                return 0;
            }
            return (uint)(Data[indexOfDriverMuteMask] | (Data[indexOfDriverMuteMask + 1] << 8) |
                (Data[indexOfDriverMuteMask + 2] << 16) | (Data[indexOfDriverMuteMask + 3] << 24));
        }
    }

    /// <summary>
    /// Gets the Configuration for the message.
    /// </summary>
    public ConfigurationType Configuration { get; protected set; }

    #endregion Properties

    #region Construction

    /// <summary>
    /// Initializes a new instance of the GetConfiguration class copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    /// <param name="command">Command code for the instance.  Default is MassNotificationReponse.Identifier.GET_CONFIGURATION.</param>
    public GetConfiguration(MassNotificationResponse response, byte command = COMMAND)
      : base(response, command)
    {
      string HEADER = "::GetConfiguration";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfFwVersion, className + HEADER);

      // The variable offsets must be derived from the received name and serial number before any
      // later field is read.
      updateIndexes();

      // Scaling: latitude, longitude and heading are in millionths, elevation in hundredths. A raw
      // latitude of 12345678 gives 12.345678; a raw elevation of 1050 gives 10.5.
      double latitude = (double)this.Latitude / 1000000;
      double longitude = (double)this.Longitude / 1000000;
      double heading = (double)this.Heading / 1000000;
      double elevation = (double)this.Elevation / 100;

      Configuration = new ConfigurationType((ConfigFlagsValueType)this.ConfigFlags,
        this.AmplifierCount, this.DriverCount,
        latitude, longitude, this.FwVersion, this.Name, this.SerialNumber, this.ControlPort, this.StreamPort,
        this.WebPagePort, this.NicCount, this.DriverMuteMask, heading, elevation);
    }

    /// <summary>
    /// Initializes a new instance of the GetConfiguration class.
    /// </summary>
    /// <param name="configurationType">ConfigurationType with the configuration information for the instance.</param>
    /// <param name="command">Command code for the instance.  Default is MassNotificationReponse.Identifier.GET_CONFIGURATION.</param>
    public GetConfiguration(ConfigurationType configurationType, byte command = COMMAND)
      : base(command, getDataLength(configurationType))
    {
      string HEADER = "::GetConfiguration";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfFwVersion, className + HEADER);

      Configuration = new ConfigurationType(configurationType);

      this.ConfigFlags = Configuration.ConfigFlags.ConfigFlagsRaw;
      this.AmplifierCount = Configuration.AmplifierCount;
      this.DriverCount = Configuration.DriverCount;
      // Casting to int truncates toward zero, so precision finer than one millionth is dropped.
      this.Latitude = (int)(Configuration.Latitude * 1000000);
      this.Longitude = (int)(Configuration.Longitude * 1000000);
      this.FwVersion = Configuration.FwVersion;
      this.Name = Configuration.Name;
      // The serial number offset must be set before SerialNumber is written, because the setter
      // starts writing at that offset.
      this.indexOfSerialNumber = indexOfName + this.Name.Length + 1;
      this.SerialNumber = Configuration.SerialNumber;
      // Recomputes the port, mask, heading and elevation offsets now that both strings are in
      // Data.
      updateIndexes();
      this.ControlPort = (ushort)Configuration.ControlPort;
      this.StreamPort = (ushort)Configuration.StreamPort;
      this.WebPagePort = (ushort)Configuration.WebPagePort;
      this.NicCount = (byte)Configuration.NicCount;
      this.DriverMuteMask = Configuration.DriverMuteMask;
      this.Heading = (uint)(Configuration.Heading * 1000000);
      this.Elevation = (int)(Configuration.Elevation * 100);


      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfFwVersion, className + HEADER + ": " + this.Name + ", " + this.SerialNumber);

      // The checksum covers the finished payload, so it has to be computed after every field is
      // written.
      Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

      UpdateDebugMessage();
    }

    /// <summary>
    /// Sizes the payload: 16 fixed bytes, then the name plus NUL, the serial plus NUL, and 19
    /// trailing bytes. For example, name "AB" and serial "X1" give 16+3+3+19 = 41.
    /// </summary>
    private static int getDataLength(ConfigurationType configurationType)
    {
      string HEADER = "::getDataLength";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfFwVersion, className + HEADER);

      // This uses the firmware version offset as the base length, so the four version bytes and
      // the name offset 20 are not counted here.
      int dataLength = indexOfFwVersion;

      if (!string.IsNullOrEmpty(configurationType.Name))
      {
        dataLength += configurationType.Name.Length;
      }
      ++dataLength;

      if (!string.IsNullOrEmpty(configurationType.SerialNumber))
      {
        dataLength += configurationType.SerialNumber.Length;
      }
      ++dataLength;

      dataLength += (2 + // control port
                     2 + // stream port
                     2 + // web page port
                     1 + // nic count
                     4 + // driver mute mask
                     4 + // heading
                     4); // elevation

      return dataLength;
    }

    private void updateIndexes()
    {
      string HEADER = "::updateIndexes";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfFwVersion, className + HEADER);

      // Each string takes its length plus one NUL. Name "AB" places the serial at 23.
      this.indexOfSerialNumber = indexOfName + this.Name.Length + 1;
      this.indexOfControlPort = this.indexOfSerialNumber + this.SerialNumber.Length + 1;
      this.indexOfStreamPort = indexOfControlPort + 2;
      this.indexOfWebPagePort = indexOfStreamPort + 2;
      this.indexOfNicCount = indexOfWebPagePort + 2;
      this.indexOfDriverMuteMask = indexOfNicCount + 1;
      this.indexOfHeading = indexOfDriverMuteMask + 4;
      this.indexOfElevation = indexOfHeading + 4;
    }

    #endregion Construction
  }
}
