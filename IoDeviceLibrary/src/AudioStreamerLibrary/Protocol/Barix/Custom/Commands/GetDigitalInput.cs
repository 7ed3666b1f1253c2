/*
 * Sends the "getio" command with parameter "DI=<n>" for one digital input and reads the input's
 * level from the reply. The comma-separated reply must end with "OK getio", or the command keeps
 * waiting and returns 0. The first field containing "DI" is read in the form DIx=y into
 * InputNumber and InputLevel. Error stays set unless such a field is parsed.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
  internal class GetDigitalInput : BarixCommand_cmd
  {
    const string className = "GetDigitalInput";
    const string COMMAND = "getio";
    const string PARAM = "DI=";

    public BarixCustomFirmwareDigitalInput InputNumber { get; private set; }
    /// <summary>
    /// The level is stored using the output-state enum, cast from the digit after '='.
    /// </summary>
    public BarixCustomFirmwareDigitalOutputState InputLevel { get; private set; }

    public GetDigitalInput(BarixCustomFirmwareDigitalInput inputNumber)
      : base(COMMAND, PARAM + ((int)inputNumber).ToString())
    {
      string funcName = "::GetDigitalInput";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // Holds the requested input until a reply overwrites it with the number parsed from the
      // reply.
      this.InputNumber = inputNumber;

      this.Message += " (GetDigitalInput)";
    }
    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      int serverResponse = base.CreateResponse(dataBuffer, startIndex, dataLength);

      if (serverResponse <= 0)
        return serverResponse;

      if (this.Response == null)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": this.Response == null");
        return 0;
      }

      string message = this.Response.Message;
      if (String.IsNullOrEmpty(message))
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
        return serverResponse;
      }

      string[] data = message.Split(',');
      if (data == null || data.Length == 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: data == null || data.Length <= 0: " + message);
        this.WaitingForResponse = true;
        return 0;
      }

      if (data[data.Length - 1] != "OK " + COMMAND)
      {
        this.WaitingForResponse = true;
        return 0;
      }

      bool ackCmd = false;
      try
      {
        // Error is preset to true and cleared only when a DI field is parsed.
        this.Error = true;
        for (int idx = 0; idx < data.Length; )
        {
          string id = data[idx++];
          // Command echo and status fields are recorded in ackCmd and skipped.
          if (id == "ACK " + COMMAND ||
              id == "SHOW " + COMMAND ||
              id == "OK " + COMMAND)
          {
            ackCmd = true;
            continue;
          }

          if (!id.Contains("DI"))
            continue;

          // DI1=0
          int inputNum = id[2] - '0';
          int inputLevel = id[id.IndexOf('=') + 1] - '0';

          this.InputNumber = (BarixCustomFirmwareDigitalInput)inputNum;
          this.InputLevel = (BarixCustomFirmwareDigitalOutputState)inputLevel;

          this.Error = false;
          break;
        }
      }
      catch (Exception e)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": Response exception: " + e.ToString());
      }

      // Warns only when no DI field was parsed and no echo field was seen before the loop stopped.
      if (this.Error && ackCmd == false)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": Error: " + message);
      }
      return serverResponse;
    }
  }
}
