using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to GetCpuDetails.
    /// The TELVOTEC should respond to this request with a GetCpuDetails response
    /// which echos the GetCpuDetails request.
    ///
    /// This response has a variable length, depending on how many CPUs are reported by the TELVOTEC.
    /// The reference to all interesting values is expressed as an offset from the number of CPUs.
    /// If the TELVOTEC does not return the indicated number of CPUs, the extra fields are expected to
    /// contain 0xff.
    /// </summary>
    [ComVisible(false)]
    public class GetCpuDetailedStatus : MassNotificationResponse
    {
        private const string className = "GetCpuDetailedStatus";

        /// <summary>
        /// Command code.
        /// </summary>
        private const byte COMMAND = 0x55;

        /* Indexes for each property in the Data[] array. */
        private const int indexOfCpuPackagePower = 4;
        private const int indexOfCpuCorePower = 5;
        private const int indexOfCpuTotalLoad = 6;
        private const int indexOfCpuBusSpeed = 7;
        private const int indexOfCpuCount = 8;
        /// <summary>
        /// Temperatures begin at index 9 with one byte per CPU, followed by the loads and then the
        /// clock frequencies.
        /// </summary>
        private const int indexOfTemperatures = 9;

        /* Note that indexes 'Loads' and 'Clock Frequencies' are calculated based
         * on the actual number of CPUs reported.
         */
        private int indexOfLoads;
        private int indexOfClockFrequencies;

        /* Minimum length of each piece of information given in Data[]. */
        const int minimumDataLength = 13;

        /// <summary>
        /// Minimum length of this packet.
        /// </summary>
        public const int MINIMUM_LENGTH = 18;

        /// <summary>
        /// Gets the CPU count.
        /// </summary>
        protected byte CpuCount
        {
            get
            {
                return Data[indexOfCpuCount];
            }

            set
            {
                Data[indexOfCpuCount] = value;
            }
        }

        /// <summary>
        /// Gets the amount of power the CPUs are using.
        /// </summary>
        protected float CpuPackagePower
        {
            get
            {
                // Stored in tenths: a byte of 45 reads as 4.5, and the setter truncates anything
                // finer.
                return ((float)Data[indexOfCpuPackagePower]) / 10;
            }

            private set
            {
                Data[indexOfCpuPackagePower] = (byte)(value * 10);
            }
        }

        /// <summary>
        /// Gets the amount of power the cores are using.
        /// </summary>
        protected float CpuCorePower
        {
            get
            {
                return ((float)Data[indexOfCpuCorePower]) / 10;
            }

            private set
            {
                Data[indexOfCpuCorePower] = (byte)(value * 10);
            }
        }

        /// <summary>
        /// Gets the cumulative load on the CPUs.
        /// </summary>
        public float CpuTotalLoad
        {
            get
            {
                return (float)Data[indexOfCpuTotalLoad];
            }

            private set
            {
                // Adds 0.5 before the byte cast to round to nearest; values of 255.5 or more do
                // not fit the byte.
                Data[indexOfCpuTotalLoad] = (byte)(value + 0.5); // Round to nearest
            }
        }

        /// <summary>
        /// Gets the bus speed in MHz.
        /// </summary>
        protected float CpuBusSpeed
        {
            get
            {
                return (float)Data[indexOfCpuBusSpeed] * 10;
            }

            private set
            {
                // Stored in tens of MHz: 100 MHz is stored as 10, and 105 MHz truncates to 10.
                Data[indexOfCpuBusSpeed] = (byte)(value / 10); // Divide by 10 to reduce to a single byte.
            }
        }

        /// <summary>
        /// Gets the CPU temperature(s).
        /// </summary>
        protected float[] Temperatures
        {
            get
            {
                List<float> temperatures = new List<float>();

                for (int j = 0; j < CpuCount; j++)
                {
                    temperatures.Add((float)Data[indexOfTemperatures + j]);
                }

                return (temperatures.ToArray());
            }

            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value == null");
                }

                int j = 0;

                // Writes one byte per supplied value; the array is not checked against CpuCount.
                for (; j < value.Length; j++)
                {
                    Data[indexOfTemperatures + j] = (byte)(value[j] + 0.5);  // Round to nearest
                }

                // Any CPU without a supplied value is filled with 0xff.
                for (; j < CpuCount; j++)
                {
                    Data[indexOfTemperatures + j] = 0xff;
                }
            }
        }

        /// <summary>
        /// Gets the CPU load(s).
        /// </summary>
        protected float[] Loads
        {
            get
            {
                List<float> loads = new List<float>();

                for (int j = 0; j < CpuCount; j++)
                {
                    loads.Add((float)Data[indexOfLoads + j]);
                }

                return (loads.ToArray());
            }

            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value == null");
                }

                int j = 0;

                for (; j < value.Length; j++)
                {
                    Data[indexOfLoads + j] = (byte)(value[j] + 0.5);  // Round to nearest
                }

                for (; j < CpuCount; j++)
                {
                    Data[indexOfLoads + j] = 0xff;
                }
            }
        }

        /// <summary>
        /// Gets the CPU clock frequency(ies).
        /// </summary>
        protected float[] ClockFrequencies
        {
            get
            {
                List<float> clockFrequencies = new List<float>();

                for (int j = 0; j < CpuCount; j++)
                {
                    clockFrequencies.Add(((float)Data[indexOfClockFrequencies + j]) * 10);
                }

                return (clockFrequencies.ToArray());
            }

            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value == null");
                }

                int j = 0;

                for (; j < value.Length; j++)
                {
                    // Frequencies are truncated to tens, the same scale as the bus speed.
                    Data[indexOfClockFrequencies + j] = (byte)(((float)value[j]) / 10);
                }

                for (; j < CpuCount; j++)
                {
                    Data[indexOfClockFrequencies + j] = 0xff;
                }
            }
        }

        /// <summary>
        /// Gets a CpuDetailedStatusType object representing the TELVOTEC CPU status details.
        /// </summary>
        public CpuDetailedStatusType CpuStatusDetails { get; protected set; }

        /// <summary>
        /// Constructs a GetCpuDetailedStatus response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response">Response whose data is to be examined.</param>
        public GetCpuDetailedStatus(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetCpuDetailedStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The offsets must be set before the array properties are read below.
            indexOfLoads = indexOfTemperatures + CpuCount;
            indexOfClockFrequencies = indexOfLoads + CpuCount;

            CpuStatusDetails = new CpuDetailedStatusType(CpuPackagePower,
                                                         CpuCorePower,
                                                         CpuTotalLoad,
                                                         CpuBusSpeed,
                                                         CpuCount,
                                                         Temperatures.ToList(),
                                                         Loads.ToList(),
                                                         ClockFrequencies.ToList());
        }

        /// <summary>
        ///  Constructs a GetCpuDetailedStatus response object based on the information
        ///  about TELVOTEC CPU status given in the CpuDetailedStatusType object.
        ///  Can be the echo response to a GetCpuStatusDetails request.
        /// </summary>
        /// <param name="cpuStatusDetails">
        ///  CpuDetailedStatusType object containing TELVOTEC CPU status details.
        /// </param>
        public GetCpuDetailedStatus(ICpuDetailedStatus cpuStatusDetails)
            : base(COMMAND, minimumDataLength + ((cpuStatusDetails.CpuCount-1) * 3) - 5)
        {
            string traceText_FUNC = className + "::GetCpuDetailedStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            CpuStatusDetails = new CpuDetailedStatusType(cpuStatusDetails);

            // CpuCount must be written first, because the array setters and the offsets below
            // depend on it.
            CpuCount = CpuStatusDetails.CpuCount;
            CpuPackagePower = CpuStatusDetails.CpuPackagePower;
            CpuCorePower = CpuStatusDetails.CpuCorePower;
            CpuTotalLoad = CpuStatusDetails.CpuTotalLoad;
            CpuBusSpeed = CpuStatusDetails.CpuBusSpeed;

            // The offsets must be computed before the array setters below use them.
            indexOfLoads = indexOfTemperatures + CpuCount;
            indexOfClockFrequencies = indexOfLoads + CpuCount;

            Temperatures = CpuStatusDetails.Temperatures.ToArray();
            Loads = CpuStatusDetails.Loads.ToArray();
            ClockFrequencies = CpuStatusDetails.ClockFrequencies.ToArray();

            // The checksum is taken after all fields are written.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }

        /// <summary>
        ///  Construct a response object based on the payload bytes given.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="length"></param>
        public GetCpuDetailedStatus(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string traceText_FUNC = className + "::GetCpuDetailedStatus(byte[], int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, traceText_FUNC);

            // The count byte comes from the supplied data, so the offsets follow whatever count
            // the sender reported.
            indexOfLoads = indexOfTemperatures + CpuCount;
            indexOfClockFrequencies = indexOfLoads + CpuCount;

            CpuStatusDetails = new CpuDetailedStatusType(CpuPackagePower,
                                                         CpuCorePower,
                                                         CpuTotalLoad,
                                                         CpuBusSpeed,
                                                         CpuCount,
                                                         Temperatures.ToList(),
                                                         Loads.ToList(),
                                                         ClockFrequencies.ToList());
        }
    }
}
