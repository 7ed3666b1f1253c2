/*
 * Builds a Barix standard command that asks the device for a dynamically generated file by name,
 * then turns the device's answer into a typed reply chosen by that name. The constructor hands the
 * command text to the base class and keeps the name in FileName. CreateResponse lets the base
 * class gather incoming bytes into a message. Once a complete, error-free message is there, it
 * calls processResponse, which replaces the inherited Response with a wrapper that matches the
 * file name. Names that have no wrapper leave the command waiting for more data.
 */
using System;
using System.Linq;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Get any dynamically generated file from application.
    /// </summary>
    internal class GetDynFile : BarixStandardCommand
    {
        /// <summary>
        /// Used as the prefix of every trace message written by this class, followed by the method
        /// name.
        /// </summary>
        private const string className = nameof(GetDynFile);

        /// <summary>
        /// Command prefix placed before the file name, so GetDynFile("volume.ack") passes
        /// "L=volume.ack" to the base constructor.
        /// </summary>
        public const string COMMAND = "L=";

        /// <summary>
        /// Names of the acknowledgement files the device generates.
        /// </summary>
        public const string BALANCE_ACK = "balance.ack";
        public const string BASS_ACK = "bass.ack";
        public const string TREBLE_ACK = "treble.ack";
        public const string VOLUME_ACK = "volume.ack";
        public const string LOUDNESS_ACK = "loudness.ack";
        public const string PITCH_ACK = "pitch.ack";
        public const string RANDOM_ACK = "random.ack";
        public const string REPEAT_ACK = "repeat.ack";
        public const string FEEDBACK_IN_BYTES_ACK = "fbbyte.ack";
        public const string FEEDBACK_IN_SECONDS_ACK = "fbsec.ack";
        public const string GETACTPLAYLIST_ACK = "getactplaylist.ack";
        public const string GETACTPLAYLISTNAME_ACK = "getactplaylistname.ack";
        public const string GETCONFIG_ACK = "getconfig.ack";
        public const string GETCTS_ACK = "getcts.ack";
        public const string GETLASTCTS_ACK = "getlastcts.ack";
        public const string GETLASTIR_ACK = "getlastir.ack";
        public const string GETLASTPIO_ACK = "getlastpio.ack";
        public const string GETPIO_ACK = "getpio.ack";
        public const string GETPLAYLISTS_ACK = "getplaylists.ack";
        public const string GETSONG_ACK = "getsong.ack";
        public const string GETSONGPATH_ACK = "getsongpath.ack";
        public const string GETSTATE_ACK = "getstate.ack";
        public const string GETVIEWPLAYLIST_ACK = "getviewplaylist.ack";
        /// <summary>
        /// processResponse compares FileName against string literals equal to these constants, so
        /// renaming a constant here also needs the matching case changed there.
        /// </summary>
        public const string NOSUPPORT_ACK = "nosupport.ack";

        /// <summary>
        /// Set only in the constructor; processResponse switches on this exact text to choose the
        /// reply type.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The command text is built in the base-constructor argument, before the body runs, so
        /// FileName is not yet assigned when the base class receives it.
        /// </summary>
        public GetDynFile(string fileName)
            : base(COMMAND + convert(fileName))
        {
            string location = "::" + nameof(GetDynFile);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            FileName = fileName;
            // Appends the class name in parentheses to the message text that the base constructor
            // set.
            Message += " (" + nameof(GetDynFile) + ")";
        }

        /// <summary>
        /// Returns its input unchanged apart from tracing, so the file name goes into the command
        /// exactly as given; it is static because it runs inside the base-constructor call.
        /// </summary>
        private static string convert(string value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            return value;
        }

        /// <summary>
        /// Returns zero for a partial message and otherwise the message length from the base class;
        /// any typed wrapping happens as a side effect on Response.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string location = "::" + nameof(CreateResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // The base call yields the length of a complete message, or zero or less while the
            // data is still partial; nothing is parsed until a whole message is there.
            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (messageLength <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)TelvotecConsole.Program.TraceEvents.RESPONSE, className + location + ": Partial response received");
                // Zero stands for every non-positive base result, so a negative value from the
                // base call is not passed on.
                return 0;
            }

            // Only a finished, error-free exchange is turned into a typed reply; otherwise the raw
            // response stays as it is.
            if (!WaitingForResponse && !Error)
            {
                try
                {
                    // Works by replacing Response, which the base call must already have filled
                    // with the raw reply that the wrapper is built from.
                    processResponse();
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)TelvotecConsole.Program.TraceEvents.RESPONSE, className + location + ": Response created: " + Response.Message);
                }
                catch (System.Xml.XmlException)
                {
                    // A malformed acknowledgement puts the command back into waiting, so the next
                    // data can complete it.
                    WaitingForResponse = true;
                    // Logs the message of whatever Response currently holds, which here is still
                    // the unwrapped one.
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)TelvotecConsole.Program.TraceEvents.FAILURE, className + location + ": Failed to create response: " + Response.Message);
                }
            }

            // The full message length is returned whether or not the reply was wrapped.
            return messageLength;
        }

        /// <summary>
        /// Picks the typed reply from the name of the acknowledgement file that was requested,
        /// wrapping the raw response.
        /// </summary>
        private int processResponse()
        {
            try
            {
                // The match is exact and case-sensitive, so "Volume.ack" falls to the default
                // branch.
                switch (this.FileName)
                {
                    //audio responses
                    case "balance.ack":
                        // Each wrapper takes the current raw Response as input, and the result
                        // replaces it, so the raw reply stays reachable only through the wrapper.
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BalanceResponse(this.Response);
                        break;
                    case "bass.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BassResponse(this.Response);
                        break;
                    case "treble.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.TrebleResponse(this.Response);
                        break;
                    case "volume.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.VolumeResponse(this.Response);
                        break;
                    case "loudness.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.LoudnessResponse(this.Response);
                        break;
                    case "pitch.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.PitchResponse(this.Response);
                        break;

                    //playlist responses
                    case "random.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.RandomResponse(this.Response);
                        break;
                    case "repeat.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.RepeatResponse(this.Response);
                        break;
                    // This name has no constant above, and its reply type comes from the general
                    // Barix responses namespace, not the Standard one.
                    case "discover.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Responses.Discover(this.Response);
                        break;
                    case "fbbyte.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.FeedbackInBytesResponse(this.Response);
                        break;
                    case "fbsec.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.FeedbackInSecondsResponse(this.Response);
                        break;
                    // These two names leave the raw response in place without wrapping it.
                    case "getactplaylist.ack":
                        break;
                    case "getactplaylistname.ack":
                        // The named file is listed among the constants, but no reply type is built
                        // for it; the exception is caught at the end of this method and sets
                        // WaitingForResponse.
                        throw new NotImplementedException(FileName);
                    case "getconfig.ack":
                        throw new NotImplementedException(FileName);
                    case "getcts.ack":
                        throw new NotImplementedException(FileName);
                    case "getlastcts.ack":
                        throw new NotImplementedException(FileName);
                    case "getlastir.ack":
                        throw new NotImplementedException(FileName);
                    case "getlastpio.ack":
                        throw new NotImplementedException(FileName);
                    case "getpio.ack":
                        throw new NotImplementedException(FileName);
                    case "getplaylists.ack":
                        throw new NotImplementedException(FileName);
                    case "getsong.ack":
                        throw new NotImplementedException(FileName);
                    case "getsongpath.ack":
                        throw new NotImplementedException(FileName);
                    case "getstate.ack":
                        throw new NotImplementedException(FileName);
                    case "getviewplaylist.ack":
                        throw new NotImplementedException(FileName);
                    // Like getactplaylist.ack, this name leaves Response unwrapped and, unlike the
                    // throwing cases, does not set WaitingForResponse.
                    case "nosupport.ack":
                        break;
                    // Any exception here, including these NotImplementedExceptions, is caught
                    // below and turns into waiting instead of reaching the caller.
                    default:
                        throw new NotImplementedException(FileName);
                }
                // On success, returns the data length of the Response now set, which is the new
                // wrapper, or the raw reply for the two break-only names.
                return Response.DataLength;
            }
            catch (Exception)
            {
                // The command stays waiting after an unsupported or failed file name; the length
                // of the unwrapped response is returned.
                WaitingForResponse = true;
                return Response.DataLength;
            }
        }
    }
}
