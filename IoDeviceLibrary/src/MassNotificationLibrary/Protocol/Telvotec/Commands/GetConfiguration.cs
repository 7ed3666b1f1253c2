/*
 * Builds or parses the 0x2d message, which has no payload fields of its own. The building
 * constructor gives the base only the command code and then creates the message string. The
 * parsing constructor wraps a received message and checks its command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetConfiguration : MassNotificationCommand {
    private const string className = "GetConfiguration";

    public const byte COMMAND = 0x2d;

    #region creators
    public GetConfiguration()
      : base( COMMAND ) {
      string methodName = "::GetConfiguration";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public GetConfiguration( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetConfiguration";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x2d; any other value throws a FormatException naming this constructor.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
