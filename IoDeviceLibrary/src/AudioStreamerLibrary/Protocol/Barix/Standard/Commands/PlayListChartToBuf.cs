/*
 * Builds the N= command from a single playlist letter. The static convert helper runs inside the
 * base-constructor call, upper-cases the letter and rejects anything outside A to Z before the
 * command object is built.
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    internal class PlayListChartToBuf : BarixStandardCommand
    {
        private const string className = nameof(PlayListChartToBuf);

        /// <summary>
        /// Uppercase N is a separate command from the lowercase n= that PlayListCountToBuf sends.
        /// </summary>
        public const string COMMAND = @"N=";

        public PlayListChartToBuf(char playlistLetter)
            : base(COMMAND + convert(playlistLetter))
        {
            string location = "::" + nameof(PlayListChartToBuf);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(PlayListChartToBuf) + ")";
        }

        private static string convert(char value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // Upper-casing first lets 'b' pass as "B", giving "N=B". A digit such as '3' falls
            // outside the "A" to "Z" comparison range and throws.
            String vT = value.ToString().ToUpper();
            if (vT.CompareTo("A") < 0 || vT.CompareTo("Z") > 0)
            {
                throw new ArgumentOutOfRangeException("playlistLetter out of range: " + value.ToString());
            }
            return vT;
        }
    }
}
