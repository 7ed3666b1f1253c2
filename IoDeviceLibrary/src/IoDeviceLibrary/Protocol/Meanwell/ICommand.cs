/*
 * Sends the one-character 'I' query and turns the reply that the MeanwellCommand base extracts
 * into an IResponse; the command counts as pending from construction.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
	internal class ICommand : MeanwellCommand
	{
		private const string className = "ICommand";

		public new const char I_COMMAND = 'I';

		public ICommand() : base(I_COMMAND.ToString())
		{
			string method = "::ICommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			WaitingForResponse = true;
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string method = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			int bytesProcessed = 0;
			try
			{
				// Only a positive byte count is treated as a complete reply; zero leaves Response
				// unwrapped and the command still waiting.
				bytesProcessed = base.CreateResponse(dataBuffer, startIndex, dataLength); 
				if (bytesProcessed > 0)
				{
					Response = new IResponse(Response);
				}				
			}
			catch(Exception ex)
			{ 
				// A failed parse re-arms the wait before the exception goes on to the caller.
				WaitingForResponse = true;
				throw ex;
			}

			return bytesProcessed;
		}
	}
}
