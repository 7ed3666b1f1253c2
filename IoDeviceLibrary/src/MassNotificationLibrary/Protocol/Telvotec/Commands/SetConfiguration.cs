/*
 * Builds or parses the 0x2c message carrying a device configuration update, where the 16-bit
 * UpdateFlags mask marks which of the following fields are set. From Data[4] the payload holds
 * fixed fields up to offset 18, then a zero-terminated device name and serial number, whose
 * lengths shift the ports, mute mask, heading and elevation that follow. Those later offsets live
 * in instance fields that updateIndexes recomputes whenever a string is written or a message is
 * parsed. The builder sizes the payload with getDataLength, fills each field from
 * UpdateConfigurationEventArgs, then checksums; GetUpdateConfigurationEventArgs turns a message
 * back into such args.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class SetConfiguration : MassNotificationCommand {
    private const string className = "SetConfiguration";

    public const byte COMMAND = 0x2c;

    #region bitfields
    /// <summary>
    /// One bit per field in UpdateFlags; bits 13 to 15 are named but no property here tests them.
    /// </summary>
    public enum UpdateFlagsType : ushort {
      UpdateConfigFlags     = (1 << 0),
      UpdateAmplifierCount  = (1 << 1),
      UpdateDriverCount     = (1 << 2),
      UpdateLatitude        = (1 << 3),
      UpdateLongitude       = (1 << 4),

      UpdateControlPort     = (1 << 5),
      UpdateStreamPort      = (1 << 6),
      UpdateWebServerPort   = (1 << 7),

      UpdateDeviceName      = (1 << 8),
      UpdateSerialNumber    = (1 << 9),
      
      UpdateDriverMuteMask  = (1 << 10),

      UpdateHeading         = (1 << 11),
      UpdateElevation       = (1 << 12),
      RESERVED_2000         = (1 << 13),
      RESERVED_4000         = (1 << 14),
      RESERVED_8000         = (1 << 15)      
    }

    /// <summary>
    /// Little-endian at Data[4..5]: a mask of 0x0109 (config flags, longitude, device name) is held
    /// as 0x09 then 0x01.
    /// </summary>
    public ushort UpdateFlags {
      get {
        return ( ushort )( ( Data[indexOfUpdateFlags] ) | ( ( ( ushort )( Data[indexOfUpdateFlags + 1] ) ) << 8 ) );
      }
      set {
        Data[indexOfUpdateFlags] = ( byte )( value );
        Data[indexOfUpdateFlags + 1] =
          ( byte )( ( ( ushort )value ) >> 8 );
      }
    }

    #region UpdateConfigFlags
    /// <summary>
    /// Tests bit 0. Each Update* bool below follows the same pattern with its own bit, and is true
    /// only when that bit is set.
    /// </summary>
    public bool UpdateConfigurationFlags {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateConfigFlags ) ) == ( ( ushort )UpdateFlagsType.UpdateConfigFlags );
      }
    }

    /// <summary>
    /// Little-endian 16-bit value at Data[6..7], the field just after UpdateFlags.
    /// </summary>
    public ushort ConfigFlags {
      get {
        return ( ushort )( ( Data[indexOfConfigurationFlags] ) | ( ( ( ushort )( Data[indexOfConfigurationFlags + 1] ) ) << 8 ) );
      }
      set {
        Data[indexOfConfigurationFlags] = ( byte )( value );
        Data[indexOfConfigurationFlags + 1] =
          ( byte )( ( ( ushort )value ) >> 8 );
      }
    }
    #endregion
    #region UpdateAmplifierCount
    public bool UpdateAmplifierCount {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateAmplifierCount ) ) == ( ( ushort )UpdateFlagsType.UpdateAmplifierCount );
      }
    }

    /// <summary>
    /// A single byte at Data[8], so the setter keeps only the low 8 bits: 300 is stored as 44.
    /// </summary>
    public int AmplifierCount {
      get {
        return ( int )Data[indexOfAmplifierCount];
      }
      set {
        Data[indexOfAmplifierCount] =
          ( byte )value;
      }
    }
    #endregion
    #region UpdateDriverCount
    public bool UpdateDriverCount {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateDriverCount ) ) == ( ( ushort )UpdateFlagsType.UpdateDriverCount );
      }
    }

    public int DriverCount {
      get {
        return ( int )Data[indexOfDriverCount];
      }
      set {
        Data[indexOfDriverCount] =
          ( byte )value;
      }
    }
    #endregion
    #region UpdateLatitude
    public bool UpdateLatitude {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateLatitude ) ) == ( ( ushort )UpdateFlagsType.UpdateLatitude );
      }
    }

    /// <summary>
    /// Little-endian 32-bit value at Data[10..13]: 0x01020304 is held as 04 03 02 01. The top byte
    /// shifted by 24 carries the sign, so a stored -1 (FF FF FF FF) reads back as -1.
    /// </summary>
    public int Latitude {
      get {
        return ( int )Data[indexOfLatitude] | ( int )( ( ( int )Data[indexOfLatitude + 1] ) << 8 )
          | ( int )( ( ( int )Data[indexOfLatitude + 2] ) << 16 ) |
          ( int )( ( ( int )Data[indexOfLatitude + 3] ) << 24 );
      }
      set {
        Data[indexOfLatitude] =
          ( byte )value;
        Data[indexOfLatitude + 1] = ( byte )( ( ( int )value ) >> 8 );
        Data[indexOfLatitude + 2] = ( byte )( ( ( int )value ) >> 16 );
        Data[indexOfLatitude + 3] = ( byte )( ( ( int )value ) >> 24 );
      }
    }
    #endregion
    #region UpdateLongitude
    public bool UpdateLongitude {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateLongitude ) ) == ( ( ushort )UpdateFlagsType.UpdateLongitude );
      }
    }

    /// <summary>
    /// Same 4-byte little-endian layout as Latitude, at Data[14..17].
    /// </summary>
    public int Longitude {
      get {
        return ( int )Data[indexOfLongitude] | ( int )( ( ( int )Data[indexOfLongitude + 1] ) << 8 )
          | ( int )( ( ( int )Data[indexOfLongitude + 2] ) << 16 )
          | ( int )( ( ( int )Data[indexOfLongitude + 3] ) << 24 );
      }
      set {
        Data[indexOfLongitude] =
          ( byte )value;
        Data[indexOfLongitude + 1] = ( byte )( ( ( int )value ) >> 8 );
        Data[indexOfLongitude + 2] = ( byte )( ( ( int )value ) >> 16 );
        Data[indexOfLongitude + 3] = ( byte )( ( ( int )value ) >> 24 );
      }
    }
    #endregion    
    #region UpdateHeading
    public bool UpdateHeading {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateHeading ) ) == ( ( ushort )UpdateFlagsType.UpdateHeading );
      }
    }

    /// <summary>
    /// Lies after the mute mask, at a variable offset. When indexOfHeading + 1 is not below
    /// DataLength, as in a message built without the 8 heading and elevation bytes, the getter
    /// returns 0 and the setter writes nothing.
    /// </summary>
    public int Heading {
      get {
        return ( indexOfHeading + 1 < DataLength )
                ? ( int )Data[indexOfHeading]
                | ( int )( ( ( int )Data[indexOfHeading + 1] ) << 8 )
                | ( int )( ( ( int )Data[indexOfHeading + 2] << 16 ) )
                | ( int )( ( ( int )Data[indexOfHeading + 3] ) << 24 )
                : 0;
      }
      set {
        if( indexOfHeading + 1 < DataLength ) {
          Data[indexOfHeading] =
            ( byte )value;
          Data[indexOfHeading + 1] = ( byte )( ( ( int )value ) >> 8 );
          Data[indexOfHeading + 2] = ( byte )( ( ( int )value ) >> 16 );
          Data[indexOfHeading + 3] = ( byte )( ( ( int )value ) >> 24 );
        }
      }
    }
    #endregion    
    #region UpdateElevation
    public bool UpdateElevation {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateElevation ) ) == ( ( ushort )UpdateFlagsType.UpdateElevation );
      }
    }

    /// <summary>
    /// Same guarded 4-byte layout as Heading, starting 4 bytes after it.
    /// </summary>
    public int Elevation {
      get {
        return ( indexOfElevation + 1 < DataLength )
                ? ( int )Data[indexOfElevation]
                | ( int )( ( ( int )Data[indexOfElevation + 1] ) << 8 )
                | ( int )( ( ( int )Data[indexOfElevation + 2] << 16 ) )
                | ( int )( ( ( int )Data[indexOfElevation + 3] ) << 24 )
                : 0;
      }
      set {
        if( indexOfElevation + 1 < DataLength ) {
          Data[indexOfElevation] =
            ( byte )value;
          Data[indexOfElevation + 1] = ( byte )( ( ( int )value ) >> 8 );
          Data[indexOfElevation + 2] = ( byte )( ( ( int )value ) >> 16 );
          Data[indexOfElevation + 3] = ( byte )( ( ( int )value ) >> 24 );
        }
      }
    }
    #endregion    
    #region UpdateDeviceName
    public bool UpdateDeviceName {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateDeviceName ) ) == ( ( ushort )UpdateFlagsType.UpdateDeviceName );
      }
    }

    /// <summary>
    /// Reads from Data[18] one byte per char until a zero byte or DataLength - 1, whichever comes
    /// first; if the first byte is zero, it returns an empty string.
    /// </summary>
    public string Name {
      get {
        string rval = string.Empty;
        int i = indexOfDeviceName;
        while( i < DataLength - 1 ) {
          // get the character
          char ch = ( char )Data[i++];

          // check for terminating condition
          if( ch == 0 ) break;

          rval += ch.ToString();
        }
        return rval;
      }
      // Null or empty writes a single zero at Data[18]. Otherwise the copy stops at DataLength - 1
      // even if characters remain, and a zero is written where it stopped, so a long name is cut
      // short.
      set {
        int i = indexOfDeviceName;
        // check if we are going to clear the name out
        if( string.IsNullOrEmpty( value ) ) {
          Data[i++] = 0;
        } else {
          int j = 0;
          // start copying the string into this command
          while( i < DataLength - 1 &&
            j < value.Length ) {
            // set the value
            Data[i++] =
                    ( byte )value[j++];
          }
          // ensure this is terminated
          Data[i] = 0;
        }

        // Every later field moves with the name length, so the offsets are recomputed here. For
        // this reason Name must be set before SerialNumber and the fields that follow.
        updateIndexes();
      }
    }
    #endregion
    #region UpdateSerialNumber
    public bool UpdateSerialNumber {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateSerialNumber ) ) == ( ( ushort )UpdateFlagsType.UpdateSerialNumber );
      }
    }

    /// <summary>
    /// Starts just past the name's terminator, so its offset is only right once updateIndexes has
    /// run after the current name was written.
    /// </summary>
    public string SerialNumber {
      get {
        int i = indexOfSerialNumber;
        string rval = string.Empty;
        while( i < DataLength - 1 ) {
          // get the character
          char ch = ( char )Data[i++];

          // check for terminating condition
          if( ch == 0 ) break;

          rval += ch.ToString();
        }
        return rval;
      }
      // Mirrors the Name setter at indexOfSerialNumber: empty clears with one zero byte, a long
      // value is cut at DataLength - 1, then the offsets after it are recomputed.
      set {
        int i = indexOfSerialNumber;
        // check if we are going to clear the name out
        if( string.IsNullOrEmpty( value ) ) {
          Data[i++] = 0;
        } else {
          int j = 0;
          // start copying the string into this command
          while( i < DataLength - 1 && j < value.Length ) {
            // set the value
            Data[i++] = ( byte )value[j++];
          }
          // ensure this is terminated
          Data[i] = 0;
        }

        updateIndexes();
      }
    }
    #endregion
    #region UpdateControlPort
    public bool UpdateControlPort {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateControlPort ) ) == ( ( ushort )UpdateFlagsType.UpdateControlPort );
      }
    }

    /// <summary>
    /// Little-endian 16-bit value at the first byte after the serial number's terminator; writing
    /// it before both strings are in place would put it at a stale offset.
    /// </summary>
    public ushort ControlPort {
      get {
        return ( ushort )( ( Data[indexOfControlPort] ) | ( ( ( ushort )Data[indexOfControlPort + 1] ) << 8 ) );
      }
      set {
        Data[indexOfControlPort] =
                ( byte )( ( ( int )value ) >> 0 );
        Data[indexOfControlPort + 1] = ( byte )( ( ( int )value ) >> 8 );
      }
    }
    #endregion
    #region UpdateStreamPort
    public bool UpdateStreamPort {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateStreamPort ) ) == ( ( ushort )UpdateFlagsType.UpdateStreamPort );
      }
    }

    public ushort StreamPort {
      get {
        return ( ushort )( ( Data[indexOfStreamPort] ) | ( ( ( ushort )Data[indexOfStreamPort + 1] ) << 8 ) );
      }
      set {
        Data[indexOfStreamPort] =
                ( byte )( ( ( int )value ) >> 0 );
        Data[indexOfStreamPort + 1] =
                ( byte )( ( ( int )value ) >> 8 );
      }
    }
    #endregion
    #region UpdateWebServerPort
    public bool UpdateWebServerPort {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateWebServerPort ) ) == ( ( ushort )UpdateFlagsType.UpdateWebServerPort );
      }
    }

    public ushort WebServerPort {
      get {
        return ( ushort )( ( Data[indexOfWebServerPort] ) | ( ( ( ushort )Data[indexOfWebServerPort + 1] ) << 8 ) );
      }
      set {
        Data[indexOfWebServerPort] =
                ( byte )( ( ( int )value ) );
        Data[indexOfWebServerPort + 1] =
                ( byte )( ( ( int )value ) >> 8 );
      }
    }
    #endregion
    #region UpdateDriverMuteMask
    public bool UpdateDriverMuteMask {
      get {
        return ( UpdateFlags & ( ( ushort )UpdateFlagsType.UpdateDriverMuteMask ) ) == ( ( ushort )UpdateFlagsType.UpdateDriverMuteMask );
      }
    }

    /// <summary>
    /// Little-endian 32-bit mask at four bytes that follow the web server port: 0x00000005 is held
    /// as 05 00 00 00.
    /// </summary>
    public uint DriverMuteMask {
      get {
        return ( uint )( ( uint )( Data[indexOfDriverMuteMask] ) |
                ( ( ( uint )( Data[indexOfDriverMuteMask + 1] ) ) << 8 ) |
                ( ( ( uint )( Data[indexOfDriverMuteMask + 2] ) ) << 16 ) |
             ( ( ( uint )( Data[indexOfDriverMuteMask + 3] ) ) << 24 ) );
      }
      set {
        Data[indexOfDriverMuteMask] =
                ( byte )( value );
        Data[indexOfDriverMuteMask + 1] =
                ( byte )( value >> 8 );
        Data[indexOfDriverMuteMask + 2] =
                ( byte )( value >> 16 );
        Data[indexOfDriverMuteMask + 3] =
                ( byte )( value >> 24 );
      }
    }
    #endregion

    #endregion

    #region indexes
    /// <summary>
    /// Fixed offsets into Data for every field up to the device name; they do not depend on the
    /// strings.
    /// </summary>
    private const int indexOfUpdateFlags = 4;
    private const int indexOfConfigurationFlags = 6;

    private const int indexOfAmplifierCount = 8;
    private const int indexOfDriverCount = 9;

    private const int indexOfLatitude = 10;
    private const int indexOfLongitude = 14;

    private const int indexOfDeviceName = 18;

    /// <summary>
    /// Offsets of the fields after the two strings. They hold zero until updateIndexes runs, so the
    /// variable-offset accessors only point at the right bytes after that.
    /// </summary>
    private int indexOfSerialNumber;
    private int indexOfControlPort;
    private int indexOfStreamPort;
    private int indexOfWebServerPort;
    private int indexOfDriverMuteMask;
    private int indexOfHeading;
    private int indexOfElevation;
    #endregion

    #region creators
    /// <summary>
    /// Builds from the command code alone and calls neither string setter, so the variable offsets
    /// keep their default of zero.
    /// </summary>
    public SetConfiguration()
      : base( COMMAND ) {
      string methodName = "::SetConfiguration";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    /// <summary>
    /// Passing v1 as true leaves heading and elevation out of both the length and the payload. A
    /// null e throws inside getDataLength, before the body runs.
    /// </summary>
    public SetConfiguration( UpdateConfigurationEventArgs e, bool v1 = false )
      : base( COMMAND, getDataLength( e, v1 ) ) {
      string methodName = "::SetConfiguration";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Each block sets its bit and copies the value, or clears the bit and writes zero, so every
      // payload byte is written whichever fields are chosen.
      if( e.UpdateConfigFlags ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateConfigFlags;
        ConfigFlags = e.ConfigFlags;
      } else {
        // ~ on the ushort constant yields an int such as -2 for bit 0, so unchecked is needed to
        // cast it back to ushort (0xFFFE) without a compile error.
        UpdateFlags &= unchecked( ( ushort )~((ushort)UpdateFlagsType.UpdateConfigFlags) );
        ConfigFlags = 0;
      }

      if( e.UpdateAmplifierCount ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateAmplifierCount;
        AmplifierCount = e.AmplifierCount;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateAmplifierCount ) );
        AmplifierCount = 0;
      }

      if( e.UpdateDriverCount ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateDriverCount;
        DriverCount = e.DriverCount;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateDriverCount ) );
        DriverCount = 0;
      }

      if( e.UpdateLatitude ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateLatitude;
        Latitude = e.Latitude;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateLatitude ) );
        Latitude = 0;
      }

      if( e.UpdateLongitude ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateLongitude;
        Longitude = e.Longitude;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateLongitude ) );
        Longitude = 0;
      }

      // Name is written before SerialNumber because the serial number's offset comes from the name
      // length computed in this setter.
      if( e.UpdateDeviceName ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateDeviceName;
        Name = e.DeviceName;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateDeviceName ) );
        Name = string.Empty;
      }

      if( e.UpdateSerialNumber ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateSerialNumber;
        SerialNumber = e.SerialNumber;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateSerialNumber ) );
        SerialNumber = string.Empty;
      }

      // The ports, mask, heading and elevation come after both strings so that updateIndexes has
      // already placed their offsets.
      if( e.UpdateControlPort ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateControlPort;
        ControlPort = ( ushort )e.ControlPort;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateControlPort ) );
        ControlPort = 0;
      }

      if( e.UpdateStreamPort ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateStreamPort;
        StreamPort = ( ushort )e.StreamPort;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateStreamPort ) );
        StreamPort = 0;
      }

      if( e.UpdateWebServerPort ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateWebServerPort;
        WebServerPort = ( ushort )e.WebServerPort;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateWebServerPort ) );
        WebServerPort = 0;
      }

      if( e.UpdateDriverMuteMask ) {
        UpdateFlags |= ( ushort )UpdateFlagsType.UpdateDriverMuteMask;
        DriverMuteMask = e.DriverMuteMask;
      } else {
        UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateDriverMuteMask ) );
        DriverMuteMask = 0;
      }

      // In v1 messages these fields are skipped entirely, leaving their bits clear and writing
      // nothing past the mute mask.
      if( !v1 ) {
        if( e.UpdateHeading ) {
          UpdateFlags |= ( ushort )UpdateFlagsType.UpdateHeading;
          Heading = e.Heading;
        } else {
          UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateHeading ) );
          Heading = 0;
        }

        if( e.UpdateElevation ) {
          UpdateFlags |= ( ushort )UpdateFlagsType.UpdateElevation;
          Elevation = e.Elevation;
        } else {
          UpdateFlags &= unchecked( ( ushort )~( ( ushort )UpdateFlagsType.UpdateElevation ) );
          Elevation = 0;
        }
      }

      // Computed last over all DataLength bytes, after every field and both strings are written.
      Checksum = MassNotificationConstants.CalculateChecksum( Data, 0, DataLength );

      UpdateDebugMessage();
    }

    /// <summary>
    /// Wraps a received message, checks its command byte, then recomputes the variable offsets from
    /// the received name and serial number so the later accessors read the right bytes.
    /// </summary>
    public SetConfiguration( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::SetConfiguration";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );

      // update the indexes
      updateIndexes();
    }

    /// <summary>
    /// Reads every flag and value back out of Data. Values whose bit is clear are returned as
    /// stored, which is zero for a message built by the constructor above.
    /// </summary>
    public UpdateConfigurationEventArgs GetUpdateConfigurationEventArgs() {
      string methodName = "::GetUpdateConfigurationEventArgs";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      return new UpdateConfigurationEventArgs(
        UpdateConfigurationFlags,
        ConfigFlags,
        UpdateAmplifierCount,
        AmplifierCount,
        UpdateDriverCount,
        DriverCount,
        UpdateLatitude,
        Latitude,
        UpdateLongitude,
        Longitude,
        UpdateControlPort,
        ControlPort,
        UpdateStreamPort,
        StreamPort,
        UpdateWebServerPort,
        WebServerPort,
        UpdateDeviceName,
        Name,
        UpdateSerialNumber,
        SerialNumber,
        UpdateDriverMuteMask,
        DriverMuteMask,
        UpdateHeading,
        Heading,
        UpdateElevation,
        Elevation
        );
    }

    /// <summary>
    /// Static, since it runs in the base-constructor argument before any instance exists. The base
    /// 24 counts the fixed fields: flags 2, config 2, counts 2, coordinates 8, ports 6 and mask 4.
    /// Name "ABC" and serial "12" with v1 false give 24 + 3 + 1 + 2 + 1 + 8 = 39; empty strings
    /// still add one byte each for their terminators.
    /// </summary>
    private static int getDataLength( UpdateConfigurationEventArgs e, bool v1 ) {
      string methodName = "::getDataLength";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // get the data length
      int dataLength = 24;

      // check if device name is set
      if( !string.IsNullOrEmpty( e.DeviceName ) )
        dataLength += e.DeviceName.Length;
      // add NULL
      ++dataLength;

      // check if serial number is set
      if( !string.IsNullOrEmpty( e.SerialNumber ) )
        dataLength += e.SerialNumber.Length;
      // add NULL
      ++dataLength;

      // Heading and elevation take 4 bytes each.
      if( !v1 ) {
        // this is for heading and elevation
        dataLength += 8;
      }

      // return the length
      return dataLength;
    }
    #endregion

    #region privates
    /// <summary>
    /// Recomputes the offsets from the strings currently in Data. Name "ABC" and serial "12" give
    /// serial 22, control port 25, stream port 27, web server port 29, mute mask 31, heading 35 and
    /// elevation 39.
    /// </summary>
    private void updateIndexes() {
      string methodName = "::updateIndexes";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Reads Name from Data, so the terminator must already be in place; the next line then reads
      // SerialNumber at this new offset.
      indexOfSerialNumber = indexOfDeviceName + Name.Length + 1;
      indexOfControlPort = indexOfSerialNumber + SerialNumber.Length + 1;
      indexOfStreamPort = indexOfControlPort + 2;
      indexOfWebServerPort = indexOfStreamPort + 2;
      indexOfDriverMuteMask = indexOfWebServerPort + 2;
      indexOfHeading = indexOfDriverMuteMask + 4;
      indexOfElevation = indexOfHeading + 4;
    }
    #endregion
  }
}
