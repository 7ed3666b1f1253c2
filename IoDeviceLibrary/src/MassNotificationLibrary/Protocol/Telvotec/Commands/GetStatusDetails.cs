using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetStatusDetails : MassNotificationCommand {
    private const string className = "GetStatusDetails";

    public const byte COMMAND = 0x2b;

    #region creators
    public GetStatusDetails()
      : base( COMMAND ) {
      string methodName = "::GetStatusDetails";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public GetStatusDetails( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetStatusDetails";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // A mismatched command byte means the message belongs to another class, so it throws
      // FormatException.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
