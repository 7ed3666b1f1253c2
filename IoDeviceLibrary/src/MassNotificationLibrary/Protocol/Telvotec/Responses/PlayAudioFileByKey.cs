using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Play Audio File By Key" command message.
  /// </summary>
  [ComVisible(false)]
  public class PlayAudioFileByKey : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 51 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "PlayAudioFileByKey";

    /// <summary>
    /// Command code for "Play Audio File By Key" response message.
    /// </summary>
    private const byte COMMAND = 51;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the PlayAudioFileByKey class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public PlayAudioFileByKey(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 51.
      string HEADER = "::PlayAudioFileByKey";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the PlayAudioFileByKey class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public PlayAudioFileByKey(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::PlayAudioFileByKey";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
