using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;


namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// This is a general command to and response from that device. All specific commands, 
    /// not those that are user entry only for testing purposes, ending in &amp; or ?
    /// will inherit from this class.
    /// </summary>
    [ComVisible(false)]
    public class PriletraSystemsCommand : DeviceCommand
    {
        #region  constants
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "PriletraSystemsCommand";

        /// <summary>
        /// The character that terminates every command and response
        /// </summary>
        public const char CARRIAGE_RETURN = '\r';

        // The command structure definitions
        /// <summary>
        /// The first character in any command from this class.
        /// </summary>
        public const char COMMAND_START = '$';

        /// <summary>
        /// The character after the command character
        /// </summary>
        public const char COMMAND_SPACE = ' ';

        /// <summary>
        /// The length of a PriletraSystems Command. COMMAND_START + command + COMMAND_SPACE + data + CARRIAGE_RETURN
        /// </summary>
        public const Int32 MESSAGE_LENGTH = 5;
        #endregion  // constants


        #region constructor/destructor
        /// <summary>
        /// Constructor to convert a string
        /// </summary>
        /// <param name="command">The command</param>
        public PriletraSystemsCommand(char command)
        {
            String functionName = "::PriletraSystemsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            createCommand(command);
        } // end constructor


        
        /// <summary>
        /// Constructor to convert a string
        /// </summary>
        /// <param name="command">The command to the control firmware.</param>
        /// <param name="data">The data associated with the command.</param>
        public PriletraSystemsCommand(Char command, Byte data)
        {
            String functionName = "::PriletraSystemsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            createCommand(command, data);
        }




        /// <summary>
        /// Constructor used to test error processing, allows user to enter erroneous strings
        /// </summary>
        /// <param name="text">The string entered by the user.</param>
        /// <param name="isUserCommand">Indicates that this is a command entered by the user to test
        /// error handling and processing.</param>
        public PriletraSystemsCommand(String text, Boolean isUserCommand)
        {
            String functionName = "::PriletraSystemsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            IsUserCommand = isUserCommand;
            // A final CR is added when it is missing, so "$L 1" becomes "$L 1\r" with length 5. An
            // empty string throws here.
            if (text[text.Length - 1] != CARRIAGE_RETURN)
            {
                text += "\r";
            }

            DataLength = text.Length;
            Data = new byte[DataLength];
            int i = 0;
            while (i < DataLength)
            {
                Data[i] = (byte)text[i];
                // Printable bytes are copied as they are; control bytes are written as escapes so
                // that the traced Message stays readable.
                if (Data[i] > 31)
                {
                    Message += ((char)Data[i]).ToString();
                }
                else
                {
                    switch (Data[i])
                    {
                        case (Byte)CARRIAGE_RETURN:
                            Message += "\\r";
                            break;

                        case 10:
                            Message += "\\n";
                            break;

                        default:
                            Message += "\\.";
                            break;
                    } // end switch
                }
                i++;
            }
            // All checks run only after Data and Message are built, so the message can be logged
            // even when it is rejected. Longer than 5 bytes throws.
            if (DataLength > MESSAGE_LENGTH)
            {
                throw new ArgumentException(className + functionName + ": Message too long");
            }
            // A string shorter than three bytes throws IndexOutOfRangeException here, not
            // ArgumentException.
            if (Data[2] != COMMAND_SPACE)
            {
                throw new ArgumentException(className + functionName + ": No space character");
            }
            if (Data[DataLength - 1] != CARRIAGE_RETURN)
            {
                throw new ArgumentException(className + functionName + ": No carriage return");
            }
        } // end constructor







        /// <summary>
        /// The general constructor from data
        /// </summary>
        /// <param name="dataBuffer">The buffer containing the response</param>
        /// <param name="startIndex">The zero based index indicating the start of a response</param>
        /// <param name="dataLength">The length of a response; dataLength = available buffer length - startIndex + 1</param>
        public PriletraSystemsCommand(Byte[] dataBuffer, Int32 startIndex, Int32 dataLength)
            : base(dataBuffer, startIndex, dataLength)
        {
            String functionName = "::PriletraSystemsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

        } // end constructor def  PriletraSystemsCommand(Byte[] dataBuffer, Int32 startIndex, Int32 dataLength)





        /// <summary>
        /// Constructor from an already assembled DeviceMessage, 
        /// </summary>
        /// <param name="message">The device message that needs to be turned into a typed message</param>
        public PriletraSystemsCommand(IDeviceMessage message) : base(message)
        {
            String functionName = "::PriletraSystemsCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            Response = (message as IDeviceCommand)?.Response;
        } // end constructor

        #endregion // constructor/destructor


        /// <summary>
        /// Create the reponse to the PriletraSystems command
        /// </summary>
        /// <param name="dataBuffer">The buffer with the response bytes</param>
        /// <param name="startIndex">The start index to the response</param>
        /// <param name="dataLength">The available bytes after the start index</param>
        /// <returns>The actual expected size of the response, if non positive, not a valid response or not complete.</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            String functionName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            if (dataLength == 3)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            }

            // Leading control bytes, such as an LF left over from the previous reply, are skipped
            // before parsing.
            while ((dataLength > 0) && (dataBuffer[startIndex] <= 31))
            {
                startIndex++;
                dataLength--;
            }

            Int32 responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength); // Sets up the response
            if (responseLength <= 0)
            {
                return responseLength;
            };

            // A reply that fails to parse sets WaitingForResponse and returns the base length, so
            // the bad bytes are still used up.
            try
            {
                Response = new PriletraSystemsResponse(Response);
            }
            catch (ArgumentException)
            {
                WaitingForResponse = true;
                return responseLength;
            }
            if (Response == null)
            {
                return 0;
            }
            // The return value is the length of the wrapped response, which may differ from the
            // base length.
            return Response.DataLength;
        } // end public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)






        /// <summary>
        /// Tests response termination condition.
        /// </summary>
        /// <param name="responseByte">The byte to be tested.</param>
        /// <returns>true if the byte is a valid response terminator, false if not.</returns>
        public override Boolean IsEndOfResponseIndex(Byte responseByte)
        {
            String functionName = "::IsEndOfResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // Only CR ends a reply; an LF is left over and skipped at the start of the next parse.
            if (responseByte == CARRIAGE_RETURN)
            {
                return true;
            }
            return false;
        } // end public override bool IsEndOfResponseIndex(Byte responseByte)





        /// <summary>
        /// Initialize any properties not directly assigned to fields. 
        /// </summary>
        protected override void InitializeProperties()
        {
            String functionName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            base.InitializeProperties();
            IsString = true;
        } // end protected override void InitializeProperties()

    
        
        
        


        /// <summary>
        /// Assemble the basic command with no data.
        /// </summary>
        /// <param name="command">The command term that should come right after $.</param>
        private void createCommand(Char command)
        {
            String functionName = "::createCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            // The frame has no data byte, so it is 4 bytes long and CR sits at index 3, the end.
            DataLength = MESSAGE_LENGTH - 1;
            Data = new byte[DataLength];
            int i = 0;
            Data[i] = (byte)COMMAND_START;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)command;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)COMMAND_SPACE;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)CARRIAGE_RETURN;
            Message += "\\r";
        } // end private void createCommand(Char command)






        /// <summary>
        /// Assemble the basic command with data.
        /// </summary>
        /// <param name="command">The command term that should come right after $.</param>
        /// <param name="data">The data term that should come right after $ command space.</param>
        private void createCommand(Char command, Byte data)
        {
            String functionName = "::createCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            // Frame layout: "$", command, space, data, CR. For example 'L' with '1' gives "$L
            // 1\r".
            DataLength = MESSAGE_LENGTH;
            Data = new byte[DataLength];
            int i = 0;
            Data[i] = (byte)COMMAND_START;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)command;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)COMMAND_SPACE;
            Message += ((char)Data[i++]).ToString();

            // The data byte is copied as it is. A control byte here would be written raw into
            // Message, not escaped.
            Data[i] = (byte)data;
            Message += ((char)Data[i++]).ToString();
            
            Data[i] = (byte)CARRIAGE_RETURN;
            Message += "\\r";
        } // end private void createCommand(Char command, Byte data)

    } // end public class PriletraSystemsCommand : DeviceCommand //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
