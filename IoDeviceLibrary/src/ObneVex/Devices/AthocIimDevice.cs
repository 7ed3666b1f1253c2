/*
 * Runs a serial link that receives CAP alert frames, turns them into activate, end and heartbeat
 * events, and writes CAP responses back on the same link. Received bytes reach
 * HandleInerfaceSerialUnsolicitedDataReceived. It builds a SerialFrame keyed by Key, may save the
 * raw bytes to a daily debug folder, consumes them from the serial buffer, and then acts on
 * MsgType. Address and Code text is checked and turned into a routing scheme, zero-based siren
 * ids, and either a message index or the analog source; a rejected message gets an Error reply
 * from SendResponse and raises no event. References and Scope taken from the latest frame are
 * shared state that every later response reuses. Settings start from defaults, are overridden by a
 * stored JSON setting, and persist Enabled, Identifier, Sender and Key through XML and hashtable
 * round trips.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.XML.CAP;
using ObneVex.Protocol.Athoc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
//=============================================================================
namespace ObneVex.Devices
//=============================================================================
{
  //---------------------------------------------------------------------------
  [ComVisible(false)]
  //---------------------------------------------------------------------------
  public class AthocIimDevice : SerialStreamListenerInterfaceDevice
    //---------------------------------------------------------------------------
  {
    //-------------------------------------------------------------------------
    // Constructor
    //-------------------------------------------------------------------------
    public AthocIimDevice(
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::AthocIimDevice";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);
    }
    //-------------------------------------------------------------------------
    // Private Constants
    //-------------------------------------------------------------------------
    private const string className = "AthocIimDevice";
    /// <summary>
    /// Applied by InitializeProperties only when no description has been set yet.
    /// </summary>
    public const string DEFAULT_DESCRIPTION = "AtHoc IIM";      // New in v1.4.4.4
    /// <summary>
    /// Serial defaults that LoadOptionSettings applies before the stored setting can override them:
    /// 115200 baud, 8 data bits, no parity, one stop bit, no handshake.
    /// </summary>
    public const int DEFAULT_BAUD_RATE = 115200;
    public const int DEFAULT_DATA_BITS = 8;
    public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
    public const Parity DEFAULT_PARITY = Parity.None;
    public const StopBits DEFAULT_STOP_BITS = StopBits.One;
    public const int DEFAULT_CONNECT_TIMEOUT = 9000;          // milliseconds
    public const int DEFAULT_SEND_BUFFER_SIZE = 1024;
    /// <summary>
    /// Default Sender on responses, and also the only first address part that incoming alerts act
    /// on; addresses naming any other sender are skipped.
    /// </summary>
    private const string DEFAULT_SENDER = "TELVOTEC";             // New in v1.6.4.0
    /// <summary>
    /// Scope and Status get these values in InitializeProperties and are never saved; Scope is
    /// later replaced by the Scope of each received frame.
    /// </summary>
    private const string DEFAULT_SCOPE = "Private";           // New in v1.6.4.0
    private const string DEFAULT_STATUS = "System";           // New in v1.6.4.0
    private const string DEFAULT_ID_PREFIX = "CAP_TELVOTEC";      // New in v1.7.0.0
    //-------------------------------------------------------------------------
    // Event Delegates
    //-------------------------------------------------------------------------
    public event EventHandler<ActivateAlertEventArgs> ActivateAlert;
    /// <summary>
    /// EndAlert fires on a cancel message and HeartBeat on an alert whose Identifier is "hb".
    /// EndAlert handlers get the References string as sender, and HeartBeat handlers get the
    /// frame's own References field, not this device.
    /// </summary>
    public event EventHandler EndAlert;
    public event EventHandler HeartBeat;
    /// <summary>
    /// Raised only after the frame has actually been written, so it is not raised when the port is
    /// down or the frame is unusable.
    /// </summary>
    public event EventHandler<ResponseSentEventArgs> ResponseSent;  // New in v1.4.2.5
    //-------------------------------------------------------------------------
    // Structures Properties Getters and Setters
    //-------------------------------------------------------------------------
    [XmlElement(XML_Enabled, IsNullable = false)]       // New in v1.7.0.0
    public bool Enabled { get; set; }                   // New in v1.7.0.0
    /// <summary>
    /// Identifier and Sender are saved as the elements "Id" and "Sender". Scope, Status, References
    /// and State are runtime values that XML serialization skips.
    /// </summary>
    [XmlElement(XML_Identifier, IsNullable = false)]    // New in v1.6.4.0
    public string Identifier { get; set; }              // New in v1.6.4.0
    [XmlElement(XML_Sender, IsNullable = false)]        // New in v1.6.4.0
    public string Sender { get; set; }                  // New in v1.6.4.0
    [XmlIgnore]                                         // New in v1.6.4.0
    public string Scope { get; set; }                   // New in v1.6.4.0
    [XmlIgnore]                                         // New in v1.6.4.0
    public string Status { get; set; }                  // New in v1.6.4.0
    /// <summary>
    /// Holds "sender,identifier,sent" from the last frame received and goes into every response, so
    /// each reply points back at the most recent message.
    /// </summary>
    [XmlIgnore]                                         // New in v1.6.4.0
    public string References { get; set; }              // New in v1.6.4.0
    [XmlIgnore]                                         // New in v1.7.0.0
    public string State { get; set; }                   // New in v1.7.0.0
    //-------------------------------------------------------------------------
    // Properties Getters and Setters
    //-------------------------------------------------------------------------
    [XmlElement(XML_Key, IsNullable = false)]           // New in v1.7.0.0
    public string Key { get; set; }                     // New in v1.7.0.0
    //-------------------------------------------------------------------------
    // XML Element Names
    //-------------------------------------------------------------------------
    protected const string XML_Enabled = "On";                // New in v1.7.0.0
    /// <summary>
    /// Element names shared by WriteXml, ParseXml, ToHashtable and FromHashtable; renaming one
    /// stops saved settings under the old name from loading.
    /// </summary>
    protected const string XML_Identifier = "Id";             // New in v1.6.4.0
    protected const string XML_Sender = "Sender";             // New in v1.6.4.0
    protected const string XML_Key = "Key";                   // New in v1.7.0.0
    //-------------------------------------------------------------------------
    // Private Data
    //-------------------------------------------------------------------------
    private bool logDebugDirectory;                     // New in v1.6.7.0
    //-------------------------------------------------------------------------
    public override void LoadOptionSettings(
    )
      //-------------------------------------------------------------------------
    {
      // Order matters: defaults first, then the stored JSON setting, then the Identifier check.
      // Because the check comes last, a stored Identifier is kept and a new one is made only when
      // none was found.
      const string operation = "::LoadOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);
      // http://msdn.microsoft.com/en-us/library/system.io.ports.serialport(v=vs.110).aspx
      //-----------------------------------------------------------------------
      Enabled = false;
      Identifier = string.Empty;
      Sender = DEFAULT_SENDER;
      Key = string.Empty;
      // PortName changes only when the machine reports at least one port, and then takes the first
      // name returned; otherwise it keeps its earlier value.
      string[] ports = SerialPort.GetPortNames();
      if ((ports != null) && (ports.Length != 0))
      {
        PortName = ports[0];
      }
      BaudRate = DEFAULT_BAUD_RATE;
      DataBits = DEFAULT_DATA_BITS;
      Handshake = DEFAULT_HANDSHAKE;
      Parity = DEFAULT_PARITY;
      StopBits = DEFAULT_STOP_BITS;

      // A null or empty stored setting leaves every default above in place.
      if (!string.IsNullOrEmpty(DataManager.Instance.SettingAthocIimDevice))
      {
        ParseJson(DataManager.Instance.SettingAthocIimDevice);
      }

      if (string.IsNullOrEmpty(Identifier))
      {
        // A missing Identifier is created once as "CAP_TELVOTEC|" plus an upper-case GUID, and is
        // written back by WriteXml, so it stays fixed across restarts once saved.
        Identifier = DEFAULT_ID_PREFIX + "|" + Guid.NewGuid().ToString().ToUpper();
      }
    }
    //-------------------------------------------------------------------------
    public void SendResponse(
      AthocMessageType msgType,
      string note = "",
      string specifics = ""
    )
      //-------------------------------------------------------------------------
    {
      // Builds a CAP reply from this device's Identifier, Sender, Status, Scope and References
      // plus the given type and note. It frames the reply with Key, logs the raw bytes, writes
      // them to the port and then raises ResponseSent.
      const string operation = "::SendResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      // Sent is local time to the second with a colon-separated UTC offset from the zzz specifier,
      // such as +01:00.
      Alert response = new Alert()
      {
        Identifier = Identifier,
        Sender = Sender,
        Sent = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"),
        Status = Status,
        MsgType = msgType.ToString(),
        Scope = Scope,
        Note = note,
        References = References,
      };

      // Received frames are decoded with the same ASCII-encoded Key, so requests and replies share
      // one framing key.
      SerialFrame serialFrame = new SerialFrame(response, Encoding.ASCII.GetBytes(Key));
      // Both checks return before logging and writing, so no bytes go out and ResponseSent is not
      // raised.
      if (serialFrame == null)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": serialFrame == null");
        return;
      }
      if (serialFrame.Alert == null)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": serialFrame.Alert == null");
        return;
      }
      try
      {
        // Outgoing bytes are logged through the same path as received data, wrapped as a range
        // from 0 to DataLength. A logging failure is only traced and does not stop the send.
        logDebugInfo(new UnsolicitedDataReceivedEventArgs(serialFrame.Data, 0, serialFrame.DataLength));
      }
      catch (Exception exception)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": " + exception.Message);
      }
      // Logging comes before this check, so a reply is still saved to the debug folder when it
      // can't be sent.
      if (!InterfaceSerial.Connected)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": Serial.Connected == false");
        return;
      }
      // Writes the whole frame, from offset 0 for DataLength bytes.
      InterfaceSerial.Write(serialFrame.Data, 0, serialFrame.DataLength);
      if (ResponseSent != null)
      {
        ResponseSentEventArgs sendEventArgs = new ResponseSentEventArgs(response);
        // Handlers get the same Alert instance that was framed and sent.
        ResponseSent(this, sendEventArgs);
      }
    }
    //-------------------------------------------------------------------------
    public override void WriteXml(
      XmlWriter writer
    )
      //-------------------------------------------------------------------------
    {
      // Writes the four local elements ahead of the base elements. Enabled goes out through
      // bool.ToString as "True" or "False", which bool.Parse in ParseXml reads back.
      const string operation = "::WriteXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);
      WriteString(writer, XML_Enabled, Enabled.ToString());
      WriteString(writer, XML_Identifier, Identifier);
      WriteString(writer, XML_Sender, Sender);
      WriteString(writer, XML_Key, Key);

      base.WriteXml(writer);
    }
    //-------------------------------------------------------------------------
    // Protected Methods
    //-------------------------------------------------------------------------
    protected override void InitializeProperties(
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      // The description is defaulted only when empty, so one set earlier is kept.
      if (string.IsNullOrEmpty(DeviceDescription))
      {
        DeviceDescription = DEFAULT_DESCRIPTION;
      }
      // Base setup runs between the description default and the local setup. LoadOptionSettings at
      // the end then sets this device's serial values over whatever the base set.
      base.InitializeProperties();
      //~~~~

      ReadXmlEndElementName = className;                            // New in v1.6.6.0
      // Makes the first successful debug save trace its folder path, once.
      logDebugDirectory = true;                                     // New in v1.6.7.0
      // These start from defaults here; within this class only Scope and References change later,
      // as frames arrive.
      Scope = DEFAULT_SCOPE;                                        // New in v1.6.4.0
      Status = DEFAULT_STATUS;                                      // New in v1.6.4.0
      References = string.Empty;                                    // New in v1.6.4.0
      LoadOptionSettings();                                         // New in v1.7.0.0
    }
    //-------------------------------------------------------------------------
    // Protected Methods
    //-------------------------------------------------------------------------
    protected override void HandleInerfaceSerialUnsolicitedDataReceived(
      object sender,
      UnsolicitedDataReceivedEventArgs e
    )
      //-------------------------------------------------------------------------
    {
      // Runs after the base handler. Any exception after the frame is consumed is traced rather
      // than thrown, so one bad message doesn't stop reception.
      const string operation = "::HandleInerfaceSerialUnsolicitedDataReceived";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      // Execute the base class first.
      //-----------------------------------------------------------------------
      base.HandleInerfaceSerialUnsolicitedDataReceived(sender, e);
      //~~~~

      SerialFrame serialFrame= null;

      try
      {
        // Length is StopIndex minus StartIndex. If construction throws, the method returns before
        // any bytes are consumed, so they stay buffered and the next receipt retries with more
        // data.
        serialFrame = new SerialFrame(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex, Encoding.ASCII.GetBytes(Key));
      }
      catch (Exception)
      {
        // Frame may not be complete (Enter may not have been typed).
        return;
      }

      try
      {
        // A failure to save the frame is traced and processing goes on.
        logDebugInfo(e);
      }
      catch (Exception exception)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": " + exception.Message);
      }
      // Now consume the received CAP message.
      //-----------------------------------------------------------------------
      InterfaceSerial.ConsumeUnsolicitedData(e.StopIndex - e.StartIndex);
      //~~~~

      try
      {
        // If this is null there's nothing to do but get back to receive more data.
        if (serialFrame == null)
        {
          // The frame's bytes are consumed by now, so each early return below drops the message
          // for good instead of waiting for more data.
          Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
            className + operation + ": serialFrame == null");
          return;
        }
        if (serialFrame.Alert == null)
        {
          Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
            className + operation + ": serialFrame.Alert == null");
          return;
        }
        References = serialFrame.Alert.Sender + "," + serialFrame.Alert.Identifier + "," + serialFrame.Alert.Sent;
        Scope = serialFrame.Alert.Scope;
        // An empty MsgType gets an Error reply. The match below ignores case, so "Cancel" and
        // "ALERT" both match.
        if (string.IsNullOrEmpty(serialFrame.Alert.MsgType))
        {
          SendResponse(AthocMessageType.Error, "Empty MsgType field.", "");
          return;
        }
        switch (serialFrame.Alert.MsgType.ToLower())
        {
          case "cancel":
            {
              // Cancel needs no other field and ends the alert straight away.
              OnEndAlert(References, new EventArgs());
            }
            break;
          case "alert":
            {
              // An alert whose Identifier is "hb", in any case, is a heartbeat and skips all
              // address and code checks.
              if (!(string.IsNullOrEmpty(serialFrame.Alert.Identifier)) && (serialFrame.Alert.Identifier.ToLower().Equals("hb")))
              {
                OnHeartBeat(serialFrame.Alert.References, new EventArgs());
              }
              else
              {
                if (string.IsNullOrEmpty(serialFrame.Alert.Addresses))
                {
                  SendResponse(AthocMessageType.Error, "Empty Addresses field", "");
                  return;
                }
                // Addresses are separated by single spaces; each address must be "sender,type,id",
                // e.g. "TELVOTEC,1,5" for siren 5, or "TELVOTEC,2,0" for all sirens.
                string[] addresses = serialFrame.Alert.Addresses.Split(new char[] { ' ' });
                if ((addresses == null) || (addresses.Length == 0))
                {
                  SendResponse(AthocMessageType.Error, "Invalid Address field: " + serialFrame.Alert.Addresses, "");
                  return;
                }

                // The scheme starts as Anycast. It becomes Unicast on the first type 1 address,
                // Multicast on type 2 with a nonzero id, or Broadcast on group 0; type 1 and type
                // 2 in the same message are rejected, whichever comes first.
                List<int> sirenIds = new List<int>();
                RoutingSchemeType routingScheme = RoutingSchemeType.Anycast;
                string invalidIds = string.Empty;
                foreach (string address in addresses)
                {
                  // Each address must split into exactly three parts, or the whole message is
                  // rejected, even when that address names another sender.
                  string[] values = address.Split(new char[] { ',' });
                  if ((values == null) || (values.Length != 3))
                  {
                    SendResponse(AthocMessageType.Error, "Invalid Address field: " + address, "");
                    return;
                  }
                  // If every address names another sender, the scheme stays Anycast with no ids,
                  // and the check after the loop rejects the message.
                  if (values[0] != DEFAULT_SENDER)
                  {
                    continue;
                  }
                  // Type "1" addresses a single siren; ids are 1-based on the wire and stored
                  // 0-based, e.g. "TELVOTEC,1,5" adds 4.
                  if (values[1] == "1")
                  {
                    if ((routingScheme == RoutingSchemeType.Broadcast) || (routingScheme == RoutingSchemeType.Multicast))
                    {
                      SendResponse(AthocMessageType.Error, "Invalid Address field: can't address both groups and individual sirens.", "");
                      return;
                    }
                    routingScheme = RoutingSchemeType.Unicast;
                    int sirenId = -1;
                    // Ids that don't parse or are below 1 are collected in invalidIds, as "x,0,"
                    // for "x" and "0". They reject the message only when no valid id is left.
                    if ((!int.TryParse(values[2], out sirenId)) || (sirenId < 1))
                    {
                      invalidIds += values[2] + ",";
                    }
                    else
                      sirenIds.Add(sirenId - 1);
                  }
                  else if (values[1] == "2")
                  {
                    if (routingScheme == RoutingSchemeType.Unicast)
                    {
                      SendResponse(AthocMessageType.Error, "Invalid Address field: can't address both groups and individual sirens.", "");
                      return;
                    }
                    // Group 0 means every siren and ends the loop, so later addresses, even
                    // malformed ones, are never checked.
                    if (values[2] == "0")
                    {
                      // Ignore all the other unicast and multicast routing (it would prevail from outside).
                      routingScheme = RoutingSchemeType.Broadcast;
                      break;
                    }
                    // A nonzero group id goes into the same list, also shifted from 1-based to
                    // 0-based, so group 3 is stored as 2.
                    routingScheme = RoutingSchemeType.Multicast;
                    int sirenId = -1;
                    if ((!int.TryParse(values[2], out sirenId)) || (sirenId < 1))
                    {
                      invalidIds += values[2] + ",";
                    }
                    else
                      sirenIds.Add(sirenId - 1);
                  }
                  else
                  {
                    SendResponse(AthocMessageType.Error, "Invalid Address field: " + address, "");
                    return;
                  }
                }
                // Any scheme other than Broadcast needs at least one valid id. The trailing comma
                // is cut from invalidIds, so "x,0," is reported as ": x,0".
                if ((routingScheme != RoutingSchemeType.Broadcast) && (!(sirenIds.Count > 0)))
                {
                  if (!string.IsNullOrEmpty(invalidIds))
                  {
                    invalidIds = ": " + invalidIds.Substring(0, invalidIds.Length - 1);
                  }
                  SendResponse(AthocMessageType.Error, "Invalid Address field" + invalidIds, "");
                  return;
                }

                int messageIndex = -1;
                AthocAudioSourceType audioSource = AthocAudioSourceType.REMOTE_AUDIO_FILE;
                // Only the first Code entry is read. Its second part picks the source: "0" for a
                // stored message, or "1" with any first part for analog audio.
                if ((serialFrame.Alert.Code == null) || (!(serialFrame.Alert.Code.Count > 0)))
                {
                  SendResponse(AthocMessageType.Error, "Empty Code field", "");
                  return;
                }
                if (string.IsNullOrEmpty(serialFrame.Alert.Code[0]))
                {
                  SendResponse(AthocMessageType.Error, "Empty Code field", "");
                  return;
                }
                string[] code = serialFrame.Alert.Code[0].Split(new char[] { ',' });
                if ((code == null) || (code.Length != 2))
                {
                  SendResponse(AthocMessageType.Error, "Invalid Code field: " + serialFrame.Alert.Code[0], "");
                  return;
                }
                //  * Values for "Code" are as follows:
                //  *  "<Audio ID|Audio Name define number>,0"     = Activate a deferent message. Corresponds to message support requirement MM_REQ_500 (see note 2)
                //  *  "0,1"                                        = Activate the same audio message as the current audio resource. Corresponds to message support requirement MM_REQ_505. No change in messaging content. Attention tone is NOT recalled. For example, in AtHoc Alert Now 6.8+, this code would be called if a resource state in Alert Now changed from Critical state to a lower state. This activates the speaker with the previously assigned resource's content, but does not play an attention tone a second time.
                if (code[1] == "0")
                {
                  audioSource = AthocAudioSourceType.REMOTE_AUDIO_FILE;
                  // Message numbers are 1-based on the wire and become 0-based, so "3,0" gives
                  // index 2; zero, negative or non-numeric numbers are rejected.
                  if ((!int.TryParse(code[0], out messageIndex)) || (messageIndex < 1))
                  {
                    SendResponse(AthocMessageType.Error, "Invalid Code field: invalid message number: " + code[0], "");
                    return;
                  }
                  messageIndex--;
                }
                //  *  "0,1" with no MessageId = Activate the same audio message as the current audio resource. Corresponds to message support requirement MM_REQ_505. No change in messaging content. Attention tone is NOT recalled. For example, in AtHoc Alert Now 6.8+, this code would be called if a resource state in Alert Now changed from Critical state to a lower state. This activates the speaker with the previously assigned resource's content, but does not play an attention tone a second time.
                else if (code[1] == "1")
                {
                  // Support from version 1.6 onwards
                  // Lower Left Corner Text = "TELVOTEC" and "Analog Audio"
                  // Found here: serialFrame.Alert.Info[0].Resource[0].ResourceDesc = "Analog Audio".
                  //             serialFrame.Alert.Info[0].Resource[0].ResourceDesc = "TELVOTEC".
                  //             serialFrame.Alert.Info[0].Resource[1].ResourceDesc = "Analog Audio".
                  if (serialFrame.Alert.Info == null || serialFrame.Alert.Info.Length == 0)
                  {
                    // A missing Info, Resource or ResourceDesc level each gets the same error
                    // reply.
                    SendResponse(AthocMessageType.Error, "Invalid Code field: no resourceDesc field.", "");
                    return;
                  }
                  if (serialFrame.Alert.Info[0].Resource == null || serialFrame.Alert.Info[0].Resource.Length == 0)
                  {
                    SendResponse(AthocMessageType.Error, "Invalid Code field: no resourceDesc field.", "");
                    return;
                  }
                  if (string.IsNullOrEmpty(serialFrame.Alert.Info[0].Resource[0].ResourceDesc))
                  {
                    SendResponse(AthocMessageType.Error, "Invalid Code field: no resourceDesc field.", "");
                    return;
                  }
                  // Only the first resource of the first info block is checked, and only "analog
                  // audio", in any case, is accepted.
                  if (serialFrame.Alert.Info[0].Resource[0].ResourceDesc.ToLower() == "analog audio")
                  {
                    audioSource = AthocAudioSourceType.ANALOG_AUDIO_INPUT;
                    // No stored message applies to the analog input, so the index is -1.
                    messageIndex = -1;
                  }
                  else
                  {
                    SendResponse(AthocMessageType.Error, "Invalid resourceDesc field: " +
                      serialFrame.Alert.Info[0].Resource[0].ResourceDesc, "");
                    return;
                  }
                }
                //  Else invalid.
                else
                {
                  SendResponse(AthocMessageType.Error, "Invalid Code field: " + serialFrame.Alert.Code[0], "");
                  return;
                }
                // Handlers get the frame's References field as sender, while the References
                // property keeps the composite built above.
                ActivateAlertEventArgs activateAlertArgs = new ActivateAlertEventArgs(routingScheme, sirenIds, messageIndex, audioSource);
                OnActivateAlert(serialFrame.Alert.References, activateAlertArgs);
              }
            }
            break;
          default:
            {
              // Unknown types get an Error reply instead of being silently dropped.
              SendResponse(AthocMessageType.Error, "Unknown MsgType field: " + serialFrame.Alert.MsgType, "");
            }
            break;
        }
      }
      catch (Exception exception)
      {
        // ToString puts the stack trace into the log along with the message.
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          className + operation + ": " + exception.ToString());
      }
    }
    //-------------------------------------------------------------------------
    protected override void HandleInerfaceSerialResponseTimeout(
      object sender,
      InterfaceTimeoutEventArgs e
    )
      //-------------------------------------------------------------------------
    {
      // A timeout after an outside close is expected and returns quietly; otherwise a warning with
      // the exception message is traced.
      const string operation = "::HandleInerfaceSerialResponseTimeout";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      if (ExternalClose)
      {
        return;
      }

      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_WARNING,
        className + operation + ": CloseConnection: " + e.Exception.Message);

      try
      {
      }
      catch (Exception exception)
      {
        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
          className + operation);
      }
    }
    //-------------------------------------------------------------------------
    protected override void HandleInerfaceSerialMessageSent(
      object sender,
      DeviceMessageEventArgs e
    )
      //-------------------------------------------------------------------------
    {
      // A sent message needs nothing here beyond the trace.
      const string operation = "::HandleInerfaceSerialMessageSent";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);
    }
    //-------------------------------------------------------------------------
    // Protected Methods
    //-------------------------------------------------------------------------
    protected void OnActivateAlert(
      object sender,
      ActivateAlertEventArgs e
    )
      //-------------------------------------------------------------------------
    {
      // These raise methods check for handlers first, so raising with none attached does nothing.
      const string operation = "::OnActivateAlert";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      if (ActivateAlert != null)
      {
        ActivateAlert(sender, e);
      }
    }

    //-------------------------------------------------------------------------
    protected void OnEndAlert(
      object sender,
      EventArgs e
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::OnEndAlert";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      if (EndAlert != null)
      {
        EndAlert(sender, e);
      }
    }
    //-------------------------------------------------------------------------
    protected void OnHeartBeat(
      object sender,
      EventArgs e
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::OnHeartBeat";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      if (HeartBeat != null)
      {
        HeartBeat(sender, e);
      }
    }
    //-------------------------------------------------------------------------
    protected override void ParseXml(
      XmlReader reader
    )
      //-------------------------------------------------------------------------
    {
      // Acts on the current element name and passes unknown names to the base, so shared settings
      // still load. bool.Parse accepts "True" or "False" in any case and throws on anything else,
      // which reaches the caller.
      const string operation = "::ParseXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      string dataString = string.Empty;
      switch (reader.Name)
      {
        case XML_Enabled:
          {
            dataString = GetXmlText(reader);
            Enabled = bool.Parse(dataString);
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_PROGRAM_FLOW,
              className + operation + ": " + reader.Name + dataString);
          }
          break;
        case XML_Identifier:                                    // New in v1.6.4.0
          {
            Identifier = GetXmlText(reader);
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_PROGRAM_FLOW,
              className + operation + ": " + reader.Name + Identifier);
          }
          break;
        case XML_Sender:                                        // New in v1.6.4.0
          {
            Sender = GetXmlText(reader);
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_PROGRAM_FLOW,
              className + operation + ": " + reader.Name + Sender);
          }
          break;
        case XML_Key:                                           // New in v1.7.0.0
          {
            Key = GetXmlText(reader);
            // Unlike the other elements, the trace leaves out Key's value.
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_PROGRAM_FLOW,
              className + operation + ": " + reader.Name);
          }
          break;
        default:
          {
            base.ParseXml(reader);
          }
          break;
      }
    }
    //-------------------------------------------------------------------------
    protected override void ToHashtable(
      Hashtable hashtable
    )
      //-------------------------------------------------------------------------
    {
      // Keys are the XML element names that FromHashtable switches on. Hashtable.Add throws when a
      // key is already present, and the base entries are added after the local ones.
      const string operation = "::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      hashtable.Add(XML_Enabled, Enabled);                // New in v1.7.0.0
      hashtable.Add(XML_Identifier, Identifier);        // New in v1.6.4.0
      hashtable.Add(XML_Sender, Sender);                // New in v1.6.4.0
      hashtable.Add(XML_Key, Key);                      // New in v1.7.0.0
      base.ToHashtable(hashtable);
    }
    //-------------------------------------------------------------------------
    protected override void FromHashtable(
      DictionaryEntry entry
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      // Values must have the types ToHashtable stored, bool for Enabled and string for the rest,
      // or the casts throw.
      string xmlElement = (string)entry.Key;
      switch (xmlElement)
      {
        case XML_Enabled:
          {
            Enabled = (bool)entry.Value;
          }
          break;
        case XML_Identifier:                                     // New in v1.6.4.0
          {
            Identifier = (string)entry.Value;
          }
          break;
        case XML_Sender:                                         // New in v1.6.4.0
          {
            Sender = (string)entry.Value;
          }
          break;
        case XML_Key:
          {
            Key = (string)entry.Value;
          }
          break;
        default:
          {
            base.FromHashtable(entry);
          }
          break;
      }
    }
    //-------------------------------------------------------------------------
    private void logDebugInfo(
      UnsolicitedDataReceivedEventArgs e
    )
      //-------------------------------------------------------------------------
    {
      const string operation = "::logDebugInfo";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_PROGRAM_FLOW,
        className + operation);

      // Files are written only when the trace level includes Information or Verbose.
      if (((Debugging.EventType & SourceLevels.Information) != SourceLevels.Information) &&
          ((Debugging.EventType & SourceLevels.Verbose) != SourceLevels.Verbose))
      {
        return;
      }
      try
      {
        // The folder is the document directory with a trailing backslash, plus a fixed subfolder
        // unless the path already contains that exact lowercase text; an empty setting falls back
        // to "C:".
        string logDebugDir = DataManager.Instance.SettingDefaultDocumentDirectory;
        if (string.IsNullOrEmpty(logDebugDir))
        {
          logDebugDir = "C:";
        }
        else
        {
          // Add the (potentially) missing trailing '\'.
          if (logDebugDir[logDebugDir.Length - 1] != '\\')
          {
            logDebugDir += "\\";
          }
          // Add telvotec directory to path for possible cleanup.
          if (!logDebugDir.Contains("telvotec"))
          {
            logDebugDir += "telvotec\\";
          }
        }
        // One folder per day, e.g. "...\telvotec\AtHoc\20240102", and one file per frame named by
        // time to the millisecond.
        logDebugDir += "AtHoc\\" + DateTime.Now.ToString("yyyyMMdd");
        // The folder is made on demand, and CreateDirectory also makes any missing parent folders.
        if (!Directory.Exists(logDebugDir))
        {
          Directory.CreateDirectory(logDebugDir);
        }
        // The first successful save traces its folder at Critical level; clearing the flag keeps
        // this to once per device.
        if (logDebugDirectory)
        {
          logDebugDirectory = false;
          Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EVENT_INFORMATION,
            className + operation + ": " + logDebugDir);

        }
        // Make a buffer the right size to write to the file
        byte[] bytes = new byte[e.StopIndex - e.StartIndex];
        // Copies only the frame's range out of the receive buffer.
        Buffer.BlockCopy(e.DataBuffer, e.StartIndex, bytes, 0, bytes.Length);
        // Files are named by time of day to the millisecond. Two frames in the same millisecond
        // share a name, and the second replaces the first after a warning.
        string filePath = logDebugDir + "\\" + DateTime.Now.ToString("HHmmss.fff") + ".bin";
        if (File.Exists(filePath))
        {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_WARNING,
            "File already exists, overwriting: " + filePath);

        }
        File.WriteAllBytes(filePath, bytes);
      }
      catch (Exception exception)
      {
        // Any I/O error is traced and swallowed, so a failed save never interrupts frame handling.
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ERROR,
          "Failed to save CAP input to file: " + exception.Message);
      }
    }
  }
}
