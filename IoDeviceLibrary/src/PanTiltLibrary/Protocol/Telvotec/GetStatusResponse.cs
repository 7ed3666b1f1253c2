namespace PanTiltLibrary.Protocol.Telvotec
{
    using System;
    using System.Diagnostics;
    using PanTiltLibrary.Devices;
    using CommonLibrary;

    /// <summary>
    /// Get Status Response
    /// ToString is overridden to store debug vars.
    /// 
    /// Return drive status info.
    /// 
    /// 3 get_status_response
    /// 4/5 pan count
    /// 6/7 tilt count
    /// 8/9/10/11 machine status flags
    /// 12/13/14/15 pan drive detail status
    /// 16/17/18/19 tilt drive detail status
    /// 
    /// To get response with no errors, return status = 0
    /// To get response for parameters error, return status = 8 + dmp_err
    /// To get response for command execution failed, return status = 31
    /// 
    /// If response error, no encode more parameters.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetStatusResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to the status command (0x5C). Multi-byte fields are big-endian, and the indices
        /// below are absolute positions in Data. Pan and tilt are signed 16-bit values at 4-5 and
        /// 6-7. Machine, pan-drive and tilt-drive statuses are unsigned 32-bit values at 8-11,
        /// 12-15 and 16-19.
        /// </summary>
        private const string className = "GetStatusResponse";

        /// <summary>
        /// Status command type
        /// </summary>
        private const byte COMMAND = 0x5C;

        /// <summary>
        /// Length of response data.
        /// </summary>
        private const int DATA_LENGTH = 17;

        /// <summary>
        /// Index in the response data for move status.
        /// </summary>
        private const int indexOfMoveStatus = 3;

        /// <summary>
        /// Index in the response data for pan.
        /// </summary>
        private const int indexOfPan = 4;

        /// <summary>
        /// Index in the response data for tilt.
        /// </summary>
        private const int indexOfTilt = 6;

        /// <summary>
        /// Index in the response data for machine status.
        /// </summary>
        private const int indexOfMachineStatus = 8;

        /// <summary>
        /// Index in the response data for pan drive detail status.
        /// </summary>
        private const int indexOfPanDriveDetailStatus = 12;

        /// <summary>
        /// Index in the response data for tilt drive detail status.
        /// </summary>
        private const int indexOfTiltDriveDetailStatus = 16;

        /// <summary>
        /// Set/Get whether pan/tilt is moving.
        /// </summary>
        public bool MoveStatus
        {
            // Only the byte value 1 reads as moving; any other value reads as stopped. The setter
            // writes only 0x00 or 0x01.
            get { return Data[GetStatusResponse.indexOfMoveStatus] == 1; }
            set
            {
                if (value)
                {
                    Data[GetStatusResponse.indexOfMoveStatus] = 0x01;
                }
                else
                {
                    Data[GetStatusResponse.indexOfMoveStatus] = 0x00;
                }

                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the raw horizontal angle, in[-180,+ 180] degrees * 100, lsb=0.01 deg.
        /// </summary>
        public int RawPan
        {
            get
            {
                // The cast to short sign-extends the 16-bit big-endian value. For example, bytes
                // 0xF0 0x60 give 0xF060, which is -4000, or -40.00 deg at 0.01 deg per count.
                var returnValue = unchecked((int)(short)((short)this.Data[GetStatusResponse.indexOfPan] << 8 | this.Data[GetStatusResponse.indexOfPan + 1]));

                return returnValue;
            }

            set
            {
                // Only the low 16 bits are stored, high byte first, so values outside the short
                // range wrap. For example, -4000 is written as 0xF0 then 0x60.
                this.Data[GetStatusResponse.indexOfPan] = (byte)(value >> 8);
                this.Data[GetStatusResponse.indexOfPan + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the raw vertical angle, in[-180,+ 180] degrees * 100, lsb=0.01 deg.
        /// </summary>
        public int RawTilt
        {
            get
            {
                var returnValue = unchecked((int)(short)((short)this.Data[GetStatusResponse.indexOfTilt] << 8 | this.Data[GetStatusResponse.indexOfTilt + 1]));

                return returnValue;
            }

            set
            {
                this.Data[GetStatusResponse.indexOfTilt] = (byte)(value >> 8);
                this.Data[GetStatusResponse.indexOfTilt + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the raw pan and tilt coordinates
        /// </summary>
        public CoordinatesRawType CoordinatesRaw
        {
            get
            {
                // A new value is built from Data on every read, so later writes to RawPan or
                // RawTilt are not reflected in an object already returned.
                return new CoordinatesRawType(this.RawPan, this.RawTilt);
            }
        }

        /// <summary>
        /// Set/Get the pan and tilt coordinates in float degrees
        /// </summary>
        public CoordinatesFloatType CoordinatesFloat
        {
            get
            {
                return new CoordinatesFloatType(ConvertRawAngleToFloat(this.RawPan), ConvertRawAngleToFloat(this.RawTilt));
            }
        }

        /// <summary>
        /// Set/Get the pan and tilt coordinates in int degrees
        /// </summary>
        public CoordinatesIntType CoordinatesInt
        {
            get
            {
                return new CoordinatesIntType(ConvertRawAngleToInt(this.RawPan), ConvertRawAngleToInt(this.RawTilt));
            }
        }

        /// <summary>
        /// Set/Get the raw machine status.
        /// </summary>
        public MachineStatusType MachineStatus
        {
            get
            {
                // Byte 8 is the most significant and byte 11 the least. For example, 00 00 01 02
                // gives 0x00000102.
                var returnValue = (uint)(this.Data[indexOfMachineStatus] << 24 | this.Data[indexOfMachineStatus + 1] << 16 | this.Data[indexOfMachineStatus + 2] << 8 | this.Data[indexOfMachineStatus + 3]);

                return new MachineStatusType(returnValue);
            }
            set
            {
                // A null value is rejected before any byte is written, so Data is left unchanged.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.Data[indexOfMachineStatus] = (byte)(value.RawMachineStatus >> 24 & 0xFF);
                this.Data[indexOfMachineStatus + 1] = (byte)(value.RawMachineStatus >> 16 & 0xFF);
                this.Data[indexOfMachineStatus + 2] = (byte)(value.RawMachineStatus >> 8 & 0xFF);
                this.Data[indexOfMachineStatus + 3] = (byte)(value.RawMachineStatus & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Get the raw status of the pan axis servo drive.
        /// </summary>
        public DriveDetailStatusType PanDriveDetailStatus
        {
            // The protected getter always wraps the raw value as the Amc type. Callers that need
            // the type for a specific drive use GetPanDriveDetailStatus instead.
            protected get
            {
                var returnValue = (uint)(this.Data[indexOfPanDriveDetailStatus] << 24 | this.Data[indexOfPanDriveDetailStatus + 1] << 16 | this.Data[indexOfPanDriveDetailStatus + 2] << 8 | this.Data[indexOfPanDriveDetailStatus + 3]);

                return new AmcDriveDetailStatusType(returnValue);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.Data[indexOfPanDriveDetailStatus] = (byte)(value.RawDriveDetailStatus >> 24 & 0xFF);
                this.Data[indexOfPanDriveDetailStatus + 1] = (byte)(value.RawDriveDetailStatus >> 16 & 0xFF);
                this.Data[indexOfPanDriveDetailStatus + 2] = (byte)(value.RawDriveDetailStatus >> 8 & 0xFF);
                this.Data[indexOfPanDriveDetailStatus + 3] = (byte)(value.RawDriveDetailStatus & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Get the raw status of the tilt axis servo drive.
        /// </summary>
        public DriveDetailStatusType TiltDriveDetailStatus
        {
            // The protected getter always wraps the raw value as the Amc type. Callers that need
            // the type for a specific drive use GetTiltDriveDetailStatus instead.
            protected get
            {
                var returnValue = (uint)(this.Data[indexOfTiltDriveDetailStatus] << 24 | this.Data[indexOfTiltDriveDetailStatus + 1] << 16 | this.Data[indexOfTiltDriveDetailStatus + 2] << 8 | this.Data[indexOfTiltDriveDetailStatus + 3]);

                return new AmcDriveDetailStatusType(returnValue);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this.Data[indexOfTiltDriveDetailStatus] = (byte)(value.RawDriveDetailStatus >> 24 & 0xFF);
                this.Data[indexOfTiltDriveDetailStatus + 1] = (byte)(value.RawDriveDetailStatus >> 16 & 0xFF);
                this.Data[indexOfTiltDriveDetailStatus + 2] = (byte)(value.RawDriveDetailStatus >> 8 & 0xFF);
                this.Data[indexOfTiltDriveDetailStatus + 3] = (byte)(value.RawDriveDetailStatus & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the GetStatusResponse class.
        /// </summary>
        public GetStatusResponse(MoxaResponse response)
            : base(response, GetStatusResponse.COMMAND)
        {
            const string methodName = "::GetStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // This trace reads every field up to index 19, so the wrapped response must carry at
            // least that many data bytes.
            string message = className + methodName + ": MoveStatus=" + this.MoveStatus.ToString() + ", CoordinatesRaw=" + this.CoordinatesRaw.ToString() + ", MachineStatus=" + this.MachineStatus.ToString() + ", PanDriveDetailStatus=" + this.PanDriveDetailStatus.ToString() + ", TiltDriveDetailStatus=" + this.TiltDriveDetailStatus.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, message);
        }

        /// <summary>
        /// Initializes a new instance of the GetStatusResponse class.
        /// </summary>
        public GetStatusResponse()
            : base(GetStatusResponse.COMMAND, GetStatusResponse.DATA_LENGTH)
        {
            const string methodName = "::GetStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // The parameterless form allocates DATA_LENGTH bytes for building a reply; all fields
            // start at zero.
            this.UpdateDebugMessage();
        }

        /// <summary>
        /// Convert the drive detail status into the specific drive.
        /// </summary>
        public DriveDetailStatusType GetPanDriveDetailStatus(PanTiltServoDriveType panTiltServoDriveType)
        {
            const string methodName = "::GetPanDriveDetailStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // The drive type picks how the same raw 32-bit value is interpreted. Only Clearpath_SC
            // and Amc are matched; any other type gets the base DriveDetailStatusType.
            if (panTiltServoDriveType == PanTiltServoDriveType.Clearpath_SC)
            {
                return new ClearPathDriveDetailStatusType(this.PanDriveDetailStatus.RawDriveDetailStatus);
            }
            if (panTiltServoDriveType == PanTiltServoDriveType.Amc)
            {
                return new AmcDriveDetailStatusType(this.PanDriveDetailStatus.RawDriveDetailStatus);
            }

            return new DriveDetailStatusType(this.PanDriveDetailStatus.RawDriveDetailStatus);
        }

        /// <summary>
        /// Convert the drive detail status into the specific drive.
        /// </summary>
        public DriveDetailStatusType GetTiltDriveDetailStatus(PanTiltServoDriveType panTiltServoDriveType)
        {
            const string methodName = "::GetTiltDriveDetailStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // Only Clearpath_SC and Amc are matched here. Any other drive type falls through to
            // the Amc type, unlike the pan axis.
            if (panTiltServoDriveType == PanTiltServoDriveType.Clearpath_SC)
            {
                return new ClearPathDriveDetailStatusType(this.TiltDriveDetailStatus.RawDriveDetailStatus);
            }
            if (panTiltServoDriveType == PanTiltServoDriveType.Amc)
            {
                return new AmcDriveDetailStatusType(this.TiltDriveDetailStatus.RawDriveDetailStatus);
            }

            return new AmcDriveDetailStatusType(this.TiltDriveDetailStatus.RawDriveDetailStatus);
        }
    }
}
