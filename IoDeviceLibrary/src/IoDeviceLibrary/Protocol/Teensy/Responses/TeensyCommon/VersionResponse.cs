/*
 * Fills a Teensy board's version details from either a fixed-layout text reply or a JSON reply,
 * depending on which override the base class calls. The text path picks fields by line and word
 * position, while the JSON path reads named properties and maps a position code onto
 * ApbPositionParameterType.
 */
using System;
using static IoDeviceLibrary.Protocol.Teensy.Responses.Apb.Enums;

using Newtonsoft.Json.Linq;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    // Version response
    internal class VersionResponse : TeensyResponse
    {
        const string className = "VersionResponse";
        public string RawVersionInfo { get; set; }
        public string Version { get; set; }
        public string EepromUid { get; set; }
        public string ManufacturerId { get; set; }
        public string DateCompiled { get; set; }
        public string Board { get; set; }
        /// <summary>
        /// Only the JSON parser sets this, so the text parser leaves it untouched.
        /// </summary>
        public ApbPositionParameterType Position { get; private set; }
        public string Pca { get; set; }

        // C'tor
        public VersionResponse (string message) : base (message)
        {
        }

        /// <summary>
        /// Fields are found by zero-based line and word index: if the sixth line trims to "a b c d
        /// e f:g", EepromUid is "c" and ManufacturerId is "g", and DateCompiled is the seventh line
        /// minus its first 18 characters. A reply with too few lines, words or characters throws.
        /// Trim also removes a '\r' left by CRLF endings.
        /// </summary>
        protected override void ParseResponsePayload(string response)
        {
            const string methodName = "::ParseResponsePayload";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TeensySoftwareTrace.TeensyInterface, className + methodName);

            // Save the raw version info
            RawVersionInfo = response;

            // Grab the version number: the fourth word on line 3
            Version = response.Split(new[] { '\n' })[3].Trim().Split(new[] { ' ' })[3];

            // Grab the EEPROM ID: The EEPROM id comes after the colon on line 5
            EepromUid = response.Split(new[] { '\n' })[5].Trim().Split(new[] { ' ' })[2];

            // Grab the Manufatcurer Code: The ManufacturerId comes after the colon on line 5
            ManufacturerId = response.Split(new[] { '\n' })[5].Trim().Split(new[] { ' ' })[5].Split(new[] { ':' })[1];

            // Parse the date compiled
            DateCompiled = response.Split(new[] { '\n' })[6].Trim().Substring (18);
        }

        protected override void ParseJsonResponsePayload (string responsePayload)
        {
            const string methodName = "::ParseJsonResponsePayload";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TeensySoftwareTrace.TeensyInterface, className + methodName);

            // If version, eepromUid, manufacturerId or compilationDate is absent, the lookup
            // yields null and the ToString call throws outside the try below.
            dynamic json = JObject.Parse (responsePayload);

            Version = json.version.ToString();
            EepromUid = json.eepromUid.ToString();
            ManufacturerId = json.manufacturerId.ToString();
            DateCompiled = json.compilationDate.ToString();
            Board = json.board;
            
            try
            {
                // The number is compared with the character codes of 'L' (76) and 'R' (82), and
                // any other number maps to unknown. A missing or non-numeric value fails the
                // conversion and is caught below, which also gives unknown.
                int response = (int)json.position;
                switch (response)
                {
                    case 'L':
                        this.Position = ApbPositionParameterType.APBPOS_LEFT;
                        break;

                    case 'R':
                        this.Position = ApbPositionParameterType.APBPOS_RIGHT;
                        break;

                    default:
                        this.Position = ApbPositionParameterType.APBPOS_UNKNOWN;
                        break;
                }
            }
            catch
            {
                this.Position = ApbPositionParameterType.APBPOS_UNKNOWN;
            }
            
            Pca = json.pca;
        }
        
    }
}
