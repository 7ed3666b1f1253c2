namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    using System.Diagnostics;
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// COMMAND: APB BOARDS SHOW
    /// Contains the result payload of the 'apb boards show' command as printed from the Teensy.
    /// </summary>
    internal class ApbBoardResponse : TeensyResponse
    {
        private const string className = nameof(ApbBoardResponse);

        /// <summary>
        /// Initializes a new instance of the <see cref="ApbBoardResponse"/> class.
        /// </summary>
        /// <param name="message">The raw response message before any JSON Parsing.</param>
        public ApbBoardResponse(string message)
            : base(message)
        {
            string methodName = $"::{nameof(ApbBoardResponse)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);
        }

        /// <summary>
        /// Gets physical location for amp system.
        /// If the value cannot be parsed, this is APBPOS_UNKNOWN.
        /// </summary>
        public Enums.ApbPositionParameterType Position { get; private set; }

        /// <summary>
        /// What do we have to PARSE on a CAN Message to make it so the system can use it most effectively?
        /// </summary>
        /// <param name="responsePayload">JSON responsePayload as string</param>
        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string methodName = $"::{nameof(ParseJsonResponsePayload)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);

            // This parse sits outside the try, so malformed JSON throws to the caller instead of
            // yielding APBPOS_UNKNOWN.
            dynamic parse = JObject.Parse(responsePayload);
            // A value of 0 matches no case below, so a missing or unconvertible position field
            // ends up as APBPOS_UNKNOWN.
            var position = 0;
            try
            {
                // The firmware sends the side as a character code. If the field is absent or
                // cannot convert to int, the exception is swallowed and position stays 0.
                position = (int)parse.position;
            }
            catch
            {
            }

            // Only the exact codes 82 and 76 are recognised. Lowercase letters or any other value
            // map to APBPOS_UNKNOWN.
            switch (position)
            {
                case 82: // "R"
                    this.Position = Enums.ApbPositionParameterType.APBPOS_RIGHT;
                    break;
                case 76: // "L"
                    this.Position = Enums.ApbPositionParameterType.APBPOS_LEFT;
                    break;
                default:
                    this.Position = Enums.ApbPositionParameterType.APBPOS_UNKNOWN;
                    break;
            }
        }
    }
}
