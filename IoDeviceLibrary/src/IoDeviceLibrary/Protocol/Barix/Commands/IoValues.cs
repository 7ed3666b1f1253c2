/*
 * Builds the Barionet "iovalues" request and turns its reply, a list of IO-number/value pairs,
 * into per-category lists. CreateResponse has the base class extract a line and requires its first
 * field to contain "iovalues". It then walks the remaining fields two at a time, routing each pair
 * by IO-number range into relays, digital outputs, digital inputs, analog inputs or temperature
 * sensors. The public properties expose those lists as read-only views, or null when a list field
 * is null. Entries are only appended, so each parsed reply adds to what earlier replies stored in
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// iovalues<br />
    /// <br />Num of Parameters:2
    /// <br />Parameter 1:<br />Value=user
    /// <br />Parameter 2:<br />Value=pass
    /// <para />
    /// Reads all I/O ports.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IoValues : BarionetCommand
    {
        private const string className = "IoValues";
        public const string COMMAND = "iovalues";

        #region Members

        //individual io states are stored here
        private List<Tuple<int, int>> analogInputs;
        /// <summary>
        /// Each list holds (IO number, value) tuples in reply order; the boolean lists hold true
        /// only for a value of exactly "1".
        /// </summary>
        private List<Tuple<int, bool>> digitalInputs;
        private List<Tuple<int, int>> analogOutputs;
        private List<Tuple<int, bool>> digitalOutputs;
        private List<Tuple<int, int>> irOutputs;
        private List<Tuple<int, bool>> relays;
        private List<Tuple<int, int>> temperatureSensors;
        #endregion //Members

        /// <summary>
        /// Kept out of XML serialization. AsReadOnly wraps the live list, so a collection a caller
        /// holds also shows entries added by later parsed replies.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, int>> AnalogInputs
        {
            get
            {
                if (this.analogInputs == null)
                {
                    return null;
                }

                return analogInputs.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, bool>> DigitalInputs
        {
            get
            {
                if (this.digitalInputs == null)
                {
                    return null;
                }

                return digitalInputs.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, int>> AnalogOutputs
        {
            get
            {
                if (this.analogOutputs == null)
                {
                    return null;
                }

                return analogOutputs.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, bool>> DigitalOutputs
        {
            get
            {
                if (this.digitalOutputs == null)
                {
                    return null;
                }

                return digitalOutputs.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, int>> IrOutputs
        {
            get
            {
                if (this.irOutputs == null)
                {
                    return null;
                }

                return irOutputs.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, bool>> Relays
        {
            get
            {
                if (this.relays == null)
                {
                    return null;
                }

                return relays.AsReadOnly();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ReadOnlyCollection<Tuple<int, int>> TemperatureSensors
        {
            get
            {
                if (this.temperatureSensors == null)
                {
                    return null;
                }

                return temperatureSensors.AsReadOnly();
            }
        }

        /// <summary>
        /// Starting with empty lists lets CreateResponse append without null checks; for an
        /// instance built here, the getters return empty collections rather than null.
        /// </summary>
        public IoValues()
            : base(COMMAND)
        {
            string methodName = "::IoValues";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Command = COMMAND;
            this.analogInputs = new List<Tuple<int, int>>();
            this.digitalInputs = new List<Tuple<int, bool>>();
            this.analogOutputs = new List<Tuple<int, int>>();
            this.digitalOutputs = new List<Tuple<int, bool>>();
            this.irOutputs = new List<Tuple<int, int>>();
            this.relays = new List<Tuple<int, bool>>();
            this.temperatureSensors = new List<Tuple<int, int>>();
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            int responseLength = 0;
            int numBytes = 0;

            //check if data buffer contains the whole message
            while (numBytes < dataLength)
            {
                // Every pass hands the base the same startIndex and dataLength, so the base scans
                // from the same point each time. numBytes grows by each returned length and ends
                // the loop once it reaches dataLength.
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
                        // An empty first field, from a line that starts with a comma, clears
                        // Response and makes the loop try again.
                        if (string.IsNullOrEmpty(data[0]))
                        {
                            this.WaitingForResponse = true;
                            this.Response = null;

                            continue;
                        }

                        // The match is a substring test, so any first field containing the word is
                        // accepted; other lines are traced and the loop repeats.
                        if (!data[0].Contains(COMMAND))
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": io not found: " + value);
                            this.WaitingForResponse = true;
                            continue;
                        }

                        try
                        {
                            this.Error = false;
                            // Cleared before the fields are parsed, so a malformed pair still ends
                            // the wait.
                            this.WaitingForResponse = false;

                            // Fields from index 1 on are read as number/value pairs. With an odd
                            // count, the last value read runs past the array and throws; the
                            // exception is caught below, and the pairs already stored are kept.
                            int index = 1;
                            //pairs of io number and io value
                            while (index < data.Length)
                            {
                                // Routing by range, traced for "iovalues,104,0,505,4095": 104 is
                                // above 100 and at most 200, so (104,false) goes to
                                // digitalOutputs. 505 is above 500 and at most 600, so (505,4095)
                                // goes to analogInputs. Any number above 600 goes to
                                // temperatureSensors.
                                int ioNumber = int.Parse(data[index++]);

                                //relay
                                if (ioNumber <= 100)
                                {
                                    bool ioState = false;
                                    // Any value other than the exact string "1" counts as off,
                                    // including "01" or "1" with surrounding spaces.
                                    if (data[index++] == "1")
                                    {
                                        ioState = true;
                                    }

                                    this.relays.Add(new Tuple<int, bool>(ioNumber, ioState));
                                }
                                //digital output
                                else if (ioNumber <= 200)
                                {
                                    bool ioState = false;
                                    if (data[index++] == "1")
                                    {
                                        ioState = true;
                                    }

                                    this.digitalOutputs.Add(new Tuple<int, bool>(ioNumber, ioState));                                    
                                }
                                //digital input
                                else if (ioNumber <= 500)
                                {
                                    // Every number from 201 to 500 counts as a digital input here,
                                    // including those in the 3xx and 4xx ranges.
                                    bool ioState = false;
                                    if (data[index++] == "1")
                                    {
                                        ioState = true;
                                    }

                                    this.digitalInputs.Add(new Tuple<int, bool>(ioNumber, ioState));
                                }
                                //analog input
                                else if (ioNumber <= 600)
                                {
                                    // Analog values are parsed as integers; a non-numeric value
                                    // throws and stops the walk, leaving earlier entries in place.
                                    int ioState = int.Parse(data[index++]);
                                    this.analogInputs.Add(new Tuple<int, int>(ioNumber, ioState));
                                }
                                //temperature sensor
                                else
                                {
                                    int ioState = int.Parse(data[index++]);
                                    this.temperatureSensors.Add(new Tuple<int, int>(ioNumber, ioState));
                                }
                            }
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
                        // not every pair parsed.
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

            // Returns the length from the last base call rather than the total in numBytes.
            return responseLength;
        }
    }
}
