using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Play Audio File By Name" command message.
  /// </summary>
  [ComVisible(false)]
  public class PlayAudioFileByName : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 50 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "PlayAudioFileByName";

    /// <summary>
    /// Command code for "Play Audio File By Name" response message.
    /// </summary>
    private const byte COMMAND = 50;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the PlayAudioFileByName class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public PlayAudioFileByName(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 50.
      string HEADER = "::PlayAudioFileByName";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the PlayAudioFileByName class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public PlayAudioFileByName(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::PlayAudioFileByName";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
