using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
    /// <summary>
    /// Stops the playback of a stored file: "stop file=NAME", answered by "OK stop".
    /// </summary>
    internal class StopPlayback : BarixCommand_cmd
    {
        private const string className = "StopPlayback";
        private const string COMMAND = "stop";
        private const string PARAM = "file=";

        public string File { get; private set; }

        public StopPlayback(string file)
            : base(COMMAND, PARAM + file)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::StopPlayback");

            File = file;
            Message += " (StopPlayback)";
        }
    }

    /// <summary>
    /// Fetches a file from the FTP server onto the device's storage: "update file=NAME", answered
    /// by "OK update".
    /// </summary>
    internal class Update : BarixCommand_cmd
    {
        private const string className = "Update";
        private const string COMMAND = "update";
        private const string PARAM = "file=";

        public string File { get; private set; }

        public Update(string file)
            : base(COMMAND, PARAM + file)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Update");

            File = file;
            Message += " (Update)";
        }
    }
}
