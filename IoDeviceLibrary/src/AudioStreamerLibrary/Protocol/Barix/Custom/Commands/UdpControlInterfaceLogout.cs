/*
 * Sends a single carriage return (0x0D) through BarixCustomCommand, starts out not waiting for a
 * reply, and leaves reply handling to the base class.
 */
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
  internal class UdpControlInterfaceLogout : BarixCustomCommand
  {
    const string className = "UdpControlInterfaceLogout";

    public UdpControlInterfaceLogout()
      : base("\x0D")
    {
      string funcName = "::UdpControlInterfaceLogout";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      // Cleared at construction, so the command does not expect an answer.
      this.WaitingForResponse = false;
    }

    public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    {
      string funcName = "::CreateResponse";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Debugging.TraceEventId.FUNCTION_ENTRY, className + funcName);

      return base.CreateResponse(dataBuffer, startIndex, dataLength);
    }
  }
}
