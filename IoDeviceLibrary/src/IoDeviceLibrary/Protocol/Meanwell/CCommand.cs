using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
	internal class CCommand : MeanwellCommand
	{
		private const string className = "CCommand";

		public new const char C_COMMAND = 'C';

		/// <summary>
		/// Flags are appended to the letter, so "1" sends "C1", and the default sends only "C".
		/// </summary>
		public CCommand(string flags = "") : base(C_COMMAND + flags)
		{
			string method = "::CCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			WaitingForResponse = true;
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string method = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			// Scans for the first byte equal to 'C' and answers with that one byte. Earlier bytes
			// are skipped and counted as consumed. No match or empty input returns 0
			// and leaves the command waiting.
			if (dataLength < 1) return 0;

			int index = startIndex;
			int endIndex = startIndex + dataLength;
			while (index < endIndex)
			{
				if (dataBuffer[index] == C_COMMAND)
				{
					Response = new DeviceMessage(dataBuffer, index, 1);
					WaitingForResponse = false; 
					return index - startIndex + 1;
				}
				index++;
			}

			return 0; 
		}
	}
}
