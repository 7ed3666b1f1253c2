using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Set Mute State" command message.
  /// </summary>
  [ComVisible(false)]
  public class SetMuteState : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 49 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "SetMuteState";

    /// <summary>
    /// Command code for "Set Mute State" response message.
    /// </summary>
    private const byte COMMAND = 49;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the SetMuteState class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public SetMuteState(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 49.
      string HEADER = "::SetMuteState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the SetMuteState class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public SetMuteState(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::SetMuteState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
