using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Common;
using IoDeviceLibrary.Protocol.Teensy.Common;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    /// <summary>
    /// Abstract class to use as base for all other moniter commands.
    /// </summary>
    [ComVisible(false)]
    public abstract class TeensyCommand : DeviceCommand
    {
        private const string className = nameof(TeensyCommand);
        private string commandName = "";
        private List<string> commandParameters = null;

        /// <summary>
        /// End of CLI command text.
        /// </summary>
        private const string CLI_END_OF_COMMAND = "\n";
        private const string DEFAULT_MESSAGE_PROTOCOL = "JSON";
        private string messageProtocol;

        private string commandData;

        // commandName - the actual text of the command
        // for CLI, thrid tier value.
        // for JSON, the value of the "name" field
        // e.g. "version"
        protected abstract string CommandName { get; }

        protected abstract IDeviceMessage ParseResponse(string responseMessage);

        public TeensyCommand(string data)
        {
            const string mn = "::" + className;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, className + mn);

            // The protocol setting is read only in this constructor; commands built with the
            // parameterless constructor skip this check and leave messageProtocol unset.
            messageProtocol = DataManager.Instance.SettingMessageProtocolType;

            // The comparison ignores case, so "cli" or "json" are accepted; any other value falls
            // back to JSON with a warning.
            if (messageProtocol.ToUpper() != "CLI" && messageProtocol.ToUpper() != DEFAULT_MESSAGE_PROTOCOL)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ((int)TraceEventID.GENERAL_USER_ALERT), $": Invalid {nameof(DataManager.Instance.SettingMessageProtocolType)}. Choosing default: {DEFAULT_MESSAGE_PROTOCOL}");
                messageProtocol = DEFAULT_MESSAGE_PROTOCOL;
            }


            // Kept as the CLI sentence; getCliCommand throws if this is null.
            commandData = data;

        }

        public TeensyCommand() : base()
        {
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return Message;
        }

        /// <summary>
        /// Initializes the object properties.  No await calls in this method.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string mn = "::" + "InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            base.InitializeProperties();
            IsString = true;
        }

        /// <summary>
        /// Creates the JSON text command to TX to the Teensy
        /// </summary>
        private void getJsonCommand()
        {
            const string mn = "::" + "createJsonCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            DateTime dateTime = DateTime.Now;
            // Microsecond precision in local time, e.g. "2024-03-05 14:07:09.123456".
            string timestamp = dateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff");

            JObject payload = getCommandPayload();

            Guid guid = Guid.NewGuid();
            var base64String = Convert.ToBase64String(guid.ToByteArray());
            // Strips '/', '+' and '=' from the Base64 form of the Guid, so the uuid holds letters
            // and digits only and is at most 22 characters long.
            string uuid = Regex.Replace(base64String, "[/+=]", "");

            JObject jsonCommand = new JObject();
            jsonCommand["timestamp"] = timestamp;
            jsonCommand["uuid"] = uuid;
            jsonCommand["command"] = payload;

            Crc32 crcCalc = new Crc32();

            // The CRC covers the compact JSON of timestamp, uuid and command only, computed before
            // the "crc" field is added; the board has to strip that field and serialise the rest
            // in the same order and format to match.
            jsonCommand["crc"] = crcCalc.Get<byte>(System.Text.Encoding.ASCII.GetBytes(jsonCommand.ToString(Formatting.None)));

            // We should never use the Message as it is not thread-safe.  Use DataBuffer only.
            Message = jsonCommand.ToString(Formatting.None);

            // CRLF terminates the JSON frame; it is added after the CRC so it is not part of the
            // checksummed text.
            Message = Message + "\r\n";
            // need to convert to ASCII before converting to Bytes, otherwise UTF8 adds extra byte(s)

            Data = Encoding.ASCII.GetBytes(Message);
            // Kept equal to the byte count of the ASCII buffer that was just built.
            DataLength = Data.Length;

        }

        public override byte[] Data
        {
            get
            {
                // The command is built lazily on first access, so the timestamp and uuid reflect
                // when the buffer was first read, not when the object was created.
                if (base.Data == null || base.Data.Length == 0)
                {
                    // DataBuffer not yet created; create it
                    getJsonCommand();
                }
                return base.Data;
            }
        }

        public override int DataLength
        {
            get
            {
                // Reading the length alone also triggers building the command, so the timestamp
                // and uuid are fixed at that point.
                if (base.Data == null || base.Data.Length == 0)
                {
                    // DataBuffer not yet created; create it
                    getJsonCommand();
                }
                // Always reports the real buffer length rather than any stored value.
                return base.Data.Length;
            }
        }

        private JObject getCommandPayload()
        {
            JObject payload = new JObject();
            payload["name"] = CommandName;
            // An empty parameter list still serialises as "params": [], so every command carries
            // the field.
            JArray commandParams = JArray.FromObject(CommandParams);
            payload["params"] = commandParams;
            return payload;
        }

        /// <summary>
        /// The list of parameters used when creating the response. E.g. "apb","alarm","clear","amp_fault"
        /// </summary>
        protected virtual List<string> CommandParams
        {
            get
            {
                // Commands without parameters use this empty default.
                return new List<string>() { };
            }
        }

        /// <summary>
        /// Create a formatted CLI command string.  Appends "\n" for processing on Teensy.
        /// </summary>
        /// <param name="data"></param>
        private void getCliCommand(string data)
        {
            const string mn = "::" + "createCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            if (commandData == null)
            {
                throw new ArgumentNullException("Missing cliSentence");
            }

            // Use the actual CLI command in place of the Message field
            Message = commandData + CLI_END_OF_COMMAND;

            // We should never use the Message as it is not thread-safe.  Use DataBuffer only.
            Data = Encoding.ASCII.GetBytes(data + CLI_END_OF_COMMAND);
            // Kept equal to the byte count of the ASCII buffer that was just built.
            DataLength = Data.Length;

        }

        /// <summary>
        /// This command has a finite termination of responses so we return true at end of all responses
        /// </summary>
        /// <returns>True if this response is finished, else False.</returns>
        private bool IsResponseComplete_CLI(string responseMessage)
        {
            // The "CLI>" prompt is the last token of the response
            return responseMessage.Contains("CLI>");

        }

        /// <summary>
        /// This command has a finite termination of responses so we return true at end of all responses
        /// </summary>
        /// <returns>True if this response is finished, else False.</returns>
        private bool IsResponseComplete_Json(string responseMessage)
        {
            const string mn = "::" + "IsResponseComplete_Json";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            try
            {
                // A parse failure is taken to mean the reply is still arriving, so malformed JSON
                // that never becomes valid keeps the command waiting and logs an error on every
                // attempt.
                JObject.Parse(responseMessage);

                return true;
            }
            catch (JsonReaderException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, ((int)TraceEventID.GENERAL_USER_ERROR), className + mn + ": Error parsing json response." +
                    " Command: [" + Message + "]."
                    + " Response: [" + responseMessage + "]."
                    + " Error: [" + ex.Message + "]"
                    );

                //Message is incomplete, wait for another one
                return false;
            }

        }

        /// <summary>
        /// Receive the text response from the Teensy.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string mn = "::" + "CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            string responseMessage = null;
            DeviceMessage response;

            try
            {  // convert this message into a message object using the message factory...which one?

                byte[] responseData = new byte[dataLength];
                Array.Copy(dataBuffer, startIndex, responseData, 0, dataLength);
                // Decoded with the system default code page, not ASCII or UTF-8, so non-ASCII
                // bytes depend on the machine's locale.
                responseMessage = Encoding.Default.GetString(responseData);

                // A banner containing "WELCOME" is consumed up to the start of any JSON reply that
                // follows it in the same buffer, and the command keeps waiting for its real reply.
                if (responseMessage.Contains("WELCOME"))
                {
                    WaitingForResponse = true;
                    int replyStart = responseMessage.IndexOf('{', responseMessage.IndexOf("WELCOME", StringComparison.Ordinal));
                    return replyStart > 0 ? replyStart : dataLength;
                }

                if (!IsResponseComplete_Json(responseMessage))
                {
                    // Response isn't complete, need to return 0 to tell DDI that we are waiting for more bytes.
                    WaitingForResponse = true;

                    // Returning 0 consumes no bytes, so the next call receives the same bytes plus
                    // whatever has arrived since.
                    return 0;
                }

                //have response, now create response object
                try
                {

                    // The cast requires every ParseResponse to return a TeensyResponse; any other
                    // type throws and is caught below as a parse error.
                    response = (TeensyResponse)ParseResponse(responseMessage);
                }
                catch (Exception ex2)
                {
                    // The failure is turned into an ErrorResponse so the caller always gets a
                    // Response object instead of an exception.
                    WaitingForResponse = false;
                    response = new ErrorResponse(responseMessage, "Error while parsing response. Command: [" + Message + "]."
                        + " Response: [" + responseMessage + "]."
                        + " Error: [" + ex2.Message + "])", ex2);
                }

                // if this is not an error response, check the CRC

                if (!(response is ErrorResponse) && !((TeensyResponse)response).CheckValidCrc())
                {
                    // A reply that parses but fails its CRC check is replaced by an ErrorResponse
                    // that still carries the raw text.
                    response = new ErrorResponse(responseMessage, "Invalid CRC in response for command [" + CommandName + "] (Response: " + responseMessage + ")");

                }
            }
            catch (Exception e)
            {
                // Any other failure, including in the decode step, also ends the wait with an
                // ErrorResponse; responseMessage may still be null here.
                response = new ErrorResponse(responseMessage, "Unhandled Error while creating response for command [" + Message + "] (Response: " + responseMessage + ", Error: " + e.ToString() + ")");
            }

            WaitingForResponse = false;
            Response = response;
            // Once a response is stored, the whole span handed in counts as consumed.
            return dataLength;

        }


    }
}
