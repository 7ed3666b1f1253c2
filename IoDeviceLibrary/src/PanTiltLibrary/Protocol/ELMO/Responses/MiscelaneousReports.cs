/*
 * Turns a miscellaneous drive report value into readable text, chosen by the WS register number
 * held in Index. Each constructor hands its raw value, byte range or device message to
 * ElmoResponse, which holds Value. Only the (int, UInt32) constructor also records Index. ToString
 * then switches on Index: register 19 prints the whole value, and registers 93, 94 and 95 test
 * single low bits and add one line for each set bit. Any other index yields a fixed text, and
 * InitializeProperties resets Index to zero after the base reset.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.ELMO.Responses
{
    /// <summary>
    /// [WT 0xFF 0x03 XX] - Retrieve miscelaneous drive reports. Where XX = WS[] report number using one to three bytes.
    /// Description: The requested data format depends on the requested WS register. 
    /// </summary>
    [ComVisible(false)]
    public class MiscelaneousReports : ElmoResponse
    {
        #region Constants
        /// <summary>
        /// Prefix for trace messages, joined with member names in the form
        /// "MiscelaneousReports::Name".
        /// </summary>
        private const string className = nameof(MiscelaneousReports);
        #endregion // Constants

        #region Properties
        /// <summary>
        /// The index of the WS register
        /// </summary>
        public int Index { get; private set; }
        #endregion // Properties
        #region Constructors and Initialization
        /// <summary>
        /// Builds a report from an already decoded value. This is the only constructor that records
        /// which WS register the value came from, and ToString depends on that number.
        /// </summary>
        public MiscelaneousReports(int index, UInt32 value)
            : base(value)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(MiscelaneousReports));
            Index = index;
        }

        /// <summary>
        /// This body does not assign Index, so the ToString text depends on whatever Index already
        /// holds, not on the payload.
        /// </summary>
        public MiscelaneousReports(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(MiscelaneousReports));
        }

        /// <summary>
        /// Like the byte-range constructor, this one does not assign Index.
        /// </summary>
        public MiscelaneousReports(IDeviceMessage message)
            : base(message)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(MiscelaneousReports) + "(CommonLibrary.Protocol.IDeviceMessage)");
        }
        #endregion // Constructor and Initializarion

        #region Methods
        /// <summary>
        /// Builds the text by appending one line for each recognised set bit. Bits with no matching
        /// test add nothing, so for a known register with Value 0 the result is just the heading
        /// line.
        /// </summary>
        public override String ToString()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(ToString));

            string errorString = string.Empty;
            switch (Index)
            {
                // Register 19 is not bit-decoded: the heading is followed by the whole Value on
                // its own line.
                case 19:
                    errorString
                        = "WS[19] Reports current following error, for automatic current controller tuning:"
                        + System.Environment.NewLine + Value.ToString();
                    break;
                // Only bits b0 to b7 are tested. For example, Value 0x05 sets b0 and b2 and adds
                // the start-bit line and the memory-read CRC line. Any bit above b7 is ignored.
                case 93:
                    errorString
                        = "WS[93] Reports a communication failure between the drive and Heidenhain (EnDat interface) sensor: "
                        + System.Environment.NewLine;
                    // b0
                    if ((Value & 0x00000001) == 0x00000001)
                    {
                        errorString += "The CPU did not receive a start bit within 55 msec of sending a query message to the sensor." + System.Environment.NewLine;
                    }
                    // b1
                    if ((Value & 0x00000002) == 0x00000002)
                    {
                        errorString += "A CRC error occurred during an attempt to select the memory sensor area for a read/write operation." + System.Environment.NewLine;
                    }
                    // b2
                    if ((Value & 0x00000004) == 0x00000004)
                    {
                        errorString += "A CRC error occurred during an attempt to read from the sensor memory." + System.Environment.NewLine;
                    }
                    // b3
                    if ((Value & 0x00000008) == 0x00000008)
                    {
                        errorString += "A CRC error occurred during an attempt to write to the sensor memory." + System.Environment.NewLine;
                    }
                    // b4
                    if ((Value & 0x00000010) == 0x00000010)
                    {
                        errorString += "CRC error during an attempt to read the sensor position." + System.Environment.NewLine;
                    }
                    // b5
                    if ((Value & 0x00000020) == 0x00000020)
                    {
                        errorString += "A CRC error occurred during an attempt to send the sensor a reset command." + System.Environment.NewLine;
                    }
                    // b6
                    if ((Value & 0x00000040) == 0x00000040)
                    {
                        errorString += "A failure was detected during the sensor power up sequence initialization." + System.Environment.NewLine;
                    }
                    // b7
                    if ((Value & 0x00000080) == 0x00000080)
                    {
                        // b7 is the last tested bit for this register, and the lines come out in
                        // bit order from b0 upward.
                        errorString += "The sensor alarm bit is set." + System.Environment.NewLine;
                    }
                    break;
                // Register 94 tests b0 to b6. For example, Value 0x48 sets b3 and b6 and gives the
                // over-voltage line followed by the battery line.
                case 94:
                    errorString
                        = "WS[94] Reports the Heidenhain (EnDat interface) sensor errors: "
                        + System.Environment.NewLine;
                    // b0
                    if ((Value & 0x00000001) == 0x00000001)
                    {
                        errorString += "Light source Failure" + System.Environment.NewLine;
                    }
                    // b1
                    if ((Value & 0x00000002) == 0x00000002)
                    {
                        errorString += "Signal amplitude Erroneous" + System.Environment.NewLine;
                    }
                    // b2
                    if ((Value & 0x00000004) == 0x00000004)
                    {
                        errorString += "Position value Erroneous" + System.Environment.NewLine;
                    }
                    // b3
                    if ((Value & 0x00000008) == 0x00000008)
                    {
                        errorString += "Over voltage" + System.Environment.NewLine;
                    }
                    // b4
                    if ((Value & 0x00000010) == 0x00000010)
                    {
                        errorString += "Under Voltage supply" + System.Environment.NewLine;
                    }
                    // b5
                    if ((Value & 0x00000020) == 0x00000020)
                    {
                        errorString += "Over current" + System.Environment.NewLine;
                    }
                    // b6
                    if ((Value & 0x00000040) == 0x00000040)
                    {
                        errorString += "Change the battery" + System.Environment.NewLine;
                    }
                    break;
                // Register 95 tests only b0 to b4. For example, 0x11 yields the frequency
                // collision and reference point lines, while 0x20 yields only the heading.
                case 95:
                    errorString
                        = "WS[95] Reports the Heidenhain (EnDat interface) sensor warnings: "
                        + System.Environment.NewLine;
                    // b0
                    if ((Value & 0x00000001) == 0x00000001)
                    {
                        errorString += "Frequency collision" + System.Environment.NewLine;
                    }
                    // b1
                    if ((Value & 0x00000002) == 0x00000002)
                    {
                        errorString += "Temperature exceeded" + System.Environment.NewLine;
                    }
                    // b2
                    if ((Value & 0x00000004) == 0x00000004)
                    {
                        errorString += "Light source control reserve Reached" + System.Environment.NewLine;
                    }
                    // b3
                    if ((Value & 0x00000008) == 0x00000008)
                    {
                        errorString += "Battery charge Insufficient" + System.Environment.NewLine;
                    }
                    // b4
                    if ((Value & 0x00000010) == 0x00000010)
                    {
                        errorString += "Reference point Not reached" + System.Environment.NewLine;
                    }
                    break;
                // Any other register number, including the 0 set by InitializeProperties, returns
                // a fixed text without decoding Value.
                default:
                    errorString = "Look it up yourself!";
                    break;
            }

            // Texts for registers 93 to 95 end with a line break; the register 19 and default
            // texts do not.
            return errorString;
        }

        /// <summary>
        /// Runs the base reset first, then clears Index to 0, which sends ToString to the default
        /// branch until Index is given another value.
        /// </summary>
        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(InitializeProperties));

            base.InitializeProperties();
            Index = 0;
        }
        #endregion // Methods
    }
}
