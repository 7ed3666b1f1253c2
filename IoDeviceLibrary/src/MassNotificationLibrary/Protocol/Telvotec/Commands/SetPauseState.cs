/*
 * Builds or parses the 0x35 message, whose single payload byte at Data[4] holds the pause flag.
 * The building constructor writes the flag, then the checksum and the message string. The parsing
 * constructor checks the command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class SetPauseState : MassNotificationCommand {
    private const string className = "SetPauseState";

    public const byte COMMAND = 0x35;

    #region properties
    public bool PauseState {
      get {
        // Only a stored 1 reads as true; any other value, such as 2, reads as false.
        return ( Data[4] == 1 ) ? true : false;
      }
      private set {
        if( value )
          Data[4] = 1;
        else
          Data[4] = 0;
      }
    }
    #endregion

    #region creators
    public SetPauseState( bool state )
      : base( COMMAND, 1 ) {
      string methodName = "::SetPauseState";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      PauseState = state;

      // Called after the flag is written so that the checksum covers the final payload.
      UpdateChecksum();

      CreateMessageString();
    }

    public SetPauseState( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::SetPauseState";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x35, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
