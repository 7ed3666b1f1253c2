/*
 * Builds or parses the 0x32 message, whose payload is a name written one byte per character from
 * Data[4] and ended by a zero byte. The building constructor writes the name, terminator, checksum
 * and message string in that order. The parsing constructor checks the command byte and rebuilds
 * FileName from the payload.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class PlayAudioFileByName : MassNotificationCommand {
    private const string className = "PlayAudioFileByName";

    public const byte COMMAND = 0x32;

    #region creators
    /// <summary>
    /// The argument named fileKey is stored in FileName; the length passed to the base counts its
    /// characters plus the terminator.
    /// </summary>
    public PlayAudioFileByName( string fileKey )
      : base( COMMAND, fileKey.Length + 1 ) {
      string methodName = "::PlayAudioFileByName";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      FileName = fileKey;
      for( int i = 0; i < fileKey.Length; ++i ) {

        char c = FileName[i];

        // The cast keeps only the low 8 bits of each char.
        Data[i + 4] = ( byte )c;
      }
      // set the rest of the extra data
      Data[4 + fileKey.Length] = 0x00;

      UpdateChecksum();

      CreateMessageString();
    }

    public PlayAudioFileByName( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::PlayAudioFileByName";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x32, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );

      FileName = string.Empty;
      for( int i = 4; i < DataLength - 2; ++i ) {
        // Each byte becomes the char with the same code, 0 to 255.
        FileName += ( ( char )Data[i] ).ToString();
      }
    }
    #endregion

    #region properties
    public string FileName {
      get;
      private set;
    }
    #endregion
  }
}
