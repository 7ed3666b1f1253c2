/*
 * Builds 'P' programming commands from a code table indexed by ProgramCommandType, so
 * RestoreFactorySettings gives "PRFS", and turns each read that returns bytes into a
 * ProgramResponse.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class ProgramCommand : MaxaBeamCommand
	{
		String className = @"ProgramCommand";

        public const Char PROGRAM_COMMAND = 'P';

		public enum ProgramCommandType
		{
			ZoomInOverridingStoredSpotLimit = 0,
			ZoomOutOverridingStoredSpotLimit = 1,
			ZoomStop = 2,
			StoreZoomInMaximum = 3,
			StoreZoomOutMaximum = 4,
			StoreInitialPosition = 5,
			RestoreFactorySettings = 6
		};

		public static String[] ProgramCommands = new String[] {
				"ZI", "ZO", "ZS", "ZIM", "ZOM", "ZIP", "RFS"
			};

		/// <summary>
		/// Unlike the beam, zoom, go-to and strobe commands, this constructor leaves
		/// WaitingForResponse as the base classes set it.
		/// </summary>
		public ProgramCommand(ProgramCommandType command)
			: base(PROGRAM_COMMAND + ProgramCommands[(Int32)command])
		{
			String methodName = "::ProgramCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			Int32 nBytesRead = 0;

			try
			{
				nBytesRead = base.CreateResponse(dataBuffer, startIndex, dataLength);

				if (nBytesRead > 0)
				{
					// Wraps the MaxaBeamResponse that the base CreateResponse already made; when
					// no bytes are read, Response is left as it was.
					Response = new ProgramResponse(Response);
				}
			}
			catch (Exception exc)
			{
				WaitingForResponse = true;

				throw exc;
			}

			return nBytesRead;
		}
	}
}
