/*
 * Sends the "reset" command and accepts the framed reply only when its last comma-separated field
 * is exactly "OK reset". Otherwise the command keeps waiting and returns 0.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
  internal class Reset : BarixCommand_cmd
  {
    const string className = "Reset";
    const string COMMAND = "reset";

    public Reset()
      : base(COMMAND)
    {
      string funcName = "::Reset";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      this.Message += " (Reset)";
    }
    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // The base class frames the reply; a value of 0 or less means no complete reply yet and is
      // passed on unchanged.
      int serverResponse = base.CreateResponse(dataBuffer, startIndex, dataLength);

      if (serverResponse <= 0)
        return serverResponse;

      if (this.Response == null)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": this.Response == null");
        // No parsed reply: report nothing consumed.
        return 0;
      }

      string message = this.Response.Message;
      if (String.IsNullOrEmpty(message))
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
        // An empty message is still counted as consumed.
        return serverResponse;
      }

      string[] data = message.Split(',');
      if (data == null || data.Length == 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)Debugging.TraceEventId.WARNING, className + funcName + ": unknown message format: data == null || data.Length <= 0: " + message);
        this.WaitingForResponse = true;
        return 0;
      }

      // For example, "ACK reset,OK reset" passes, while a reply ending in anything else keeps the
      // command waiting.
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
