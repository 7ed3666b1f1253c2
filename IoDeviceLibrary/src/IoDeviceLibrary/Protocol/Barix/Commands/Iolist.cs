/*
 * Builds the Barionet "iolist" request and reads the device's reply, which lists how many ports of
 * each kind it has. CreateResponse lets the base class extract a reply line and drops
 * "statechange" notices. It then requires a first field containing "io" and at least eight fields,
 * and parses fields one to seven into the counts. All counts start at 0 and keep that value until
 * a reply parses.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// iolist<br />
    /// <br />Num of Parameters:2
    /// <br />Parameter 1:<br />Value=user
    /// <br />Parameter 2:<br />Value=pass
    /// <para />
    /// ANSWER:<br /> io,Analog_In_Ports,Digital_In_Ports,Analog_Out_Ports,Digital_Out_Ports,IR_Out_Ports,Relay_Ports,Temp_Sensor_Inputs<br />
    /// Example:<br /> io,01,03,01,03,00,02,00<br />
    /// <para />
    /// Sent after connect to any module to check hardware
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Iolist : BarionetCommand
    {
        private const string className = "Iolist";
        public const string COMMAND = "iolist";

        public int AnalogInputCount { get; private set; }

        public int DigitalInputCount { get; private set; }

        public int AnalogOutputCount { get; private set; }

        public int DigitalOutputCount { get; private set; }

        public int IrOutputCount { get; private set; }

        public int RelayCount { get; private set; }

        public int TemperatureSensorCount { get; private set; }

        public Iolist()
            : base(COMMAND)
        {
            string methodName = "::Iolist";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = COMMAND;

            this.AnalogInputCount = 0;
            this.DigitalInputCount = 0;
            this.AnalogOutputCount = 0;
            this.DigitalOutputCount = 0;
            this.IrOutputCount = 0;
            this.RelayCount = 0;
            this.TemperatureSensorCount = 0;
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            int responseLength = 0;
            int numBytes = 0;

            //check if data buffer contains the whole message
            bool findNext = false;
            // Each pass gives the base the same startIndex and dataLength; numBytes only ends the
            // loop once the summed lengths reach dataLength.
            while (numBytes < dataLength)
            {
                responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
                numBytes += responseLength;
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
                        return 0;
                    }

                    string[] data = value.Split(',');

                    if (data != null && data.Length > 0)
                    {
                        if (string.IsNullOrEmpty(data[0]))
                        {
                            this.WaitingForResponse = true;
                            this.Response = null;

                            continue;
                        }

                        // A change notice ends the call with the notice's own DataLength instead
                        // of 0, while WaitingForResponse stays true and no count changes.
                        if (data[0].Contains("statechange")) //IgnoreResponse
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": statechange found: " + value);
                            this.WaitingForResponse = true;

                            //ignore messages
                            return this.Response.DataLength; ;
                        }

                        // The test is a substring match, so any first field containing "io", such
                        // as "iovalues", passes. Other lines set findNext and the loop repeats.
                        if (!data[0].Contains("io"))
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": io not found: " + value);
                            this.WaitingForResponse = true;
                            findNext = true;
                            continue;
                        }

                        // After a skipped line, a reply that does parse still returns length 0.
                        if (findNext == true)
                        {
                            responseLength = 0;
                        }

                        // Fewer than eight fields (the tag plus seven counts) repeat the loop
                        // instead of parsing; fields beyond the eighth are ignored.
                        if (data.Length < 8)
                        {
                            continue;
                        }

                        try
                        {
                            this.Error = false;
                            // Cleared before parsing, so a non-numeric count still ends the wait;
                            // counts parsed before the failing field keep their new values.
                            this.WaitingForResponse = false;

                            // For "io,01,03,01,03,00,02,00" this gives 1 analog input, 3 digital
                            // inputs, 1 analog output, 3 digital outputs, 0 IR outputs, 2 relays
                            // and 0 temperature sensors; leading zeros parse away.
                            this.AnalogInputCount = int.Parse(data[1]);
                            this.DigitalInputCount = int.Parse(data[2]);
                            this.AnalogOutputCount = int.Parse(data[3]);
                            this.DigitalOutputCount = int.Parse(data[4]);
                            this.IrOutputCount = int.Parse(data[5]);
                            this.RelayCount = int.Parse(data[6]);
                            this.TemperatureSensorCount = int.Parse(data[7]);
                        }
                        catch (Exception exception)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": Response exception: " + exception.ToString());
                        }

                        if (this.Error)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": Error: " + value);
                        }
                        // Only one reply line is handled per call; the loop ends here whether or
                        // not parsing threw.
                        break;
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": unknown message format: data == null || data.Length <= 0: " + value);
                        this.WaitingForResponse = true;
                        return 0;
                    }
                }
                else //responseLength <= 0
                {
                    //buffer is not the whole message, return the current message
                    break;
                }
            }

            // Returns the last base call's length, or 0 when findNext was set.
            return responseLength;
        }
    }
}
