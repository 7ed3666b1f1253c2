using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Common base for the standard commands, and it passes the request text to the base class as
    /// it is.
    /// </summary>
    class BarixStandardCommand : BarixCommand
    {
        private const string className = "BarixStandardCommand";

        /// <summary>
        /// Volume percent per device volume step: the device's 0 to 20 steps cover 0 to 100 %.
        /// </summary>
        public const int BARIX_PERCENT_INCREMENTS_PER_STEP = 5;


        public BarixStandardCommand(string data)
            : base(data)
        {
            string thisMethod = "::BarixStandardCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);
        }
    }
}
