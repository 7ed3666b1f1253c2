/*
 * Turns a MaxaBeam command string into the byte frame sent to the device, and wraps replies in
 * MaxaBeamResponse. Both constructors go through createCommand, which fills Data, DataLength, the
 * CR/LF indexes and Message; the CarriageReturn and LineFeed properties depend on those, so they
 * work only after it runs. Subclasses add their letter prefix and set WaitingForResponse after the
 * base constructor; the string-plus-flag constructor decides WaitingForResponse from the first
 * byte instead.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    [ComVisible(false)]
    public class MaxaBeamCommand : DeviceCommand
	{
        static String className = @"MaxaBeamCommand";

        protected const Char CARRIAGE_RETURN = '\r';
        protected const Char LINE_FEED = '\n';
        protected const Int32 MINIMUM_DATA_LENGTH = 0x2;

        protected static String TERMINATION_SEQUENCE = MaxaBeamConstants.TERMINATION_SEQUENCE;

		/// <summary>
		/// Positions of the last two bytes of Data, which createCommand sets to DataLength - 2 and
		/// DataLength - 1.
		/// </summary>
		int IndexOfCarriageReturn;
		int IndexOfLineFeed;

        protected Char CarriageReturn
		{
			get { return ((char)(Data[IndexOfCarriageReturn])); }
			set { Data[IndexOfCarriageReturn] = ((Byte)value); }
		}

        protected Char LineFeed
		{
			get { return ((char)Data[IndexOfLineFeed]); }
			set { Data[IndexOfLineFeed] = ((Byte)value); }
		}

		public MaxaBeamCommand(String data)
		{
			String methodName = "::MaxaBeamCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			createCommand(data);
		}

		public MaxaBeamCommand(String text, Boolean isCustom)
		{
			String methodName = "::MaxaBeamCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			IsUserCommand = isCustom;
			createCommand(text);

			// The leading letter selects the command family: B, Z, G and S expect no reply, while
			// P, W and any unrecognised letter expect one, and an unrecognised letter also logs a
			// warning.
			switch ((Char)(Data[0]))
			{
				case (BeamCommand.BEAM_COMMAND):
					{
						WaitingForResponse = false;
						break;
					}
				case (ZoomCommand.ZOOM_COMMAND):
					{
						WaitingForResponse = false;
						break;
					}
				case (GoToZoomPositionsCommand.GOTO_ZOOM_POSITIONS_COMMAND):
					{
						WaitingForResponse = false;
						break;
					}
				case (StrobeCommand.STROBE_COMMAND):
					{
						WaitingForResponse = false;
						break;
					}
				case (ProgramCommand.PROGRAM_COMMAND):
					{
						WaitingForResponse = true;
						break;
					}
				case (WriteFeedbackCommand.WRITE_FEEDBACK):
					{
						WaitingForResponse = true;
						break;
					}
				default:
					{
						WaitingForResponse = true;
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.STATE_NOT_EXPECTED_S, className + methodName
							+ @": unknown command: " + Message);
						break;
					}
			}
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
					// A read that produced bytes replaces Response with a MaxaBeamResponse built
					// from it; subclasses wrap this result again.
					Response = new MaxaBeamResponse(Response);
				}
			}
			catch (Exception exc)
			{
				// A failed read leaves the command marked as still awaiting a reply before the
				// exception propagates.
				WaitingForResponse = true;

				throw exc;
			}

			return nBytesRead;
		}

		public override bool IsEndOfResponseIndex(Byte responseByte)
		{
			String methodName = "::IsEndOfResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			// Only the line feed byte ends a response, so a CR on its own does not end it.
			if (responseByte == LINE_FEED)
			{
				return true;
			}

			return false;
		}

		protected override void InitializeProperties()
		{
			String methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			base.InitializeProperties();

			IsString = true;
		}

		private void createCommand(String data)
		{
			String methodName = "::createCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			if (data == null)
			{
				throw new ArgumentNullException(@"Invalid data");
			}
			else if (data.Length < MINIMUM_DATA_LENGTH)
			{
				throw new ArgumentOutOfRangeException(@"Invalid data length: " + data.Length.ToString());
			}

			// Room for CR and LF is added unless the string already ends with them; "BL" gives
			// DataLength 4 with bytes B, L, CR, LF.
			if (!data.EndsWith(CARRIAGE_RETURN.ToString() + LINE_FEED.ToString()))
			{
				DataLength = data.Length + 2;
			}
			else
			{
				DataLength = data.Length;
			}

			IndexOfLineFeed = DataLength - 1;
			IndexOfCarriageReturn = IndexOfLineFeed - 1;

			Data = new Byte[DataLength];

			for (Int32 ndx = 0; ndx < data.Length; ndx++)
			{
				Data[ndx] = (Byte)data[ndx];
			}

			// Written after the copy so the tail is CR LF in both cases; when the input already
			// ended with CR LF, these overwrite identical bytes.
			CarriageReturn = CARRIAGE_RETURN;
			LineFeed = LINE_FEED;

			Message = data;
			// Message is normalised apart from Data: an ending of real CR LF is cut at the first
			// CR LF in the string and replaced by TERMINATION_SEQUENCE, and otherwise that
			// sequence is appended unless it is already present.
			if (Message.EndsWith(TERMINATION_SEQUENCE))
			{
				// do nothing
			}
			else if (Message.EndsWith(CARRIAGE_RETURN.ToString() + LINE_FEED.ToString()))
			{
				Message = Message.Substring(0, Message.IndexOf(CARRIAGE_RETURN.ToString() + LINE_FEED.ToString())) + TERMINATION_SEQUENCE;
			}
			else
			{
				Message += TERMINATION_SEQUENCE;
			}
		}
	}
}
