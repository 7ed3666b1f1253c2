/*
 * Builds or parses the 0x34 message, which carries no payload fields of its own. The building
 * constructor gives the base only the command code and then creates the message string. The
 * parsing constructor wraps a received message and checks its command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class StopPlayback : MassNotificationCommand {
    private const string className = "StopPlayback";

    public const byte COMMAND = 0x34;

    #region creators
    public StopPlayback()
      : base( COMMAND ) {
      string methodName = "::StopPlayback";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public StopPlayback( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::StopPlayback";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x34; any other value throws a FormatException naming this constructor.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
