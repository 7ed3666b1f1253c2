using System;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Barix.Responses;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// The base command for Baionet devices.
    /// Contains the command in the <b>Command</b> property
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarionetCommand : BarixCommand
    {
        private const string className = "BarionetCommand";
        /// <summary>
        /// Replies this short are rejected even when they end in a line terminator.
        /// </summary>
        private const int MINIMUM_BARIONET_DATA_LENGTH = 8;

        /// <summary>
        /// The command name
        /// </summary>
        public string Command { get; protected set; }

        /// <summary>
        /// Constructs a Barionet command with the required message
        /// </summary>
        /// <param name="data">The required command message</param>
        public BarionetCommand(string data)
            : base(data)
        {
            string methodName = "::BarionetCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = string.Empty;
        }

        /// <summary>
        /// Constructs a Barionet command from a data buffer; the first comma separated value is taken as the command name
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="dataLength"></param>
        public BarionetCommand(byte[] dataBuffer, int startIndex, int dataLength)
            : base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::BarionetCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = string.Empty;

            if (string.IsNullOrEmpty(this.Message))
            {
                return;
            }

            string[] dataValue = this.Message.Split(',');
            if (dataValue == null || dataValue.Length <= 0)
            {
                return;
            }

            this.Command = dataValue[0];
        }

        /// <summary>
        /// Constructs a <b>BarionetCommand</b> the command must be accepted by the device. The device returns <b>ackn</b> or <b>cmderr</b>.
        /// </summary>
        /// <param name="message">The command to send</param>
        public BarionetCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::BarionetCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            BarionetCommand command = message as BarionetCommand;
            if (command == null)
            {
                this.Command = string.Empty;
            }
            else
            {
                this.Command = command.Command;
            }
        }

        /// <summary>
        /// Creates the response received for this command
        /// </summary>
        /// <param name="dataBuffer">The byte buffer containing the response</param>
        /// <param name="startIndex">The start index for reading the buffer</param>
        /// <param name="dataLength">The length of the response in the buffer</param>
        /// <returns>returns the length of the data read, 0 if no complete response is available in the buffer</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            // Collects ASCII bytes up to a terminator and wraps them in a BarionetResponse.
            // Returns the bytes consumed, or 0 when no usable line is found within dataLength.
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Error = false;
            this.Acknowledge = false;

            //Barionet command responses are always ascii
            int index = startIndex;
            int numBytes = 0;
            string barionetResponse = string.Empty;

            string debugResponse = string.Empty;

            //look for \r or \n
            while (numBytes < dataLength)
            {
                // The index wraps to 0 at the end of dataBuffer, so the buffer is read as a ring.
                // numBytes bounds the read, not the array end.
                byte value = dataBuffer[index++];

                numBytes++;
                if (index >= dataBuffer.Length)
                {
                    index = 0;
                }

                debugResponse += ((char)value).ToString();

                //characters below 13 are control characters - ignore them
                if (value >= 13)
                {
                    barionetResponse += ((char)value).ToString();
                }

                if (!IsEndOfResponseIndex(value))
                {
                    continue;
                }

                //IsEndOfResponseIndex(value) == true
                if (string.IsNullOrEmpty(barionetResponse))
                {
                    // An empty line is skipped; its bytes still count against dataLength.
                    barionetResponse = string.Empty; //restart
                    continue;
                }

                // A line of 8 characters or fewer is dropped and the scan resumes with an empty
                // message.
                if (barionetResponse.Length <= 8)
                {
                    barionetResponse = string.Empty; //restart
                    continue;
                }

                try
                {
                    //ascii to byte array
                    var responseMessage = new byte[barionetResponse.Length];
                    for (int i = 0; i < responseMessage.Length; i++)
                    {
                        // Each character is cast straight to a byte; the characters all came from
                        // single bytes, so nothing is lost.
                        responseMessage[i] = (byte)barionetResponse[i];
                    }
                    // Only traces a mismatch between the line length and dataLength; parsing goes
                    // on regardless.
                    if (responseMessage.Length != dataLength)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 16, className + methodName + ": response: " + barionetResponse + ": debugString: " + debugResponse);
                    }
                    barionetResponse = string.Empty;
                    this.Response = new BarionetResponse(responseMessage, 0, responseMessage.Length);
                }
                catch (Exception exception)
                {
                    this.Response = null;
                    throw exception;
                }

                if (this.Response == null || this.Response.DataLength < MINIMUM_BARIONET_DATA_LENGTH || string.IsNullOrEmpty(this.Response.Message))
                {
                    this.Error = false;
                    this.Acknowledge = false;
                    this.WaitingForResponse = true;
                    return 0;
                }

                string value1 = this.Response.Message;

                string[] dataValue = value1.Split(',');
                if (dataValue == null || dataValue.Length <= 0)
                {
                    this.WaitingForResponse = true;
                    return 0;
                }

                // "cmderr" anywhere in the line, not only in the first field, marks the command as
                // failed.
                if (value1.Contains("cmderr"))
                {
                    this.Error = true;
                    this.Acknowledge = false;
                    this.WaitingForResponse = false;
                }
                else
                {
                    //barionet success response for iovalues command: "iovalues,104,0,102,0,109,0,505,4095 ,508,4095
                    this.Error = false;
                    this.Acknowledge = false;
                    this.WaitingForResponse = false;

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": response received: " + value1);
                }

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": response received: raw data: " + debugResponse + ", message: " + value1);

                // Both branches above clear WaitingForResponse, so the first accepted line returns
                // here.
                if (!this.WaitingForResponse)
                {
                    return numBytes;
                }
            }
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": " + debugResponse);
            return 0;
        }
    }
}
