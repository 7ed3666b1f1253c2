using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Set Pause State" command message.
  /// </summary>
  [ComVisible(false)]
  public class SetPauseState : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 53 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "SetPauseState";

    /// <summary>
    /// Command code for "Set Pause State" response message.
    /// </summary>
    private const byte COMMAND = 53;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the SetPauseState class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public SetPauseState(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 53.
      string HEADER = "::SetPauseState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the SetPauseState class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public SetPauseState(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::SetPauseState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
