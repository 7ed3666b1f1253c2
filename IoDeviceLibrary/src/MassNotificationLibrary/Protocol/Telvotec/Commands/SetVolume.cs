/*
 * Builds or parses the 0x30 message, whose one payload byte at Data[4] holds a signed attenuation.
 * The building constructor stores it, then computes the checksum and the message string. The
 * parsing constructor checks the command byte.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class SetVolume : MassNotificationCommand {
    private const string className = "SetVolume";

    public const byte COMMAND = 0x30;

    #region properties
    public sbyte Attenuation {
      get {
        // The stored byte is reinterpreted as signed, so -10 goes out as 0xF6 and reads back as
        // -10.
        return ( sbyte )Data[4];
      }
      private set {
        Data[4] = ( byte )value;
      }    
    }
    #endregion

    #region creators
    public SetVolume( sbyte attenuation )
      : base( COMMAND, 1 ) {
      string methodName = "::SetVolume";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      Attenuation = attenuation;

      // Runs after the attenuation is stored so that the checksum covers it.
      UpdateChecksum();

      CreateMessageString();
    }

    public SetVolume( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::SetVolume";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x30, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion
  }
}
