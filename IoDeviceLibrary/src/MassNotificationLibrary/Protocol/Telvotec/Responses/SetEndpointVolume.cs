using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Set Endpoint Volume" command message.
  /// </summary>
  [ComVisible(false)]
  public class SetEndpointVolume : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 58 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "SetEndpointVolume";

    /// <summary>
    /// Command code for "Set Endpoint Volume" response message.
    /// </summary>
    private const byte COMMAND = 58;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the SetEndpointVolume class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public SetEndpointVolume(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 58.
      string HEADER = "::SetEndpointVolume";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the SetEndpointVolume class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public SetEndpointVolume(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::SetEndpointVolume";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
