/*
 * Builds the t= command for a treble level from -10 to 10 and, after a reply is parsed, rewraps
 * the response as a TrebleResponse. The static convert helper validates the level inside the
 * base-constructor call and adds an &L= part naming treble.ack, so a level of 5 yields
 * "t=5&L=treble.ack".
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Set output treble value.
    /// </summary>
    internal class Treble : BarixStandardCommand
    {
        private const string className = nameof(Treble);

        /// <summary>
        /// These are the inclusive limits used by convert; -11 or 11 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public const int MINIMUM = -10;
        public const int MAXIMUM = 10;

        public const string FileName = "treble.ack";
        public const string COMMAND = "t=";

        public Treble(int trebleValue)
            : base(COMMAND + convert(trebleValue))
        {
            string location = "::" + nameof(Treble);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Treble) + ")";
        }

        /// <summary>
        /// Returns the length reported by the base class, or 0 on failure, in which case Response
        /// is not rewrapped.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string location = "::" + nameof(CreateResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // This runs first because TrebleResponse is built from the Response that this base
            // call sets.
            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (messageLength <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)TelvotecConsole.Program.TraceEvents.RESPONSE, className + location + ": Failed to create response");
                return 0;
            }
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.TrebleResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            if (value < MINIMUM || value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("trebleValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
