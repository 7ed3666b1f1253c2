/*
 * Builds or parses the 0x33 message, whose payload is a file key written one byte per character
 * from Data[4], followed by a zero byte. The building constructor writes the key, terminator,
 * checksum and message string in that order. The parsing constructor checks the command byte and
 * rebuilds FileKey from the payload.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class PlayAudioFileByKey : MassNotificationCommand {
    private const string className = "PlayAudioFileByKey";

    public const byte COMMAND = 0x33;

    #region creators
    /// <summary>
    /// The length argument is the key length plus one for the terminator. A null key throws here,
    /// before the body runs.
    /// </summary>
    public PlayAudioFileByKey( string fileKey )
      : base( COMMAND, fileKey.Length + 1 ) {
      string methodName = "::PlayAudioFileByKey";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      FileKey = fileKey;
      for( int i = 0; i < fileKey.Length; ++i ) {

        // The cast keeps only the low 8 bits of each char.
        Data[i + 4] = ( byte )FileKey[i];
      }
      // set the rest of the extra data
      Data[4 + fileKey.Length] = 0x00;

      UpdateChecksum();

      CreateMessageString();
    }

    public PlayAudioFileByKey( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::PlayAudioFileByKey";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x33, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );

      FileKey = string.Empty;
      for( int i = 4; i < DataLength - 2; ++i ) {
        // Each byte becomes the char with the same code, 0 to 255.
        FileKey += ( ( char )Data[i] ).ToString();
      }
    }
    #endregion

    #region properties
    public string FileKey {
      get;
      private set;
    }
    #endregion
  }
}
