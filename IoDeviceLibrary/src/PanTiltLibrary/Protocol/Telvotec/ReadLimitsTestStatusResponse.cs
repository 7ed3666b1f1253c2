namespace PanTiltLibrary.Protocol.Telvotec
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using PanTiltLibrary.Devices;
    using CommonLibrary;
    using CommonLibrary.BaseTypes;

    /// <summary>
    /// 145 read_limits_test_status_response
    ///  3 test status
    ///              0 not yet done
    ///              1 test done - x74 SC
    ///              2 test running
    ///              3 test canceled
    ///              4 test error
    ///   4-11 pan and tilt limits as set or read from amc store
    /// 
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// 
    /// ToString is overridden to store debug vars.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadLimitsTestStatusResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to read limits test status (0x91). Byte 3 holds the test status. Bytes 4-11 hold
        /// four signed big-endian 16-bit limits: pan min, pan max, tilt min, tilt max.
        /// </summary>
        private const string className = "ReadLimitsTestStatusResponse";

        /// <summary>
        /// Read Limit Test command type.
        /// </summary>
        private const byte COMMAND = 0x91;

        /// <summary>
        /// Length of response data
        /// </summary>
        private const int DATA_LENGTH = 9;

        /// <summary>
        /// Index in the response data for pan min.
        /// </summary>
        private const int indexOfPanMinLimit = 4;

        /// <summary>
        /// Index in the response data for pan max.
        /// </summary>
        private const int indexOfPanMaxLimit = 6;

        /// <summary>
        /// Index in the response data for tilt min.
        /// </summary>
        private const int indexOfTiltMinLimit = 8;

        /// <summary>
        /// Index in the response data for tilt max.
        /// </summary>
        private const int indexOfTiltMaxLimit = 10;

        /// <summary>
        /// Index in the response data for status.
        /// </summary>
        private const int indexOfStatus = 3;

        /// <summary>
        /// 172720445-0 PG-150-2403-62
        /// Minimum allowable raw pan angle in the clockwise direction (based on max desired cw-angle = 215 deg, conservatively set at 214 deg)
        /// 22300 in counts = 166875 in /64 counts when having to change units to 8-bit byte
        /// In terms of angle = (((22300 /65535) * 74028) + 144) - 180.01 = +32.08 deg
        /// </summary>
        public const int LIMIT_CLOCKWISE_MIN_RAW = +21100;

        /// <summary>
        /// Maximum allowable raw pan angle in the clockwise direction (based on nom desired cw-angle =215 deg)
        /// ilimit cw = +166973 corresponds to +215.2 deg --> set at 214 deg
        /// 22300 in counts = 166875 in /64 counts when having to change units to 8-bit byte
        /// In terms of angle = (((22300 /65535) * 74028) + 144) - 180.01 = +32.08 deg
        /// binary = 	+166875 (   10100010 00011011 <-- post 65536 correction
        /// </summary>
        public const int LIMIT_CLOCKWISE_MAX_RAW = +22500;

        /// <summary>
        /// Minimum allowable raw pan angle in the counter-clockwise direction (based on max desired ccw-angle = 215 deg, conservatively set at 214 deg)
        /// </summary>
        public const int LIMIT_COUNTERCLOCKWISE_MIN_RAW = -22500;

        /// <summary>
        /// Maximum allowable raw pan angle in the counter-clockwise direction (based on nom desired ccw-angle = +215 deg)
        /// </summary>
        public const int LIMIT_COUNTERCLOCKWISE_MAX_RAW = -21100;

        /// <summary>
        /// Minimum allowable raw tilt angle in the upward direction (based on max desired up-angle = +53.5 deg, conservatively set at 53 deg)
        /// </summary>
        public const int LIMIT_UP_MIN_RAW = +9600;

        /// <summary>
        /// Maximum allowable raw tilt angle in the upward direction (based on nom desired up-angle = 85 deg,  conservatively set at 82.8 deg)
        /// </summary>
        public const int LIMIT_UP_MAX_RAW = +11500;

        /// <summary>
        /// Minimum allowable raw tilt angle in the downward direction (based on nom desired down-angle = -88 deg, protects minimum 2 deg overshoot after desired -90 deg vertical)
        /// </summary>
        public const int LIMIT_DOWN_MIN_RAW = -11500;

        /// <summary>
        /// Minimum allowable raw tilt angle in the downward direction (based on max desired down-angle = -58.5 deg, conservatively set at 57 deg)
        /// </summary>
        public const int LIMIT_DOWN_MAX_RAW = -9600;

        /// <summary>
        /// Read limit test status raw.
        /// </summary>
        public byte StatusRaw
        {
            // The raw byte is returned as is, so values outside 0-4 pass through unchanged.
            get { return this.Data[indexOfStatus]; }

            set
            {
                this.Data[indexOfStatus] = value;
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limit data pan min raw value.
        /// </summary>
        public int RawPanMin
        {
            get
            {
                // The value is sign-extended from 16 bits. For example, bytes 0xA8 0x0C give
                // 0xA80C, which is -22516.
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfPanMinLimit] << 8 | this.Data[indexOfPanMinLimit + 1]));

                return returnValue;
            }

            set
            {
                // Only the low 16 bits are stored, high byte first, so values outside the short
                // range wrap.
                this.Data[indexOfPanMinLimit] = (byte)(value >> 8);
                this.Data[indexOfPanMinLimit + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limit data pan max raw value.
        /// </summary>
        public int RawPanMax
        {
            get
            {
                // Same signed 16-bit decode as RawPanMin, at bytes 6-7.
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfPanMaxLimit] << 8 | this.Data[indexOfPanMaxLimit + 1]));

                return returnValue;
            }

            set
            {
                this.Data[indexOfPanMaxLimit] = (byte)(value >> 8);
                this.Data[indexOfPanMaxLimit + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limit data tilt min raw value.
        /// </summary>
        public int RawTiltMin
        {
            get
            {
                // Same signed 16-bit decode, at bytes 8-9.
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfTiltMinLimit] << 8 | this.Data[indexOfTiltMinLimit + 1]));

                return returnValue;
            }

            set
            {
                this.Data[indexOfTiltMinLimit] = (byte)(value >> 8);
                this.Data[indexOfTiltMinLimit + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limit data tilt max raw value.
        /// </summary>
        public int RawTiltMax
        {
            get
            {
                // Same signed 16-bit decode, at bytes 10-11.
                var returnValue = unchecked((int)(short)((short)this.Data[indexOfTiltMaxLimit] << 8 | this.Data[indexOfTiltMaxLimit + 1]));

                return returnValue;
            }

            set
            {
                this.Data[indexOfTiltMaxLimit] = (byte)(value >> 8);
                this.Data[indexOfTiltMaxLimit + 1] = (byte)(value & 0xFF);
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limits status.
        /// </summary>
        public ReadLimitsStatusType Status
        {
            get
            {
                // The cast does not check the range. A byte above 4 gives an enum value with no
                // named member, and no exception is thrown.
                return (ReadLimitsStatusType)this.StatusRaw;
            }

            set
            {
                // The value goes through StatusRaw, so the debug message is refreshed twice.
                this.StatusRaw = (byte)value;
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the read data limits.
        /// </summary>
        public List<SoftLimitType> Limits
        {
            get
            {
                // The list order is fixed: counterclockwise (pan min), clockwise (pan max), down
                // (tilt min), up (tilt max). The setter below relies on the same order.
                var returnValue = new List<SoftLimitType>();

                // All four entries share this one default CoordinatesRawType instance.
                var coordinatesRaw = new CoordinatesRawType();

                // Pan min
                var boundedIntegerType = new ConstrainedIntegerType(this.RawPanMin, LIMIT_COUNTERCLOCKWISE_MIN_RAW, LIMIT_CLOCKWISE_MAX_RAW);
                var softLimitType = new SoftLimitType();
                softLimitType.UpdateProperties(AxisDirectionType.Counterclockwise, (int)boundedIntegerType, coordinatesRaw);
                returnValue.Add(softLimitType);

                // Pan Max
                boundedIntegerType = new ConstrainedIntegerType(this.RawPanMax, LIMIT_COUNTERCLOCKWISE_MIN_RAW, LIMIT_CLOCKWISE_MAX_RAW);
                softLimitType = new SoftLimitType();
                softLimitType.UpdateProperties(AxisDirectionType.Clockwise, (int)boundedIntegerType, coordinatesRaw);
                returnValue.Add(softLimitType);

                // Tilt Min
                boundedIntegerType = new ConstrainedIntegerType(this.RawTiltMin, LIMIT_DOWN_MIN_RAW, LIMIT_UP_MAX_RAW);
                softLimitType = new SoftLimitType();
                softLimitType.UpdateProperties(AxisDirectionType.Down, (int)boundedIntegerType, coordinatesRaw);
                returnValue.Add(softLimitType);

                // Tilt Max
                boundedIntegerType = new ConstrainedIntegerType(this.RawTiltMax, LIMIT_DOWN_MIN_RAW, LIMIT_UP_MAX_RAW);
                softLimitType = new SoftLimitType();
                softLimitType.UpdateProperties(AxisDirectionType.Up, (int)boundedIntegerType, coordinatesRaw);
                returnValue.Add(softLimitType);

                return returnValue;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // Indices 0-3 must follow the getter's order. A list with fewer than four entries
                // throws ArgumentOutOfRangeException after some bytes have already been written.
                this.RawPanMin = (int)value[0].AngleRaw;
                this.RawPanMax = (int)value[1].AngleRaw;
                this.RawTiltMin = (int)value[2].AngleRaw;
                this.RawTiltMax = (int)value[3].AngleRaw;

                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the ReadLimitsTestStatusResponse class.
        /// </summary>
        public ReadLimitsTestStatusResponse(MoxaResponse response)
            : base(response, ReadLimitsTestStatusResponse.COMMAND)
        {
            const string methodName = "::ReadLimitsTestStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // This trace reads bytes up to index 11, so the wrapped response must carry them.
            var message = className + methodName + ": StatusRaw.=" + this.StatusRaw.ToString() + ", RawPanMin=" + this.RawPanMin.ToString() + ", RawPanMax=" + this.RawPanMax.ToString() + ", RawTiltMin=" + this.RawTiltMin.ToString() + ", RawTiltMax=" + this.RawTiltMax.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, message);
        }

        /// <summary>
        /// Initializes a new instance of the ReadLimitsTestStatusResponse class.
        /// </summary>
        public ReadLimitsTestStatusResponse()
            : base(ReadLimitsTestStatusResponse.COMMAND, ReadLimitsTestStatusResponse.DATA_LENGTH)
        {
            const string methodName = "::ReadLimitsTestStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }

        /// <summary>
        /// ReadLimitsTestStatusResponse->status
        /// 0 = Test not run
        /// 1 = Test done
        /// 2 = Test running
        /// 3 = Test canceled
        /// 4 = Test error
        /// </summary>
        public enum ReadLimitsStatusType : byte
        {
            Test_not_run = 0,
            Test_completed = 1,
            Test_running = 2,
            Test_canceled = 3,
            Test_error = 4,
        }
    }
}
