/*
 * Builds or parses the 0x31 message, whose one payload byte at Data[4] holds the mute flag. The
 * building constructor stores the flag, then computes the checksum and the message string. The
 * parsing constructor checks the command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class SetMuteState : MassNotificationCommand {
    private const string className = "SetMuteState";

    public const byte COMMAND = 0x31;

    #region properties
    public bool MuteState {
      get {
        // Only a stored 1 reads as true; any other value, such as a received 2, reads as false.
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
    public SetMuteState( bool state )
      : base( COMMAND, 1 ) {
      string methodName = "::SetMuteState";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      MuteState = state;

      // Runs after the flag is stored so that the checksum covers it.
      UpdateChecksum();

      CreateMessageString();
    }

    public SetMuteState( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::SetMuteState";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x31, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
