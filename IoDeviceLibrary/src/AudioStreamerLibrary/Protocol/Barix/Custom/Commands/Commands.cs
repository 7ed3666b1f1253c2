/*
 * Defines the text commands sent to a Barix device running custom firmware, and how each reply is
 * parsed; every class derives from BarixCommand_cmd. Each constructor passes the base a command
 * word and, for most classes, a parameter string such as "file=..." or "to=...", keeps any
 * arguments in read-only properties and adds its class name to Message. Each CreateResponse
 * override first lets the base consume the bytes and passes on a non-positive count unchanged. It
 * then splits Response.Message on commas and requires the last item to be the command's closing
 * token; otherwise it sets WaitingForResponse and returns 0. The query commands then scan the
 * items to fill their properties and leave Error set when nothing usable was found.
 */
using System;
using System.Linq;
using System.Text;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
    /// <summary>
    /// Sends "play" with a "file=" parameter. The reply is accepted once its last comma-separated
    /// item is "ACK play" or "OK play". Among the classes here, only this one sets AckResponse.
    /// </summary>
    class StartPlayback : BarixCommand_cmd
    {
        private const string className = "StartPlayback";

        private const string COMMAND = "play";
        private const string PARAM = "file=";

        public string File { get; private set; }

        /// <summary>
        /// The command word is passed as a literal rather than through COMMAND, and both read
        /// "play". The parameter is PARAM followed by the argument unchanged, so "x.mp3" gives
        /// "file=x.mp3". A null file concatenates as empty and gives "file=".
        /// </summary>
        public StartPlayback(string file)
            : base("play", PARAM + file)
        {
            string methodName = "::StartPlayback";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            AckResponse = true;

            File = file;

            // Appends a readable tag to whatever text the base put in Message. Every class in this
            // file adds its own name the same way.
            Message += " (StartPlayback)";
        }

        /// <summary>
        /// Returns one of three things: the base's own count when the reply is complete, 0 when the
        /// closing item is missing, or the base's non-positive value unchanged.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            // A non-positive base result is returned untouched and skips every check below, so
            // this override adds nothing until the base reports a positive count.
            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                // A positive count with no Response object is turned into 0 here instead of being
                // passed on.
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                // An empty message still returns the positive count and does not touch
                // WaitingForResponse or Error. This differs from a wrong closing item below, which
                // sets WaitingForResponse and returns 0.
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK or ACK play,,,OK play,,,ACK play,,,

            if ((data[data.Length - 1] != "ACK play") && (data[data.Length - 1] != "OK play"))
            {
                // Only the last comma-separated item is tested. "ACK play,OK play" splits into
                // ["ACK play","OK play"] and passes. A message ending in any other item falls here
                // and returns 0 with WaitingForResponse set.
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": ACK/OK play not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // Reached only when the closing token matched; the base count is handed back to the
            // caller.
            return result;
        }

    }

    /// <summary>
    /// Sends "erase" with a "file=" parameter. Besides the ACK/OK closing items, it recognises "ERR
    /// erase" as a final reply that reports failure.
    /// </summary>
    class EraseUsbContents : BarixCommand_cmd
    {
        private const string className = "EraseUsbContents";

        private const string COMMAND = "erase";
        private const string PARAM = "file=";

        public string File { get; private set; }

        /// <summary>
        /// The file argument is appended as given, as in StartPlayback. AckResponse is not set
        /// here, so it keeps whatever value the base constructor left.
        /// </summary>
        public EraseUsbContents(string file)
            : base("erase", PARAM + file)
        {
            string methodName = "::EraseUsbContents";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            File = file;

            Message += " (EraseUsbContents)";
        }

        /// <summary>
        /// Follows the same steps as StartPlayback.CreateResponse, with an extra branch for an
        /// error reply placed before the acknowledgement test.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // This test runs before the ACK/OK check because an error reply would otherwise fail
            // that check and leave WaitingForResponse true. Here the reply ends waiting and sets
            // Error, but still returns the positive count, so callers must read Error to tell
            // failure from success.
            if (data[data.Length - 1] == "ERR erase")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": error: " + message);
                WaitingForResponse = false;
                Error = true;
                return result;
            }

            // The Barix will ack with OK or ACK erase,,,OK erase,,,ACK erase,,,

            if ((data[data.Length - 1] != "ACK erase") && (data[data.Length - 1] != "OK erase"))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": ACK/OK erase not found: " + message);
                // Any last item other than the three recognised ones keeps the command waiting and
                // yields 0.
                WaitingForResponse = true;
                return 0;
            }

            return result;
        }

    }

    /// <summary>
    /// Sends "status" with no parameter. It decodes the firmware state from "SHOW status N" items
    /// into Status, UsbDeviceConnected and AdditionalStatus. The reply counts as complete only when
    /// its last item is "OK status".
    /// </summary>
    class ShowStatus : BarixCommand_cmd
    {
        private const string className = "ShowStatus";

        private const string COMMAND = "status";

        // SHOW status,,,0,,,SHOW status 0,,,OK status,,,


        public BarixCustomFirmwareStatus Status { get; private set; }
        /// <summary>
        /// Reset to true at the start of each parse and cleared only by a "SHOW status -1" item.
        /// </summary>
        public bool UsbDeviceConnected { get; private set; }
        /// <summary>
        /// Reset to empty at the start of each parse and filled from the items that follow a state
        /// 1, 2 or 3 item.
        /// </summary>
        public string AdditionalStatus { get; private set; }

        /// <summary>
        /// Uses the one-argument base constructor, so no parameter text goes with the command word.
        /// </summary>
        public ShowStatus()
            : base("status")
        {
            string methodName = "::ShowStatus";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            Message += " (ShowStatus)";
        }

        /// <summary>
        /// Returns the base count once the closing token is found, even when no state was decoded.
        /// Callers check Error and UsbDeviceConnected to see what the reply held.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // This branch only writes a warning. Parsing continues below exactly as for any other
            // message.
            if (message.Contains("status - 1"))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK status,,,

            if (data[data.Length - 1] != "OK status")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": OK status not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // -------------------------------------
            bool caughtException = false;
            try
            {
                // Error starts true and is cleared only when a state item 0 to 3 is recognised, so
                // a reply with none of them returns the positive count with Error set. Status is
                // not reset here, so in that case it keeps its value from an earlier parse, or the
                // enum default on the first one.
                Error = true;

                UsbDeviceConnected = true;
                AdditionalStatus = String.Empty;

                int index = 0;

                // Each pass takes one item. The state 1 to 3 branches may also take the items
                // after it, moving index past them so that later passes never test them as items.
                while (index < data.Length)
                {
                    // A bare "SHOW status" item contains the search text but matches no branch
                    // below, so it changes nothing and the loop moves on.
                    string dataItem = data[index++];

                    // -------------------------------------

                    if (!dataItem.Contains("SHOW status"))
                    {
                        // Any item without "SHOW status", including the closing "OK status", is
                        // skipped and marks caughtException. That flag later suppresses the final
                        // Error warning.
                        caughtException = true;
                        continue;
                    }

                    // The Barix will ack with SHOW status,,,0,,,SHOW status 0,,,OK status,,,
                    if (dataItem == "SHOW status -1")
                    {
                        // A -1 state clears UsbDeviceConnected but leaves Error true and Status
                        // unchanged.
                        caughtException = true;
                        UsbDeviceConnected = false;
                        continue;
                    }

                    // The Barix will ack with SHOW status,,,0,,,SHOW status 0,,,OK status,,,
                    if (dataItem == "SHOW status 0")
                    {
                        Status = BarixCustomFirmwareStatus.idle;
                        Error = false;
                        continue;
                    }

                    // The Barix will ack with SHOW status,,,1,etc,SHOW status 1,etc,OK status,,,
                    if (dataItem == "SHOW status 1")
                    {
                        // State 1 takes the next item, if any, as AdditionalStatus. For ["SHOW
                        // status 1","t","OK status"] it gives "t", and the loop then reaches "OK
                        // status".
                        Status = BarixCustomFirmwareStatus.playing_local_file;
                        Error = false;
                        if (index < data.Length)
                        {
                            AdditionalStatus = data[index++];
                        }
                        continue;
                    }

                    // The Barix will ack with SHOW status,,,2,etc,ok?2:fail,ready?2:wait,SHOW status 2,,,OK status,,,
                    if (dataItem == "SHOW status 2")
                    {
                        // State 2 joins up to three following items with ", ". For ["SHOW status
                        // 2","a","b","c","OK status"] it gives "a, b, c". The bound checks stop at
                        // the end of data, so fewer items are joined when fewer remain.
                        Status = BarixCustomFirmwareStatus.playing_live_stream;
                        Error = false;
                        if (index < data.Length)
                        {
                            AdditionalStatus = data[index++];
                        }
                        if (index < data.Length)
                        {
                            AdditionalStatus += ", " + data[index++];
                        }
                        if (index < data.Length)
                        {
                            AdditionalStatus += ", " + data[index++];
                        }
                        continue;
                    }

                    // The Barix will ack with SHOW status,,,3,select?3:download,SHOW status 3,etc,OK status,,,
                    if (dataItem == "SHOW status 3")
                    {
                        // State 3 takes one following item as AdditionalStatus, in the same way as
                        // state 1.
                        Status = BarixCustomFirmwareStatus.downloading_file;
                        Error = false;
                        if (index < data.Length)
                        {
                            AdditionalStatus = data[index++];
                        }
                        continue;
                    }
                }
            }
                    // -------------------------------------
            catch (Exception ex)
            {
                // An exception ends the scan, keeping whatever fields were set so far. Error stays
                // true unless a state item was already recognised.
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": Response exception: " + ex.ToString());
            }
            // -------------------------------------

            if (Error)
            {
                if (!caughtException)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                        4,
                        className + methodName + ": Error: " + message);
                }
            }
            // The count is returned whether or not Error is set.
            return result;
        }

    }

    /// <summary>
    /// Sends "timeout" with "to=" and the integer, so 30 gives "to=30". It completes when the last
    /// item is "OK timeout" and has no error branch, so any other last item keeps it waiting.
    /// </summary>
    class InactivityTimeout : BarixCommand_cmd
    {
        private const string className = "InactivityTimeout";

        private const string COMMAND = "timeout";
        private const string PARAM = "to=";

        /// <summary>
        /// Stored exactly as passed to the constructor; no range check is applied before it goes
        /// into the parameter text.
        /// </summary>
        public int Timeout { get; private set; }

        public InactivityTimeout(int timeout)
            : base(COMMAND, PARAM + timeout.ToString())
        {
            string methodName = "::InactivityTimeout";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            Timeout = timeout;

            Message += " (InactivityTimeout)";
        }

        /// <summary>
        /// Same acceptance steps as the other overrides, checking only for the closing "OK timeout"
        /// item.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK timeout,,,

            if (data[data.Length - 1] != "OK timeout")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": OK timeout not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            return result;
        }

    }

    /// <summary>
    /// Sends "server" either bare or with url, user, pass and folder fields. It completes on "OK
    /// server", or on "ERR server", which marks failure.
    /// </summary>
    class SetFtpServer : BarixCommand_cmd
    {
        private const string className = "SetFtpServer";

        private const string COMMAND = "server";
        private const string PARAM_URL = "url=";
        /// <summary>
        /// Each later prefix starts with its own separator comma, so the four fields join as
        /// "url=U,user=N,pass=P,folder=F" with nothing added between them.
        /// </summary>
        private const string PARAM_USER = ",user=";
        private const string PARAM_PASS = ",pass=";
        private const string PARAM_FOLDER = ",folder=";

        public string Url { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string Folder { get; private set; }

        /// <summary>
        /// Parameterless form: sends the command word alone and leaves all four properties as empty
        /// strings rather than null.
        /// </summary>
        public SetFtpServer()
            : base(COMMAND)
        {
            string methodName = "::SetFtpServer";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            Url = String.Empty;
            UserName = String.Empty;
            Password = String.Empty;
            Folder = String.Empty;

            Message += " (SetFtpServer)";
        }

        /// <summary>
        /// Arguments are concatenated as given, and a null argument becomes an empty field, such as
        /// "user=". The password is kept both in Password and in the parameter text handed to the
        /// base.
        /// </summary>
        public SetFtpServer(string url, string userName, string password, string folder)
            : base(COMMAND, PARAM_URL + url + PARAM_USER + userName + PARAM_PASS + password + PARAM_FOLDER + folder)
        {
            string methodName = "::SetFtpServer";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            Url = url;
            UserName = userName;
            Password = password;
            Folder = folder;

            Message += " (SetFtpServer)";
        }

        /// <summary>
        /// With a positive base count there are three outcomes. "OK server" returns the count with
        /// Error untouched. "ERR server" returns it with Error set and waiting ended. Any other
        /// last item returns 0 and keeps waiting.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // As in EraseUsbContents, this error test comes before the OK test, so a refusal ends
            // waiting with Error set instead of looking incomplete.
            if (data[data.Length - 1] == "ERR server")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": error: " + message);
                WaitingForResponse = false;
                Error = true;
                return result;
            }

            // The Barix will ack with OK server,,,

            if (data[data.Length - 1] != "OK server")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": OK server not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            return result;
        }

    }

    /// <summary>
    /// Sends "volume" with "to=" and the integer, so 10 gives "to=10", and completes on "OK
    /// volume". GetVolume uses the same command word with "to=?" to read the level back.
    /// </summary>
    class SetVolume : BarixCommand_cmd
    {
        private const string className = "SetVolume";

        private const string COMMAND = "volume";
        private const string PARAM = "to=";

        /// <summary>
        /// Holds the value sent; the reply is not parsed for a value in this class.
        /// </summary>
        public int Volume { get; private set; }

        public SetVolume(int volume)
            : base(COMMAND, PARAM + volume.ToString())
        {
            string methodName = "::SetVolume";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            Volume = volume;

            Message += " (SetVolume)";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK volume,,,

            if (data[data.Length - 1] != "OK volume")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": OK volume not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            return result;
        }

    }

    /// <summary>
    /// Queries the level by sending "volume" with "to=?". The level is read from the first item
    /// that contains "volume=" and whose text after '=' parses as an integer.
    /// </summary>
    class GetVolume : BarixCommand_cmd
    {
        private const string className = "GetVolume";

        private const string COMMAND = "volume";
        private const string PARAM = "to=?";

        public int Volume { get; private set; }
        /// <summary>
        /// Derived in CreateResponse as Volume * 5, so a level of 12 gives 60.
        /// </summary>
        public int VolumePercentage { get; private set; }


        public GetVolume()
            : base(COMMAND, PARAM)
        {
            string methodName = "::GetVolume";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            Volume = 0;
            VolumePercentage = 0;

            Message += " (GetVolume)";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            Volume = 0;
            VolumePercentage = 0;

            // Both outputs were just set to 0, so every later exit that finds no reading,
            // including this null Response case, leaves them at 0. A non-positive base result
            // returns before the reset and keeps the earlier values.
            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK volume,to=(volume),,,ACK wiz_get_volume(),(volume),database saved,,,OK volume,,,

            if (data[data.Length - 1] != "OK volume")
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": OK volume not found: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // -------------------------------------

            bool caughtException = false;

            try
            {
                // Error stays true unless a volume value is parsed below.
                Error = true;

                int index = 0;

                while (index < data.Length)
                {
                    string dataItem = data[index++];

                    // The Barix will ack with OK volume,to=(volume),,,ACK wiz_get_volume(),(volume),database saved,,,OK volume,,,
                    if ((dataItem == "ACK volume") || (dataItem == "OK volume"))
                    {
                        // ACK and OK items are skipped and mark caughtException, which suppresses
                        // the final Error warning.
                        caughtException = true;
                        continue;
                    }

                    // The Barix will ack with OK volume,to=(volume),,,ACK wiz_get_volume(),(volume),database saved,,,OK volume,,,
                    if (dataItem.Contains("volume="))
                    {
                        // Splitting on '=' turns "volume=12" into ["volume","12"], so Volume
                        // becomes 12 and VolumePercentage 60. "volume=" leaves an empty second
                        // part that fails TryParse, and the scan continues. Any parts after the
                        // second are ignored.
                        string[] dataItems = dataItem.Split('=');

                        if ((dataItems != null) && (dataItems.Length > 1))
                        {
                            int vol;

                            if (int.TryParse(dataItems[1], out vol))
                            {
                                Volume = vol;
                                VolumePercentage = Volume * 5;
                                Error = false;
                                // The first value that parses wins; later items are not examined.
                                break;
                            }
                            continue;
                        }
                        continue;
                    }
                }
            }
                // -------------------------------------
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": Response exception: " + ex.ToString());
            }
            // -------------------------------------

            if (Error)
            {
                if (!caughtException)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                        4,
                        className + methodName + ": Error: " + message);
                }
            }
            return result;
        }

    }

    /// <summary>
    /// Sends "setsrc" with ip, port and priority fields and completes when the last item is "OK
    /// setsrc".
    /// </summary>
    class SetAudioStreamSource : BarixCommand_cmd
    {
        private const string className = "SetAudioStreamSource";

        private const string COMMAND = "setsrc";
        private const string PARAM_IP = "ip=";
        private const string PARAM_PORT = ",port=";
        private const string PARAM_PRI = ",pri=";

        public string SourceAddress { get; private set; }
        public int Port { get; private set; }
        public BarixCustomFirmwareStreamPriority Priority { get; private set; }

        /// <summary>
        /// The priority field is the enum's ToString() text, which is the member name for a defined
        /// value, not its number. The address is inserted as given and the port in decimal.
        /// </summary>
        public SetAudioStreamSource(string sourceAddress, int port, BarixCustomFirmwareStreamPriority priority)
            : base(COMMAND, PARAM_IP + sourceAddress + PARAM_PORT + port.ToString() + PARAM_PRI + priority.ToString())
        {
            string methodName = "::SetAudioStreamSource";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);


            // -------------------------------------

            SourceAddress = sourceAddress;
            Port = port;
            Priority = priority;

            Message += " (SetAudioStreamSource)";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK setsrc,,,

            if (data[data.Length - 1] != "OK setsrc")
            {
                // A missing closing token here is not logged. The method only sets
                // WaitingForResponse and returns 0.
                WaitingForResponse = true;
                return 0;
            }

            return result;
        }

    }

    /// <summary>
    /// Sends "getsrc" and reads up to three source entries into Url1 (high), Url2 (medium) and Url3
    /// (low). Each entry is a priority keyword followed by an address item and a port item.
    /// </summary>
    class ListAudioSources : BarixCommand_cmd
    {
        private const string className = "ListAudioSources";

        private const string COMMAND = "getsrc";

        public string Url1 { get; private set; }
        public string Url2 { get; private set; }
        public string Url3 { get; private set; }


        public ListAudioSources()
            : base(COMMAND)
        {
            string methodName = "::ListAudioSources";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            Url1 = "0.0.0.0:0";
            Url2 = "0.0.0.0:0";
            Url3 = "0.0.0.0:0";

            Message += " (ListAudioSources)";
        }

        /// <summary>
        /// Fills the URLs only after the closing token is confirmed, so a reply that is still
        /// incomplete changes none of them.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK getsrc,,,

            if (data[data.Length - 1] != "OK getsrc")
            {
                // As in SetAudioStreamSource, no warning is logged when the closing token is
                // missing.
                WaitingForResponse = true;
                return 0;
            }

            // -------------------------------------

            int index = 0;

            while (index < data.Length)
            {
                // Items that match no keyword, such as the closing "OK getsrc", fall through, and
                // the loop moves on.
                string dataItem = data[index++];

                // The Barix will ack with ACK getsrc,high,ip,port,medium,ip,port,low,ip,port,SHOW getsrc,high,ip,port,medium,ip,port,low,ip,port,OK getsrc
                if ((dataItem == "ACK getsrc") || (dataItem == "SHOW getsrc"))
                {
                    continue;
                }

                // The Barix will ack with ACK getsrc,high,ip,port,medium,ip,port,low,ip,port,SHOW getsrc,high,ip,port,medium,ip,port,low,ip,port,OK getsrc
                if (dataItem == "high")
                {
                    // Takes the next two items as address and port and skips past them, so
                    // "high","h","p" gives Url1 "h:p". When both the ACK and the SHOW sections
                    // list an entry, the later one overwrites the earlier.
                    Url1 = data[index] + ":" + data[index + 1];
                    index += 2;
                    continue;
                }

                // The Barix will ack with ACK getsrc,high,ip,port,medium,ip,port,low,ip,port,SHOW getsrc,high,ip,port,medium,ip,port,low,ip,port,OK getsrc
                if (dataItem == "medium")
                {
                    Url2 = data[index] + ":" + data[index + 1];
                    index += 2;
                    continue;
                }

                // The Barix will ack with ACK getsrc,high,ip,port,medium,ip,port,low,ip,port,SHOW getsrc,high,ip,port,medium,ip,port,low,ip,port,OK getsrc
                if (dataItem == "low")
                {
                    Url3 = data[index] + ":" + data[index + 1];
                    index += 2;
                    continue;
                }
            }

            // -------------------------------------

            return result;
        }
    }

    /// <summary>
    /// Reads one digital output by sending "getio" with "DO=" and the output's integer value. The
    /// first "DO" item of the reply is decoded into OutputNumber and OutputLevel.
    /// </summary>
    class GetDigitalOutput : BarixCommand_cmd
    {
        private const string className = "GetDigitalOutput";

        private const string COMMAND = "getio";
        private const string PARAM = "DO=";

        /// <summary>
        /// Set from the request in the constructor, then overwritten by the output number parsed
        /// from the reply. The code does not compare the two.
        /// </summary>
        public BarixCustomFirmwareDigitalOutput OutputNumber { get; private set; }
        public BarixCustomFirmwareDigitalOutputState OutputLevel { get; private set; }


        /// <summary>
        /// The enum is cast to int so the parameter carries a number; a member whose value is 0
        /// gives "DO=0".
        /// </summary>
        public GetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber)
            : base(COMMAND, PARAM + (int)outputNumber)
        {
            string methodName = "::GetDigitalOutput";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            OutputNumber = outputNumber;

            Message += " (GetDigitalOutput)";
        }

        /// <summary>
        /// Decodes only after "OK getio" is confirmed as the last item; until then both properties
        /// keep their previous values.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + methodName);

            // -------------------------------------

            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (result <= 0)
            {
                return result;
            }

            // -------------------------------------

            if (Response == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": this.Response == null");
                return 0;
            }

            // -------------------------------------
            string message = Response.Message;

            if (String.IsNullOrEmpty(message))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + message);
                return result;
            }

            // -------------------------------------

            string[] data = message.Split(',');
            if ((data == null) || (data.Length == 0))
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName +
                    ": unknown message format: data == null || data.Length <= 0: " + message);
                WaitingForResponse = true;
                return 0;
            }

            // The Barix will ack with OK getio,,,

            if (data[data.Length - 1] != "OK getio")
            {
                WaitingForResponse = true;
                return 0;
            }

            // -------------------------------------
            bool caughtException = false;
            try
            {
                // Error starts true and is cleared only once a DO item is decoded.
                Error = true;

                int index = 0;

                while (index < data.Length)
                {
                    string dataItem = data[index++];

                    // The Barix will ack with ACK getio,DO0=1,SHOW getio,DO0=1,OK getio
                    if ((dataItem == "ACK getio") || (dataItem == "SHOW getio") || (dataItem == "OK getio"))
                    {
                        // ACK, SHOW and OK items are skipped and mark caughtException, which
                        // suppresses the final Error warning.
                        caughtException = true;
                        continue;
                    }

                    // The Barix will ack with ACK getio,DO0=1,SHOW getio,DO0=1,OK getio
                    if (dataItem.Contains("DO"))
                    {
                        // Reads single characters, so "DO0=1" gives output 0 from position 2 and
                        // level 1 from the character after '='. Only one digit is read for each
                        // value. Contains matches "DO" anywhere in the item, and the enum casts
                        // accept any int without checking that it names a member.
                        int outputIndex = dataItem[2] - '0';    // Ascii to Int conversion
                        // The level is the first character after '=' in the DO item, also
                        // turned into a number by subtracting '0'.
                        int outputLevel = dataItem[dataItem.IndexOf('=') + 1] - '0'; // Ascii to Int conversion

                        OutputNumber = (BarixCustomFirmwareDigitalOutput)outputIndex;
                        OutputLevel = (BarixCustomFirmwareDigitalOutputState)outputLevel;
                        Error = false;
                        break;
                    }
                }
            }
                    // -------------------------------------
            catch (Exception ex)
            {
                // An item such as "DO" that is shorter than three characters throws at
                // dataItem[2]. The exception is logged here, and Error stays true.
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    4,
                    className + methodName + ": Response exception: " + ex.ToString());
            }
            // -------------------------------------

            if (Error)
            {
                if (!caughtException)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Warning,
                        4,
                        className + methodName + ": Error: " + message);
                }
            }
            // The positive count is returned whether or not Error is set, so callers read Error to
            // learn whether a level was decoded.
            return result;
        }

    }

}
