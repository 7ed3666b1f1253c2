/*
 * Carries the CAP reply that AthocIimDevice has just written to the serial link to the handlers of
 * its ResponseSent event. The constructor traces the call and stores the reference, and the
 * private setter keeps it from being replaced afterwards. Handlers see the same Alert instance the
 * device framed and sent, not a separate copy.
 */
using CommonLibrary;
using CommonLibrary.Protocol.XML.CAP;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
//=============================================================================
namespace ObneVex.Devices
//=============================================================================
{
  //-------------------------------------------------------------------------
  [ComVisible(false)]
  //-------------------------------------------------------------------------
  public class ResponseSentEventArgs : EventArgs
  //-------------------------------------------------------------------------
  {
    //-------------------------------------------------------------------------
    // Constructor
    //-------------------------------------------------------------------------
    public ResponseSentEventArgs(
      Alert alert
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::ResponseSentEventArgs";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);
      Alert = alert;
    }
    //-------------------------------------------------------------------------
    // Properties Setters and Getters
    //-------------------------------------------------------------------------
    private const string className = "ResponseSentEventArgs";
    /// <summary>
    /// Holds the reply's Sent time, MsgType, Note and References as SendResponse filled them in.
    /// </summary>
    public Alert Alert { get; private set; }
  }
}
