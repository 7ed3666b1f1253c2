using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetStatus : MassNotificationCommand {
    private const string className = "GetStatus";

    public const byte COMMAND = 0x2a;

    #region creators
    public GetStatus()
      : base( COMMAND ) {
      string methodName = "::GetStatus";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public GetStatus( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetStatus";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 carries the command code, so a message of any other type is rejected here instead
      // of being misread.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
