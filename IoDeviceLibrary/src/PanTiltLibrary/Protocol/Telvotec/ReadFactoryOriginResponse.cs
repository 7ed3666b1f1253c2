namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    ///  Read Factory Origin Response
    ///  
    /// To get response with no errors, return status = 0 
    ///  3-4 pan factory origin in 100ths of deg
    ///  5-6 tilt factory origin in 100ths of deg
    ///  If response error, no encode more parameters.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadFactoryOriginResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to read factory origin (0xD8). Pan is at bytes 3-4 and tilt at 5-6, both signed
        /// big-endian values in hundredths of a degree.
        /// </summary>
        private const string className = "ReadFactoryOriginResponse";

        /// <summary>
        /// Read Factory Origin command.
        /// </summary>
        private const byte COMMAND = 0xD8;

        /// <summary>
        /// Start index of pan data.
        /// </summary>
        private const int indexOfPan = COMMAND_DATA_INDEX;

        /// <summary>
        /// Start index of tilt data.
        /// </summary>
        private const int indexOfTilt = COMMAND_DATA_INDEX + 2;

        /// <summary>
        /// Length of the response in the message
        /// </summary>
        protected const int MOXA_COORDINATE_RESPONSE_LENGTH = 8;

        /// <summary>
        /// Maximum raw pan offset angle
        /// </summary>
        public const int MAXIMUM_RAW_PAN_OFFSET_ANGLE = 500;

        /// <summary>
        /// Minimum raw pan offset angle
        /// </summary>
        public const int MINIMUM_RAW_PAN_OFFSET_ANGLE = -500;

        /// <summary>
        /// Maximum raw tilt offset angle
        /// </summary>
        public const int MAXIMUM_RAW_TILT_OFFSET_ANGLE = 500;

        /// <summary>
        /// Minimum raw tilt offset angle
        /// </summary>
        public const int MINIMUM_RAW_TILT_OFFSET_ANGLE = -500;

        /// <summary>
        /// Set/Get the read factory origin pan raw value.
        /// </summary>
        public int RawPan
        {
            get
            {
                // Signed decode. For example, bytes 0xFE 0x0C give 0xFE0C, which is -500, or -5.00
                // deg.
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfPan] << 8 | this.Data[indexOfPan + 1]));

                return returnValue;
            }

            set
            {
                // Stored high byte first; -500 is written as 0xFE then 0x0C.
                this.Data[indexOfPan] = (byte)(value >> 8);
                this.Data[indexOfPan + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read factory origin tilt raw value.
        /// </summary>
        public int RawTilt
        {
            get
            {
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfTilt] << 8 | this.Data[indexOfTilt + 1]));

                return returnValue;
            }

            set
            {
                this.Data[indexOfTilt] = (byte)(value >> 8);
                this.Data[indexOfTilt + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the ReadFactoryOriginResponse class.
        /// </summary>
        public ReadFactoryOriginResponse(MoxaResponse response)
            : base(response, ReadFactoryOriginResponse.COMMAND)
        {
            const string methodName = "::ReadFactoryOriginResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the ReadFactoryOriginResponse class.
        /// </summary>
        public ReadFactoryOriginResponse()
            : base(ReadFactoryOriginResponse.COMMAND, 1)
        {
            const string methodName = "::ReadFactoryOriginResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
