using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CommonLibrary;
using CommonLibrary.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IoDeviceLibrary.Protocol.Teensy.Common;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon {
    /// <summary>
    /// This is a parent class for all teensy Responses.  This class implements the common code to interpret and create
    /// a Teensy Response message.  This class also provides an implemetation to interpret the error response.
    /// </summary>
    [ComVisible(false)]
    public abstract class TeensyResponse : DeviceMessage {
        private const string className = "TeensyResponse";

        private string responseMessage;

        /// <summary>
        /// This method must be overridden by any child responses that contain addtional fields.  Each such derived
        /// class must implment this method to do the actual parseing.
        /// </summary>
        /// <param name="responsePayload">The payload of a JSON response.</param>
        protected virtual void ParseResponsePayload(string responsePayload) { }

        /// <summary>
        /// This method is called when the payload of a json message is detected.
        /// </summary>
        /// <param name="responsePayload">The payload of a JSON response.</param>
        protected virtual void ParseJsonResponsePayload(string responsePayload) { }

        /// <summary>
        /// Gets or sets the error code
        /// </summary>
        public ErrorCodeType ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error text.
        /// </summary>
        public string ErrorText { get; set; }
        
        /// <summary>
        /// Gets or sets the CRC
        /// 
        /// The CRC32 checksum of the JSON message, calculated with the crc field removed.
        /// </summary>
        public UInt32 Crc { get; set; }

        /// <summary>
        /// Reparses the raw reply text, removes every property named crc at any depth (matched
        /// case-insensitively) and hashes the compact JSON as ASCII. The result only matches if the
        /// device hashed the same compact form with the same key order. A CLI reply makes
        /// JObject.Parse throw here.
        /// </summary>
        public bool CheckValidCrc() {
            JObject jsonMessage = JObject.Parse(responseMessage);
            // ToList copies the matches first, because removing properties while enumerating
            // Descendants would change the collection being walked.
            jsonMessage.Descendants().OfType<JProperty>().Where(attr => attr.Name.ToLower().Equals("crc")).ToList().ForEach(attr => attr.Remove());
            
            Crc32 crc = new Crc32();
            var calculateCrc = crc.Get<byte>(Encoding.ASCII.GetBytes(jsonMessage.ToString(Formatting.None)));

            // Crc stays 0 when the reply had no crc field, so such a reply only passes if the
            // computed checksum is also 0.
            return Crc == calculateCrc;
        }

        public TeensyResponse(string message) {
            String METHOD = "::";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            // responseMessage must be set before parsing, because CheckValidCrc and ToString read
            // it later.
            Message = message;
            responseMessage = message;
            // Any text that JObject.Parse rejects is treated as a CLI reply, including malformed
            // JSON.
            var protocol = getProtocolType(message);

            // Derived-class overrides run from this base constructor, before the derived
            // constructor body, so their field initializers have run but their constructor code
            // has not.
            if (protocol == Common.Enums.ProtocolType.CliProtocol)
                createFromCli(message);
            else
                createFromJson(message);
        }

        public override string ToString() {
            return responseMessage;
        }
        
        private Common.Enums.ProtocolType getProtocolType(string message) {
            string METHOD = "::getProtocolType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            // Only JsonReaderException selects CLI. A null message makes JObject.Parse throw
            // ArgumentNullException, which escapes the constructor.
            try {
                JObject o = JObject.Parse(message);
                return Common.Enums.ProtocolType.JsonProtocol;
            }
            catch (JsonReaderException) {
                return Common.Enums.ProtocolType.CliProtocol;
            }
        }
        
        private void createFromCli(string message) {
            string METHOD = "::createFromCli";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            try {
                // Error codes are not parsed out of JSON responses because they are parsed out as key:value pairs
                ErrorCode = (ErrorCodeType)findErrorCode(message);
                // The payload is parsed only on CMD_OK. For other codes the derived fields keep
                // their defaults.
                if (ErrorCode == ErrorCodeType.CMD_OK)
                    ParseResponsePayload(message);
            }
            catch (Exception e) {
                throw new ArgumentException("Unable to create a response from message", e);
            }
        }

        private void createFromJson(string message) {
            string METHOD = "::createFromJson";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            try {
                dynamic response = JsonConvert.DeserializeObject(message);
                // The dynamic conversion throws if errorCode is missing or cannot convert to
                // ErrorCodeType, and that failure is wrapped as ArgumentException.
                ErrorCode = response.errorCode;
                ErrorText = response.errorText;
                if (response.crc != null)
                    Crc = response.crc;

                // A missing response member skips payload parsing even on CMD_OK, so the derived
                // fields keep their defaults.
                if (ErrorCode == ErrorCodeType.CMD_OK && response.response != null) {
                    try {
                        ParseJsonResponsePayload(response.response.ToString());
                    } catch (Exception e) {
                        // The outer catch wraps this a second time, so callers see the payload
                        // error as the InnerException of the outer ArgumentException.
                        throw new ArgumentException("Error parsing response payload: " + e.Message, e);
                    }
                }
            } catch (Exception e) {
                throw new ArgumentException("Unable to create a response from json message: " + e.Message, e);
            }
        }

        private int findErrorCode(string response) {
            string METHOD = "::findErrorCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            try {
                int errorStart = response.IndexOf("ERROR CODE :: ");
                if (errorStart != -1) {
                    // 14 is the length of "ERROR CODE :: ", so the number starts right after the
                    // marker.
                    int errorCodeStart = errorStart + 14;
                    // If no newline follows the marker, this is -1, the Substring length goes
                    // negative and throws, and that is reported as a parse failure.
                    int endErrorCode = response.IndexOf('\n', errorStart);

                    return Int32.Parse(response.Substring(errorCodeStart, endErrorCode - errorCodeStart));
                }

                throw new ArgumentException("'ERROR CODE ::' not found in response: " + response);
            } catch (Exception e) {
                throw new ArgumentException("Error parsing Error Code from response", e);
            }
        }

        protected override void InitializeProperties() {
            string METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            base.InitializeProperties();
            // All Teensy replies are carried as strings.
            this.IsString = true;
        }
    }
}
