/*
 * Sends the "setio" command with a parameter of the form "DO<output>=<level>", built from the
 * integer values of the two enums, and records the requested output and level. The reply is
 * accepted only when its last comma-separated field is exactly "OK setio"; otherwise the command
 * keeps waiting and returns 0. No values are read back from the reply.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
  internal class SetDigitalOutput : BarixCommand_cmd
  {
    const string className = "SetDigitalOutput";
    const string COMMAND = "setio";
    const string PARAM = "DO";

    /// <summary>
    /// These properties echo the constructor arguments; the reply never changes them.
    /// </summary>
    public BarixCustomFirmwareDigitalOutput OutputNumber { get; private set; }
    public BarixCustomFirmwareDigitalOutputState OutputLevel { get; private set; }

    /// <summary>
    /// If the enum values are 2 and 1, the parameter sent is "DO2=1".
    /// </summary>
    public SetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber, BarixCustomFirmwareDigitalOutputState outputLevel)
      : base(COMMAND, PARAM + ((int)outputNumber).ToString() + "=" + ((int)outputLevel).ToString())
    {
      string funcName = "::SetDigitalOutput";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      this.OutputNumber = outputNumber;
      this.OutputLevel = outputLevel;

      this.Message += " (SetDigitalOutput)";
    }
    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // The base class frames the reply; a value of 0 or less means no complete reply yet and is
      // returned as is.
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
        // An empty message still returns the consumed count.
        return serverResponse;
      }

      string[] data = message.Split(',');
      if (data == null || data.Length == 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: data == null || data.Length <= 0: " + message);
        this.WaitingForResponse = true;
        return 0;
      }

      // The whole reply is checked only through its final field, for example "...,OK setio".
      if (data[data.Length - 1] != "OK " + COMMAND)
      {
        this.WaitingForResponse = true;
        return 0;
      }

      // Returns the byte count from the base class.
      return serverResponse;
    }
  }
}
