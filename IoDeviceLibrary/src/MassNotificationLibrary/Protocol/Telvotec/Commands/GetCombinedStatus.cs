/*
 * Builds or parses the 0x2e message, which carries no payload fields of its own. The building
 * constructor passes only the command code to the base and then creates the message string. The
 * parsing constructor wraps a received message and checks its command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetCombinedStatus : MassNotificationCommand {
    private const string className = "GetCombinedStatus";

    public const byte COMMAND = 0x2e;

    #region creators
    public GetCombinedStatus()
      : base( COMMAND ) {
      string methodName = "::GetCombinedStatus";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public GetCombinedStatus( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetCombinedStatus";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x2e; any other value throws a FormatException naming this constructor.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
