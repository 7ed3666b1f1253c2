using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Set Volume" command message.
  /// </summary>
  [ComVisible(false)]
  public class SetVolume : ExtendedAcknowledgeResponse
  {
    #region Constants

    /// <summary>
    /// This class adds no fields; it fixes the command code to 48 on an extended acknowledge
    /// response.
    /// </summary>
    private const string className = "SetVolume";

    /// <summary>
    /// Command code for "Set Volume" response message.
    /// </summary>
    private const byte COMMAND = 48;

    #endregion Constants

    #region Construction

    /// <summary>
    /// Initializes a new instance of the SetVolume class by copying from a base MassNotificationResponse.
    /// </summary>
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    public SetVolume(MassNotificationResponse response)
      : base(response, COMMAND)
    {
      // Wraps a received response under command code 48.
      string HEADER = "::SetVolume";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    /// <summary>
    /// Initializes a new instance of the SetVolume class.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    public SetVolume(StatusType status)
      : base(COMMAND, status)
    {
      // Builds the reply from the status object given.
      string HEADER = "::SetVolume";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + HEADER);
    }

    #endregion Construction
  }
}
