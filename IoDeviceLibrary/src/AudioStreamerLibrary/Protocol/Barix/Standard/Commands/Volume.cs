/*
 * Builds the v= command for a volume level from 0 to 20 and rewraps a successful reply as a
 * VolumeResponse. The level is checked in a static helper during the base-constructor call and
 * joined with an &L= part naming volume.ack, so 7 yields "v=7&L=volume.ack".
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Set output volume value.
    /// </summary>
    internal class Volume : BarixStandardCommand
    {
        private const string className = nameof(Volume);

        public const string FileName = "volume.ack";
        public const string COMMAND = "v=";

        public Volume(int volumeValue)
            : base(COMMAND + convert(volumeValue))
        {
            string location = "::" + nameof(Volume);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Volume) + ")";
        }

        /// <summary>
        /// Delegates parsing to the base class and returns its length. A result of zero or less is
        /// traced as a Warning under the FAILURE event and returned as 0 without touching Response.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string location = "::" + nameof(CreateResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (messageLength <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)TelvotecConsole.Program.TraceEvents.FAILURE, className + location + ": Failed to create response");
                return 0;
            }
            // The wrapper is built from the Response that the base call just set, so these two
            // steps cannot be swapped.
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.VolumeResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // The limits are literals here rather than named constants; -1 or 21 throws
            // ArgumentOutOfRangeException.
            if (value < 0 || value > 20)
            {
                throw new ArgumentOutOfRangeException("volumeValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
