/*
 * Builds or parses the 0x36 message, whose two payload bytes hold a 16-bit frequency. The building
 * constructor stores the frequency, then computes the checksum and the message string. The parsing
 * constructor checks the command byte and leaves the frequency readable from Data.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class PlayTone : MassNotificationCommand {
    private const string className = "PlayTone";

    public const byte COMMAND = 0x36;

    #region creators
    public PlayTone( ushort frequency )
      : base( COMMAND, 2 ) {
      string methodName = "::PlayTone";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Stored before UpdateChecksum so that the checksum covers both bytes.
      Frequency = frequency;

      UpdateChecksum();

      CreateMessageString();
    }

    public PlayTone( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::PlayTone";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x36, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion

    #region properties
    public ushort Frequency {
      get {
        // Little-endian: 1000 (0x03E8) is held as Data[4] = 0xE8 and Data[5] = 0x03.
        return ( ushort )( ( ( ushort )Data[5] << 8 ) | ( Data[4] ) );
      }
      set {
        Data[4] = ( byte )value;
        Data[5] = ( byte )( value >> 8 );
      }
    }
    #endregion
  }
}
