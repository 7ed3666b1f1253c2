using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Play Tone" command message.
  /// </summary>
  [ComVisible(false)]
  public class PlayTone : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 54 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "PlayTone";

    /// <summary>
    /// Command code for "Play Tone" response message.
    /// </summary>
    private const byte COMMAND = 54;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the PlayTone class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public PlayTone(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 54.
      string HEADER = "::PlayTone";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the PlayTone class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public PlayTone(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::PlayTone";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
