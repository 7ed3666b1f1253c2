using System;
using System.Linq;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to GetPowerModuleDetails.
    /// The TELVOTEC should respond to this request with a GetPowerModuleDetails response
    /// which echos the GetPowerModuleDetails request.
    /// </summary>
    [ComVisible(false)]
    public class GetPowerModuleDetailedStatus : MassNotificationResponse
    {
        private const string className = "GetPowerModuleDetailedStatus";

        /// <summary>
        /// Command code of this reply; getData also writes it into the frame it builds.
        /// </summary>
        protected const byte COMMAND = 0x54;

        /* Indexes for each property in the Data[] array. */
        private const int indexOfStatus = 4;
        private const int indexOfState = 5;
        /// <summary>
        /// State takes bytes 5 to 8, so FaultDetail starts at 9; both are little-endian 32-bit
        /// values.
        /// </summary>
        private const int indexOfFaultDetail = 9;

        /// <summary>
        /// Gets the PowerModule status.
        /// </summary>
        protected byte Status
        {
            get
            {
                return Data[indexOfStatus];
            }

            set
            {
                Data[indexOfStatus] = value;
            }
        }

        /// <summary>
        /// Gets the PowerModule state, expressed as a 32-bit integer.  The bits of the integer
        /// are mapped to the following States:
        ///
        ///  31            3    2      1           0
        /// |---------- ... |-----|-------------|-------------------|
        /// | Reserved      | Idle/ Dispersing/ | Safety Interlock  |
        /// |               | Readying/ Active  | State activated   |
        /// |(Always zero)  | or Fault states   | or released       |
        /// |---------------|-------------------|-------------------|
        /// </summary>
        protected UInt32 State
        {
            get
            {
                return (UInt32)(Data[indexOfState] |
                                (Data[indexOfState + 1] << 8) |
                                (Data[indexOfState + 2] << 16) |
                                (Data[indexOfState + 3] << 24));
            }

            private set
            {
                Data[indexOfState] = (byte)value;             // LSB
                Data[indexOfState + 1] = (byte)(value >> 8);
                Data[indexOfState + 2] = (byte)(value >> 16);
                Data[indexOfState + 3] = (byte)(value >> 24); // MSB
            }
        }

        /// <summary>
        /// Gets additional information about faults.
        /// </summary>
        public UInt32 FaultDetail
        {
            get
            {
                return (UInt32)(Data[indexOfFaultDetail] |
                                (Data[indexOfFaultDetail + 1] << 8) |
                                (Data[indexOfFaultDetail + 2] << 16) |
                                (Data[indexOfFaultDetail + 3] << 24));
            }

            private set
            {
                Data[indexOfFaultDetail] = (byte)value;             // LSB
                Data[indexOfFaultDetail + 1] = (byte)(value >> 8);
                Data[indexOfFaultDetail + 2] = (byte)(value >> 16);
                Data[indexOfFaultDetail + 3] = (byte)(value >> 24); // MSB
            }
        }

        /// <summary>
        /// Constructs a GetPowerModuleDetailedStatus response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response">MassNotificationResponse object on which to base this object.</param>
        public GetPowerModuleDetailedStatus(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetPowerModuleDetailedStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a GetPowerModuleDetailedStatus response object based on the information
        ///  about TELVOTEC power module's status given in the PowerModuleDetailedStatusType object.
        ///  Can be the echo response to a GetPowerModuleDetailedStatus request.
        /// </summary>
        /// <param name="statusDetails">
        ///  PowerModuleDetailedStatusType object containing TELVOTEC power module's status details.
        /// </param>
        public GetPowerModuleDetailedStatus(IPowerModuleDetailedStatusType statusDetails)
            : base(getData(statusDetails), 0, (statusDetails.Length + 5))
        {
            string traceText_FUNC = className + "::GetPowerModuleDetailedStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        public GetPowerModuleDetailedStatus(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string traceText_FUNC = className + "::GetPowerModuleDetailedStatus(byte[], int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        private static byte[] getData(IPowerModuleDetailedStatusType statusDetails)
        {
            string traceText_FUNC = className + "::getData";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // A null argument gives an empty array, but the base constructor call above already
            // reads Length on the argument.
            if (statusDetails == null)
            {
                return new byte[0];
            }

            byte[] data = new byte[0];
            try
            {
                byte[] subdata = new byte[0];
                if (statusDetails != null)
                {
                    subdata = statusDetails.ToArray();
                    if (subdata == null)
                    {
                        subdata = new byte[0];
                    }
                }

                // The 5 extra bytes are the prologue, command, two length bytes and the checksum.
                data = new byte[subdata.Length + 5];

                int i = 0;

                data[i++] = MassNotificationConstants.START_OF_MESSAGE;  // Prologue
                data[i++] = COMMAND;  // Command

                // The length field counts the whole frame, for example a 9-byte payload gives 14,
                // stored low byte first.
                int size = subdata.Length + 5;
                data[i++] = (byte)(size);          // LSB
                data[i++] = (byte)(size >> 8);   // MSB

                while (i < data.Length - 1) /* Don't include checksum in the copying */
                {
                    // The payload is copied starting at frame index 4, which is why the source
                    // index is i - 4.
                    data[i] = subdata[i - 4];
                    i++;
                }

                // The checksum covers everything before it and goes in the last byte.
                data[i] = MassNotificationConstants.CalculateChecksum(data, 0, data.Length - 1);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,2, traceText_FUNC + ": Exception: " + e.Message);
            }

            return data;
        }
    }
}
