using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Stop Playback" command message.
  /// </summary>
  [ComVisible(false)]
  public class StopPlayback : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 52 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "StopPlayback";

    /// <summary>
    /// Command code for "Stop Playback" response message.
    /// </summary>
    private const byte COMMAND = 52;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the StopPlayback class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public StopPlayback(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 52.
      string HEADER = "::StopPlayback";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the StopPlayback class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public StopPlayback(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::StopPlayback";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
