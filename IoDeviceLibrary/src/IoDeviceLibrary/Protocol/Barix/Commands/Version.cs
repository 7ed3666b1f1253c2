/*
 * Builds the Barionet "version" request and extracts the hardware type and the command protocol
 * version from its reply. CreateResponse lets the base class extract one reply line and rejects
 * empty and "statechange" lines with 0. It then scans the comma fields for a type/version pair.
 * HardwareType and CommandProtocolVersion are cleared before each scan and stay empty if no pair
 * is found.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// version<br />
    /// <br />Num of Parameters:2
    /// <br />Parameter 1:<br />Value=user
    /// <br />Parameter 2:<br />Value=pass
    /// <br />ANSWER: id name version<br />
    /// Example:<br /> version,BAIOIPG,1.0<br />
    /// <para />
    /// Sent after connect to any module to check hardware and command protocol versions.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Version : BarionetCommand
    {
        private const string className = "Version";
        public const string COMMAND = "version";

        public string HardwareType { get; private set; }

        public string CommandProtocolVersion { get; private set; }

        public Version()
            : base(COMMAND)
        {
            string methodName = "::Version";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = COMMAND;
            this.HardwareType = string.Empty;
            this.CommandProtocolVersion = string.Empty;
        }

        /// <summary>
        /// Looks for a field of the form "type version", with one space between, or a field
        /// followed by a separate version field, and stores both parts. Fields containing
        /// "version" are skipped.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Only one line is taken per call; unlike the other commands there is no retry loop,
            // so a rejected line returns 0.
            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (responseLength > 0)
            {
                if (this.Response == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": this.Response == null");
                    return 0;
                }

                string value = this.Response.Message;

                if (string.IsNullOrEmpty(value))
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": unknown message format: String.IsNullOrEmpty(this.Response.Message) == true: " + value);
                    // An empty message still reports the consumed length rather than 0.
                    return responseLength;
                }

                string[] data = value.Split(',');

                if (data == null || data.Length <= 0)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": unknown message format: data == null || data.Length <= 0: " + value);
                    this.WaitingForResponse = true;
                    return 0;
                }

                if (string.IsNullOrEmpty(data[0]))
                {
                    this.WaitingForResponse = true;
                    this.Response = null;
                    return 0;
                }

                if (data[0].Contains("statechange")) //IgnoreResponse 
                {
                    this.WaitingForResponse = true;
                    this.Response = null;
                    return 0;
                }

                bool ignoreResponse = false;

                try
                {
                    // Preset to true and cleared only when a pair is found, so a reply without one
                    // leaves Error set.
                    this.Error = true;

                    this.HardwareType = string.Empty;
                    this.CommandProtocolVersion = string.Empty;

                    int index = 0;
                    while (index < data.Length)
                    {
                        string value1 = data[index++];

                        // The field is lowered before matching, so "Version" or "VERSION" fields
                        // are skipped as well. A reply made only of such fields leaves
                        // ignoreResponse true.
                        if (value1.ToLower().Contains(COMMAND))
                        {
                            ignoreResponse = true;
                            continue;
                        }

                        // With "version,BAIOIPG,1.0" no field contains a space, so the field and
                        // the one after it are taken as hardware type and protocol version.
                        string[] data1 = value1.Split(' ');
                        // A field with one word, or with more than one space, is paired with the
                        // field that follows it. For "x y z,2.0" the pair becomes ("x y z",
                        // "2.0").
                        if ((data1 == null || data1.Length != 2) && index < data.Length)
                        {
                            data1 = new string[] { value1, data[index++] };
                        }
                        // Reached only for a last field that cannot be split in two. For
                        // "version,BAIOIPG", the field "BAIOIPG" has no successor, so the loop
                        // ends with Error still true.
                        if (data1 == null || data1.Length != 2)
                        {
                            ignoreResponse = true;
                            continue;
                        }

                        ignoreResponse = false;
                        this.Error = false;
                        // WaitingForResponse is cleared here only on success; otherwise it keeps
                        // the value the base set.
                        this.WaitingForResponse = false;
                        this.HardwareType = data1[0];
                        this.CommandProtocolVersion = data1[1];

                        break;
                    }
                }
                catch (Exception exception)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": Response exception: " + exception.ToString());
                }

                if (this.Error && ignoreResponse == false)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": Error: " + value);
                }
            }

            // Returns the base's consumed length whether or not a pair was found; the outcome
            // shows only through Error, WaitingForResponse and the two properties.
            return responseLength;
        }
    }
}
