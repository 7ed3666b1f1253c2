/*
 * Provides the response base type for the streaming-client protocol as a thin layer over
 * BarixResponse. Each of its three constructors forwards its argument unchanged to the matching
 * base constructor and then writes a verbose trace. The class adds no fields and no parsing of its
 * own.
 */
namespace AudioStreamerLibrary.Protocol.Barix.StreamingClient.Responses
{
    /// <summary>
    /// Base class encapsulating responses for the Barix Streaming Client protocol.
    /// </summary>
    internal class BarixStreamingClientResponse : BarixResponse
    {
        private const string className = nameof(BarixStreamingClientResponse);

        /// <summary>
        /// Builds from an existing BarixResponse, leaving any copying or sharing of its data to the
        /// base constructor.
        /// </summary>
        public BarixStreamingClientResponse(BarixResponse response)
            : base(response)
        {
            string location = "::" + nameof(BarixStreamingClientResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
        }

        /// <summary>
        /// Builds from a generic DeviceMessage and relies on the base class for conversion.
        /// </summary>
        public BarixStreamingClientResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string location = "::" + nameof(BarixStreamingClientResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
        }

        /// <summary>
        /// This is the raw-byte form: the buffer, start offset and length go straight to the base
        /// class, so any bounds checking happens there.
        /// </summary>
        public BarixStreamingClientResponse(byte[] dataBuffer, int startIndex, int dataLength)
            : base(dataBuffer, startIndex, dataLength)
        {
            string location = "::" + nameof(BarixStreamingClientResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
        }
    }
}
