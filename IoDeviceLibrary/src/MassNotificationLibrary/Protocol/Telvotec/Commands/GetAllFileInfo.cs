/*
 * Builds or parses the 0x41 message, whose one payload byte at Data[4] holds the
 * SupressDescriptions flag. The building constructor stores the flag and only then computes the
 * checksum and the message string. The parsing constructor wraps a received message and accepts it
 * only if byte 1 holds the command code.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetAllFileInfo : MassNotificationCommand {
    private const string className = "GetAllFileInfo";

    public const byte COMMAND = 0x41;

    #region creators
    /// <summary>
    /// The length argument 1 matches the single flag byte written to Data[4].
    /// </summary>
    public GetAllFileInfo( bool suppressDescriptions )
      : base( COMMAND, 1 ) {
      string methodName = "::GetAllFileInfo";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      SupressDescriptions = suppressDescriptions;

      // Runs after the flag is stored so that the checksum covers it.
      UpdateChecksum();

      CreateMessageString();
    }

    public GetAllFileInfo( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetAllFileInfo";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // A message whose byte 1 is not 0x41 is rejected with a FormatException naming this
      // constructor.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );
    }
    #endregion

    #region properties
    public bool SupressDescriptions {
      get {
        // Any nonzero byte reads as true, so a received 2 also means suppress; the setter itself
        // only ever writes 1 or 0.
        byte value = ( Data[4] );
        if( value == 0 )
          return false;
        else
          return true;
      }
      private set {
        if( value )
          Data[4] = 1;
        else
          Data[4] = 0;
      }
    }
    #endregion
  }
}
