using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetFreespace : MassNotificationCommand {
    private const string className = "GetFreespace";

    public const byte COMMAND = 0x42;

    #region creators
    public GetFreespace()
      : base( COMMAND ) {
      string methodName = "::GetFreespace";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      CreateMessageString();
    }

    public GetFreespace( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetFreespace";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // A mismatched command byte raises FormatException rather than producing a wrong message
      // object.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
