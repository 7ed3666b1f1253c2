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
    /// Normal response to GetBatteryDetails.
    /// The TELVOTEC should respond to this request with a GetBatteryDetails response
    /// which echos the GetBatteryDetails request.
    /// </summary>
    [ComVisible(false)]
    public class GetBatteryDetailedStatus : MassNotificationResponse
    {
        private const string className = "GetBatteryDetailedStatus";

        private const byte COMMAND = 0x53;

        /* Indexes for each property in the Data[] array. */
        private const int indexOfStatus = 4;
        private const int indexOfReserved = 5;
        private const int indexOfFaultDetail = 6;
        /// <summary>
        /// Multi-byte fields are little-endian 16-bit values placed one after another from index 6
        /// on; BatteryCharge is a single byte at index 16.
        /// </summary>
        private const int indexOfVoltage = 8;
        private const int indexOfBatteryCurrent = 10;
        private const int indexOfPower = 12;
        private const int indexOfLastCharge = 14;
        private const int indexOfBatteryCharge = 16;

        /* Length of each piece of information given in Data[]. */
        private const int dataLength = 14;

        /* Length of the whole packet */
        public const int LENGTH = 19;

        /// <summary>
        /// Gets the TELVOTEC battery status.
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
        /// Gets the Reserved byte.
        /// </summary>
        protected byte Reserved
        {
            get
            {
                return Data[indexOfReserved];
            }

            set
            {
                Data[indexOfReserved] = value;
            }
        }

        /// <summary>
        /// Gets the device fault.
        /// </summary>
        public UInt16 FaultDetail
        {
            get
            {
                return (UInt16)(Data[indexOfFaultDetail] |
                                (Data[indexOfFaultDetail + 1] << 8));
            }

            private set
            {
                Data[indexOfFaultDetail] = (byte)value;             // LSB
                Data[indexOfFaultDetail + 1] = (byte)(value >> 8);  // MSB
            }
        }

        /// <summary>
        /// Gets the battery output voltage.
        /// </summary>
        protected Int16 Voltage
        {
            get
            {
                // The signed 16-bit value is in hundredths: for example 1250 reads as 12.50 in the
                // constructor.
                return (Int16)(Data[indexOfVoltage] |
                               (Data[indexOfVoltage + 1] << 8));
            }

            private set
            {
                Data[indexOfVoltage] = (byte)value;             // LSB
                Data[indexOfVoltage + 1] = (byte)(value >> 8);  // MSB
            }
        }

        /// <summary>
        /// Gets the current from the battery.
        /// </summary>
        protected Int16 BatteryCurrent
        {
            get
            {
                return (Int16)(Data[indexOfBatteryCurrent] |
                               (Data[indexOfBatteryCurrent + 1] << 8));
            }

            private set
            {
                Data[indexOfBatteryCurrent] = (byte)value;             // LSB
                Data[indexOfBatteryCurrent + 1] = (byte)(value >> 8);  // MSB
            }
        }

        /// <summary>
        /// Gets the power to/from the battery (negative values indicate that battery is discharging)
        /// </summary>
        protected Int16 Power
        {
            get
            {
                return (Int16)(Data[indexOfPower] |
                               (Data[indexOfPower + 1] << 8));
            }

            private set
            {
                Data[indexOfPower] = (byte)value;             // LSB
                Data[indexOfPower + 1] = (byte)(value >> 8);  // MSB
            }
        }

        /// <summary>
        /// Gets the last charge value for battery.
        /// </summary>
        protected Int16 LastCharge
        {
            get
            {
                return (Int16)(Data[indexOfLastCharge] |
                               (Data[indexOfLastCharge + 1] << 8));
            }

            private set
            {
                Data[indexOfLastCharge] = (byte)value;             // LSB
                Data[indexOfLastCharge + 1] = (byte)(value >> 8);  // MSB
            }
        }

        /// <summary>
        /// Gets the battery charge value for battery.
        /// (0-255, where 255=100% charged, 0=0% charged)
        /// </summary>
        protected byte BatteryCharge
        {
            get
            {
                return Data[indexOfBatteryCharge];
            }

            set
            {
                Data[indexOfBatteryCharge] = value;
            }
        }

        /// <summary>
        /// Gets a BatteryDetailedStatusType object containing the battery detailed status
        /// communicated via this response object.
        /// </summary>
        public BatteryDetailedStatusType BatteryDetailedStatus { get; protected set; }

        /// <summary>
        /// Constructs a GetBatteryDetailedStatus response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response">MassNotificationResponse object on which to base this object.</param>
        public GetBatteryDetailedStatus(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetBatteryDetailedStatus";
            // The event id passed here is the constant 16, the same value used as the literal in
            // the other trace calls.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,indexOfBatteryCharge, traceText_FUNC);

            // Voltage, current and last charge are divided by 100 to give decimals; Power and
            // BatteryCharge are passed through unscaled.
            BatteryDetailedStatus = new BatteryDetailedStatusType((OperationalStatusType)Status,
                                                                      Reserved,
                                                                      FaultDetail,
                                                                      ((double)Voltage) / 100,
                                                                      ((double)BatteryCurrent) / 100,
                                                                      Power,
                                                                      ((double)LastCharge) / 100,
                                                                      BatteryCharge);
        }

        /// <summary>
        ///  Constructs a GetBatteryDetailedStatus response object based on the information
        ///  about TELVOTEC battery's status given in the BatteryDetailedStatusType object.
        ///  Can be the echo response to a GetBatteryDetailedStatus request.
        /// </summary>
        /// <param name="statusDetails">
        ///  BatteryDetailedStatusType object containing TELVOTEC battery status details.
        /// </param>
        public GetBatteryDetailedStatus(BatteryDetailedStatusType statusDetails)
            : base(COMMAND, dataLength)
        {
            string traceText_FUNC = className + "::GetBatteryDetailedStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,indexOfBatteryCharge, traceText_FUNC);

            BatteryDetailedStatus = new BatteryDetailedStatusType(statusDetails);

            Status = (byte)BatteryDetailedStatus.Status;
            Reserved = BatteryDetailedStatus.Reserved;
            FaultDetail = (UInt16)BatteryDetailedStatus.FaultDetail;
            // Multiplying by 100 and casting truncates: 12.345 becomes 1234. Values above 327.67
            // overflow the Int16.
            Voltage = (Int16)(BatteryDetailedStatus.Voltage * 100);
            BatteryCurrent = (Int16)(BatteryDetailedStatus.BatteryCurrent * 100);
            Power = BatteryDetailedStatus.Power;
            LastCharge = (Int16)(BatteryDetailedStatus.LastCharge * 100);
            BatteryCharge = BatteryDetailedStatus.BatteryCharge;

            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
