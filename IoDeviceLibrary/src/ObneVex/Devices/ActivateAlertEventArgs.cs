/*
 * Carries one decoded request to start an alert from the serial device handler to the handlers of
 * its ActivateAlert event. The constructor stores the routing scheme, the zero-based target ids,
 * the message index and the audio source. The setters are private, so the values can't be replaced
 * after construction. TargetIds holds the very list the caller passed, so later changes to that
 * list show through here.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
//=============================================================================
namespace ObneVex.Devices
//=============================================================================
{
  //---------------------------------------------------------------------------
  [ComVisible(false)]
  //---------------------------------------------------------------------------
  public class ActivateAlertEventArgs : EventArgs
  //---------------------------------------------------------------------------
  {
    //-------------------------------------------------------------------------
    // Constructor
    //-------------------------------------------------------------------------
    public ActivateAlertEventArgs(
      RoutingSchemeType routingScheme,
      List<int> targetIds,
      int messageId,
      AthocAudioSourceType audioSource = AthocAudioSourceType.REMOTE_AUDIO_FILE
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::ActivateAlertEventArgs";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      RoutingScheme = routingScheme;                                    // New in v1.7.0.0
      TargetIds = targetIds;                                            // New in v1.7.0.0
      MessageId = messageId;
      // AudioSource falls back to REMOTE_AUDIO_FILE when the caller leaves it out.
      AudioSource = audioSource;
    }
    //-------------------------------------------------------------------------
    // Properties Setters and Getters
    //-------------------------------------------------------------------------
    private const string className = "ActivateAlertEventArgs";
    public AthocAudioSourceType AudioSource { get; private set; }
    /// <summary>
    /// Zero-based as built by AthocIimDevice, so Code "3,0" gives 2; it is -1 when the analog audio
    /// input is chosen.
    /// </summary>
    public int MessageId { get; private set; }
    public RoutingSchemeType RoutingScheme { get; private set; }      // New in v1.7.0.0
    /// <summary>
    /// May be empty under Broadcast, because group 0 ends address parsing whatever ids came before
    /// it.
    /// </summary>
    public List<int> TargetIds { get; private set; }                  // New in v1.7.0.0
  }
}
