/*
 * Builds or parses the 0x40 message, whose payload is a file key stored one byte per character
 * from Data[4] and followed by a zero byte. The building constructor writes the key and its
 * terminator, then the checksum and message string. The parsing constructor checks the command
 * byte and rebuilds FileKey from the payload bytes.
 */
using System;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands {
  [System.Runtime.InteropServices.ComVisible( false )]
  public class GetFileInfo : MassNotificationCommand {
    private const string className = "GetFileInfo";

    public const byte COMMAND = 0x40;

    #region creators
    /// <summary>
    /// The length argument counts the key characters plus the zero terminator. A null key throws in
    /// this argument, before the body runs.
    /// </summary>
    public GetFileInfo( string fileKey )
      : base( COMMAND, fileKey.Length + 1 ) {
      string methodName = "::GetFileInfo";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      FileKey = fileKey;
      int i = 0;
      while( i < fileKey.Length ) {
        // Each char keeps only its low 8 bits. After the loop i equals the key length, so for "AB"
        // the bytes at Data[4..6] are 'A', 'B', 0.
        Data[i + 4] = ( byte )FileKey[i++];
      }
      // set the rest of the extra data
      Data[i + 4] = 0x00;

      UpdateChecksum();

      CreateMessageString();
    }

    public GetFileInfo( CommonLibrary.Protocol.IDeviceMessage command )
      : base( command.Data, 0, command.DataLength ) {
      string methodName = "::GetFileInfo";

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, ( int )Debugging.ProtocolMessageEvents.TelvotecProtocolCreated, className + methodName );

      // Byte 1 must hold 0x40, or a FormatException is thrown.
      if( Data[1] != COMMAND )
        throw new FormatException( className + methodName );

      FileKey = string.Empty;
      // The key runs from byte 4, where the builder writes it, up to its terminator.
      for( int i = 4; i < DataLength - 2; ++i ) {
        // Each byte widens to the char with the same code, 0 to 255.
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
