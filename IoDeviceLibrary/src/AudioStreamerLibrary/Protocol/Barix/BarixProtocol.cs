/*
 * Frames text commands for a streaming device and parses its line-based replies. A command string
 * is copied byte by byte into Data with CR and LF appended, and the DataLength setter fixes where
 * the message type and the two terminator bytes sit. When bytes arrive, CreateResponse scans a
 * circular receive buffer for the first LF and wraps that span in a BarixResponse. It then sets
 * Error, Acknowledge and the base WaitingForResponse flag from the reply text. BarixResponse logs
 * what kind of reply it holds and can turn its Message text into an object through XmlSerializer.
 */
using System;              // ArgumentNullException
using System.IO;
using System.Xml.Serialization;  // XmlElement
using System.Collections;      // Hashtable()
using CommonLibrary;           // Debugging

namespace AudioStreamerLibrary.Protocol.Barix
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixCommand : CommonLibrary.Protocol.DeviceCommand
    {
        private const string className = "BarixCommand";

        /// <summary>
        /// Shortest command text createCommand accepts, counted before the two terminator bytes are
        /// added.
        /// </summary>
        public const int MINIMUM_DATA_LENGTH = 3;
        protected const char CARRIAGE_RETURN = '\r';
        protected const char LINE_FEED = '\n';

        protected static string TERMINATION_SEQUENCE = "\r\n";

        protected int IndexOfMessageType { get; set; }
        private int indexOfCarriageReturn;
        private int indexOfLineFeed;

        /// <summary>
        /// Reads and writes the byte at IndexOfMessageType, which the DataLength setter resets to
        /// 0, so this is the first character of the command; the cast to byte keeps only the low 8
        /// bits of a char.
        /// </summary>
        public char MessageType
        {
            get
            {
                return (char)Data[IndexOfMessageType];
            }
            set
            {
                Data[IndexOfMessageType] = (byte)value;
            }
        }
        /// <summary>
        /// Both flags are cleared by every constructor and at the start of each CreateResponse
        /// call, and set again only when a complete reply line is classified.
        /// </summary>
        public bool Error { get; protected set; }
        public bool Acknowledge { get; protected set; }

        public override int DataLength
        {
            get
            {
                return base.DataLength;
            }
            // Recomputes the terminator positions from the new length, so Data has to be sized to
            // match afterwards. Example: a 3-character command gives DataLength 5, so LF is at
            // index 4 and CR at index 3.
            protected set
            {
                base.DataLength = value;
                IndexOfMessageType = 0;
                indexOfLineFeed = base.DataLength - 1;
                indexOfCarriageReturn = indexOfLineFeed - 1;
            }
        }

        /// <summary>
        /// Accesses the byte just before the final LF; only usable once Data has been allocated
        /// with the current DataLength.
        /// </summary>
        protected char CarriageReturn
        {
            get
            {
                return (char)Data[indexOfCarriageReturn];
            }
            set
            {
                Data[indexOfCarriageReturn] = (byte)value;
            }
        }

        protected char LineFeed
        {
            get
            {
                return (char)Data[indexOfLineFeed];
            }
            set
            {
                Data[indexOfLineFeed] = (byte)value;
            }
        }

        /// <summary>
        /// Hides the base Response with a typed view; the as-cast yields null when the stored
        /// response is not a BarixResponse.
        /// </summary>
        public new BarixResponse Response
        {
            get
            {
                return base.Response as BarixResponse;
            }
            protected set
            {
                base.Response = value;
            }
        }

        public BarixCommand(string data)
        {
            string methodId = "::BarixCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Error = false;
            Acknowledge = false;

            createCommand(data);
        }

        /// <summary>
        /// Scans up to dataLength bytes from startIndex for the first LF, wrapping to index 0 at
        /// the end of dataBuffer. On success it stores a BarixResponse covering the bytes through
        /// that LF, updates the status flags and returns the count consumed, including any control
        /// bytes right after the line. If no LF is found it returns 0 and leaves Response
        /// untouched.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodId = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Error = false;
            Acknowledge = false;

            int index = startIndex;
            int numberOfBytesRead = 0;
            // Built only for the trace logged when the line is incomplete.
            string responseString = string.Empty;

            while (numberOfBytesRead < dataLength)
            {
                responseString += ((char)dataBuffer[index]).ToString();
                if (IsEndOfResponseIndex(dataBuffer[index]))
                {
                    numberOfBytesRead++;
                    index++;
                    if (index >= dataBuffer.Length)
                    {
                        index = 0;
                    }
                    // numberOfBytesRead already includes the LF here, so the response spans from
                    // startIndex through the terminator. Example: ACK followed by CR and LF,
                    // starting at index 0, gives a 5-byte response.
                    Response = new BarixResponse(dataBuffer, startIndex, numberOfBytesRead);

                    // An exact ACK is only an acknowledgement, so the command keeps waiting for a
                    // further reply.
                    if (Response.Message == "ACK")
                    {
                        Error = false;
                        Acknowledge = true;
                        base.WaitingForResponse = true;
                    }
                    else if (Response.Message == "ERROR")
                    {
                        Acknowledge = false;
                        Error = true;
                        base.WaitingForResponse = false;
                    }
                    else if ((Response.Message.Length < 20)
                        && (Response.Message.Contains("SEC") || Response.Message.Contains("BYTE")))
                    {
                        // This could be a response to an S2C BUFFER STATUS, S2C BUFFER TIME, or
                        // an S2C GET BYTE, S2C GET BALANCE, S2C GET VOLUME, or S2C GET MUTE command.
                        // In any case, this response will need to be followed up with an EXSTREAMER response.
                        base.WaitingForResponse = true;
                    }
                    else
                    {
                        // Any other reply line ends the wait for this command.
                        base.WaitingForResponse = false;
                    }

                    // Skip control characters, ex. 13 = CR, 10 = LF
                    while (dataBuffer[index] <= 0x1F && numberOfBytesRead < dataLength)
                    {
                        numberOfBytesRead++;
                        index++;
                        if (index >= dataBuffer.Length)
                        {
                            index = 0;
                        }
                    }
                    
                    // The returned count includes the trailing bytes of value 0x1F or less, so
                    // they are reported as consumed; the skip stops once dataLength bytes are
                    // used. Example: A, C, K, CR, LF, CR, LF with dataLength 7 reaches the LF at
                    // count 5, skips two more bytes and returns 7.
                    return numberOfBytesRead;
                }
                numberOfBytesRead++;
                index++;
                if (index >= dataBuffer.Length)
                {
                    index = 0;
                }
            }

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 0x0008,
                className + methodId + ": Incomplete response received: " + responseString);

            // Zero means no complete line was found; Error and Acknowledge stay false and Response
            // keeps its earlier value.
            return 0;
        }

        /// <summary>
        /// Only LF ends a reply; a CR before it stays part of the response bytes.
        /// </summary>
        public override bool IsEndOfResponseIndex(byte responseByte)
        {
            if (responseByte == LINE_FEED)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Allocates no Data, so a derived class has to set DataLength and then Data before the
        /// terminator or MessageType properties are used.
        /// </summary>
        protected BarixCommand()
        {
            string methodId = "::BarixCommand()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Error = false;
            Acknowledge = false;
        }

        /// <summary>
        /// Lays out Data as the command characters followed by CR and LF. Example: the text ABC
        /// gives 5 bytes: A, B, C, CR, LF.
        /// </summary>
        private void createCommand(string data)
        {
            string methodId = "::createCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if (data == null)
            {
                throw new ArgumentNullException("Invalid data");
            }
            if (data.Length < MINIMUM_DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException("Invalid data length: " + data.Length.ToString());
            }

            // DataLength is set before the terminator setters run because it fixes their indices;
            // Data is then sized from it.
            DataLength = data.Length + 2;  // Add for CRLF at end
            Data = new byte[DataLength];
            int index = 0;
            while (index < data.Length)
            {
                Data[index] = (byte)data[index];
                ++index;
            }

            CarriageReturn = CARRIAGE_RETURN;
            LineFeed = LINE_FEED;

            // Message keeps the text without the added CR and LF.
            Message = data;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixResponse : CommonLibrary.Protocol.DeviceMessage
    {
        private const string className = "BarixResponse";

        protected const int MINIMUM_DATA_LENGTH = 3;

        /// <summary>
        /// Builds a new response from another one's length, bytes, text and string flag.
        /// </summary>
        public BarixResponse(BarixResponse response)
        {
            string methodId = "::BarixResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            DataLength = response.DataLength;
            Data = response.Data;
            Message = response.Message;
            IsString = response.IsString;
        }

        public BarixResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string methodId = "::BarixResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);
        }

        /// <summary>
        /// The length check runs only after the base constructor has finished with the buffer, so a
        /// too-short span throws at that point.
        /// </summary>
        public BarixResponse(byte[] dataBuffer, int startIndex, int dataLength)
            : base(dataBuffer, startIndex, dataLength, true)
        {
            string methodId = "::BarixResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if (dataLength < MINIMUM_DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException("Invalid data length: " + dataLength.ToString());
            }

            // Example:
            //      "HTTP/1.0 200 OK\r\nServer: Barix mx2\r\nDate: Wed, 03 June 2015 13:47:22 GMT\r\nContent-Type: text/xml\r\nContent-Length: 47\r\n
            
            //      <?xml version="1.0" encoding="UTF-8" ?>\r\n
            //      <CAPABILITIES><BUFFER /><CONFIG /><DEVICEINFO /></CAPABILITIES>\r\n";

            if (Message == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x0004,
                    className + methodId + ": Response Message is null.");
            }
            else if (Message.Contains("OK"))
            {
                // These substring checks only choose a log line and change no state; since OK is
                // tested first, a reply containing both OK and ERROR is logged as OK.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 0x0008,
                    className + methodId + ": OK response received.");
            }
            else if (Message.Contains("ACK"))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 0x0008,
                    className + methodId + ": ACK response received.");
            }
            else if (Message.Contains("ERROR"))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x0004,
                    className + methodId + ": ERROR response received.");
            }
        }

        /// <summary>
        /// Parses the whole Message text as XML into a new instance of type, which the caller
        /// casts. XmlSerializer throws InvalidOperationException when the text does not fit, and
        /// StringReader throws on a null Message.
        /// </summary>
        protected object DeserializeResponse(Type type)
        {
            string methodId = "::DeserializeResponseBarixResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            XmlSerializer xmlSerializer = new XmlSerializer(type);
            using (StringReader reader = new StringReader(Message))
            {
                return xmlSerializer.Deserialize(reader);
            }
        }
    }
}
