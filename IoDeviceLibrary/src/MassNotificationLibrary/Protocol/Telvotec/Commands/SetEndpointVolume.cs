/*
 * Builds or parses the 0x3a message, whose one payload byte at Data[4] holds a signed volume. The
 * building constructor stores the volume, then computes the checksum and the message string. The
 * parsing constructor checks the command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class SetEndpointVolume : MassNotificationCommand {
    private const string className = "SetEndpointVolume";

    public const byte COMMAND = 0x3a;

    #region properties
    public sbyte Volume {
      get {
        // The stored byte is reinterpreted as signed: 0xF6 reads as -10.
        return ( sbyte )Data[4];
      }
      private set {
        Data[4] = ( byte )value;
      }
    }
    #endregion

    #region creators
    public SetEndpointVolume( int volume )
      : base( COMMAND, 1 ) {
      string methodName = "::SetEndpointVolume";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // The int is narrowed to sbyte, so a value outside -128 to 127 wraps: 200 becomes -56.
      Volume = ( sbyte )volume;

      UpdateChecksum();

      CreateMessageString();
    }

    public SetEndpointVolume( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::SetEndpointVolume";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x3a, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
