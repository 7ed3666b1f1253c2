/*
 * Builds and parses the Barionet "getio" request, which asks the device for the state of one
 * numbered IO. The string constructor sends "getio,<io>", while the IDeviceMessage constructor
 * copies another GetIo or reads the IO number out of a generic message. CreateResponse lets the
 * base class cut successive lines out of the receive buffer and skips "statechange" lines and
 * lines without "state". It then fills IoNumber and IoState from a three-field reply such as
 * "state,100,1". Both values start at -1 and keep it until a reply or message supplies them.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// getio<br />
    /// <br />Parameter 3:<br />Type=INTEGER<br />Min=1<br />Max=509<br />Notes=Number of the IO to read
    /// <para />
    /// ANSWER: state,Num,State<br />
    /// Example:<br /> state,100,0<br />
    /// <br />Num=Number of the I/O (100..)<br />
    /// State=0..Low; 1..High; an A/D value is returned for analog input channels
    /// <para />
    /// Reads the state of a specified IO.<br />
    /// Numbering is as follows:<br />
    /// 001..099=relays<br />
    /// 101..199=digital outputs<br />
    /// 201..299=digital inputs<br />
    /// 301..349=analog outputs<br />
    /// 401..449=IR outputs<br />
    /// 501..509=analog inputs<br />
    /// 601..609=temperature inputs<br />
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
	public class GetIo : BarionetCommand
	{
        private const string className = "Getio";
        public const string COMMAND = "getio";

        /// <summary>
        /// Taken from the second reply field; -1 means nothing has supplied it yet.
        /// </summary>
        public int IoNumber { get; protected set; }

        /// <summary>
        /// Raw value of the third reply field, such as 0 or 1 for digital IO or an A/D reading for
        /// an analog input; -1 until parsed.
        /// </summary>
        public int IoState { get; protected set; }

        public GetIo(string io)
            :base(COMMAND + "," + io)
		{
            string methodName = "::Getio";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = COMMAND;
            this.IoNumber = -1;
            this.IoState = -1;
		}

		public GetIo(IDeviceMessage message)
			:base (message)
		{
            string methodName = "::Getio(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // A GetIo source is copied field by field; any other message only yields an IO number,
            // and IoState stays -1.
            GetIo command = message as GetIo;
            if (command == null)
            {
                this.IoNumber = -1;
                this.IoState = -1;

                if (string.IsNullOrEmpty(message.Message))
                {
                    return;
                }

                // For message text "getio,201" the second field gives IoNumber 201; a non-numeric
                // field is traced and leaves -1.
                string[] data = message.Message.Split(',');
                if (data != null && data.Length > 1)
                {
                    try
                    {
                        this.IoNumber = int.Parse(data[1]);
                    }
                    catch (Exception exception)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + exception.Message);
                    }
                }
            }
            else
            {
                this.Command = command.Command;
                this.IoNumber = command.IoNumber;
                this.IoState = command.IoState;
            }
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            int responseLength = 0;
            int numBytes = 0;
            // Set once a line has been skipped; from then on, a reply that parses is still
            // returned with length 0.
            bool findNext = false;

            //check if data buffer contains the whole message
            while (numBytes < dataLength)
            {
                // Each pass starts where the previous line ended and offers only the remaining
                // bytes. The base returns the bytes it consumed through the end of the first
                // complete line longer than eight characters, or 0 otherwise.
                responseLength = base.CreateResponse(dataBuffer, startIndex + numBytes, dataLength - numBytes);
                numBytes += responseLength;
                if (responseLength > 0)
                {
                    if (this.Response == null)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": this.Response == null");
                        return 0;
                    }

                    string value = this.Response.Message;

                    if (string.IsNullOrEmpty(value))
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + value);
                        return 0;
                    }

                    string[] data = value.Split(',');

                    // A reply that does not split into exactly three fields stops the scan with 0.
                    // Even a statechange line with a different field count ends the scan here
                    // rather than being skipped.
                    if (data == null || data.Length != 3)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": unknown message format: data == null || data.Length != 3: " + value);
                        this.WaitingForResponse = true;
                        return 0;
                    }

                    if (string.IsNullOrEmpty(data[0]))
                    {
                        this.WaitingForResponse = true;
                        this.Response = null;
                        return 0;
                    }

                    // Unsolicited change notices are dropped and the loop moves on to the next
                    // line. If that line is not complete yet, the base returns 0, and that 0 is
                    // what this method returns.
                    if(data[0].Contains("statechange")) //IgnoreResponse 
                    {
                        this.WaitingForResponse = true;
                        this.Response = null;
                        findNext = true;
                        continue;
                    }

                    if(!data[0].Contains("state"))
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": state not found: " + value);
                        this.WaitingForResponse = true;
                        findNext = true;
                        continue;
                    }

                    // A first field that only contains "state", such as "xstate", is logged as raw
                    // hex but is still parsed as a reply.
                    if(data[0] != "state")
                    {
                        string values = string.Empty;
                        for (int i = startIndex; i < (startIndex + responseLength); i++)
                        {
                            values += dataBuffer[i].ToString("X02");
                        }
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": state message error: " + values);
                    }

                    if (findNext == true)
                    {
                        responseLength = 0;
                    }

                    try
                    {
                        this.Error = false;
                        // Cleared before parsing, so a reply with non-numeric fields still ends
                        // the wait; IoNumber keeps its new value if only the state field fails.
                        this.WaitingForResponse = false;

                        this.IoNumber = int.Parse(data[1]);
                        this.IoState = int.Parse(data[2]);
                    }
                    catch (Exception exception)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": Response exception: " + exception.ToString());
                    }

                    break;
                }
                else //responseLength <= 0
                {
                    //buffer is not the whole message, return the current message
                    break;
                }
            }
            // Only the length of the last line handled is returned, not numBytes; with findNext
            // set it is 0.
            return responseLength;
		}
	}
}
