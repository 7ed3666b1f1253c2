namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    using System.Diagnostics;
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

    /// <summary>
    /// Contains the layout of all Alarms as required in the Response to Acquire board.
    /// </summary>
    internal class ApbAllAlarmsResponse : TeensyResponse
    {
        private const string className = nameof(ApbAllAlarmsResponse);

        /// <summary>
        /// Initializes a new instance of the <see cref="ApbAllAlarmsResponse"/> class.
        /// </summary>
        /// <param name="message">The raw response message before any JSON Parsing.</param>
        public ApbAllAlarmsResponse(string message)
            : base(message)
        {
            // Only construction is traced here. This class adds no fields and no parse override,
            // so any payload handling is whatever the base TeensyResponse does with the message.
            string methodName = $"::{nameof(ApbAllAlarmsResponse)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);
        }
    }
}
