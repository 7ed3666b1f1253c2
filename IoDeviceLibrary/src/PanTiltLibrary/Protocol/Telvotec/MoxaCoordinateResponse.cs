/*
 * Reads a response frame that carries two signed 16-bit big-endian angles, pan at bytes 3–4 and
 * tilt at bytes 5–6. It converts them into raw, float or integer coordinate objects, each with the
 * same list of four offset limits. An instance either wraps a MoxaResponse whose command byte
 * matches, or is built as an empty 8-byte acknowledged frame that the setters fill. Angle
 * conversion uses MoxaResponse's rounding helpers, which treat raw values as hundredths of a
 * degree.
 */
using System;

using System.Diagnostics;
using System.Collections.Generic;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoxaCoordinateResponse : MoxaResponse
    {
        private const string className = "MoxaCoordinateResponse";
        /// <summary>
        /// The payload starts right after the command code at byte 2, so pan occupies bytes 3–4 and
        /// tilt occupies bytes 5–6.
        /// </summary>
        private const int indexOfPan = 3;
        private const int indexOfTilt = 5;

        /// <summary>
        /// Three header bytes, four coordinate bytes and one end marker make 8.
        /// </summary>
        protected const int MOXA_COORDINATE_RESPONSE_LENGTH = 8;

        /// <summary>
        /// Through ConvertRawAngleToInt these raw bounds are ±107 degrees for pan and ±95 degrees
        /// for tilt.
        /// </summary>
        public const int MAXIMUM_RAW_PAN_OFFSET_ANGLE = 10700;
        public const int MINIMUM_RAW_PAN_OFFSET_ANGLE = -10700;

        public const int MAXIMUM_RAW_TILT_OFFSET_ANGLE = 9500;
        public const int MINIMUM_RAW_TILT_OFFSET_ANGLE = -9500;

        public int RawPan
        {
            get
            {
                int i;

                try
                {
                    // The high byte comes first and the result is reinterpreted as signed. For
                    // example, 0xFF 0x38 gives 0xFF38, which is -200 raw, or -2.0 degrees.
                    Int16 pan = (Int16)(((UInt16)Data[indexOfPan]) << 8 | Data[indexOfPan + 1]);

                    i = pan;
                }
                catch (IndexOutOfRangeException e)
                {
                    // If the frame is too short to hold byte 4, the error is logged and a pan of 0
                    // is reported instead of throwing.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::RawPan.get: " + e.ToString());

                    i = 0;
                }

                return i; 
            }
            set
            {
                // Writes the high byte and then the low byte, keeping only the low 16 bits. For
                // example, 40000 is stored as 0x9C40 and reads back as -25536.
                Data[indexOfPan] = (byte)(value >> 8);
                Data[indexOfPan + 1] = (byte)(value);

                UpdateDebugMessage();
            }
        }

        public int RawTilt
        {
            get
            {
                // Uses the same decoding as RawPan but has no catch, so a frame shorter than 7
                // bytes throws here.
                Int16 tilt = (Int16)((((UInt16)Data[indexOfTilt]) << 8) | Data[indexOfTilt + 1]);

                return tilt;
            }
            set
            {
                Data[indexOfTilt] = (byte)(value >> 8);
                Data[indexOfTilt + 1] = (byte)(value);

                UpdateDebugMessage();
            }
        }

        public MoxaCoordinateResponse(MoxaResponse response, byte command) : base(response, command)
        {
            string methodName = "::MoxaCoordinateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // A wrong length is logged but does not throw. Both coordinates are set to -1, which
            // writes 0xFF 0xFF and reads back as -1.
            if (this.DataLength != MOXA_COORDINATE_RESPONSE_LENGTH)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::MoxaCoordinateResponse: Incorrect message length: " + this.DataLength.ToString()) ;

                // If the frame is too short for the setters, the exception is caught and logged,
                // and the object is still constructed.
                try
                {
                    // Unknown coordinates
                    RawPan = -1;
                    RawTilt = -1;
                }
                catch (IndexOutOfRangeException e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::MoxaCoordinateResponse: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// The 4 data bytes give a frame of 4 + 4 = 8 bytes, equal to
        /// MOXA_COORDINATE_RESPONSE_LENGTH, with both coordinates starting at raw 0.
        /// </summary>
        public MoxaCoordinateResponse(byte command) : base(command, 4)
        {
            string methodName = "::MoxaCoordinateResponse(byte, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);


        }

        
        /// <summary>
        /// Pan and tilt are decoded from Data at each call. The four limit values are passed
        /// through to the limit list without any range check.
        /// </summary>
        public CoordinatesRawType GetCoordinatesRaw(int rawPanOffsetMin, int rawPanOffsetMax, int rawTiltOffsetMin, int rawTiltOffsetMax)
        {
            return new CoordinatesRawType (this.RawPan, this.RawTilt, CreateOffsetAngleLimits(rawPanOffsetMin, rawPanOffsetMax, rawTiltOffsetMin, rawTiltOffsetMax));
        }

        /// <summary>
        /// Each angle is rounded to tenths of a degree; for example, raw 1234 becomes 12.3.
        /// </summary>
        public CoordinatesFloatType GetCoordinatesFloat(int rawPanOffsetMin, int rawPanOffsetMax, int rawTiltOffsetMin, int rawTiltOffsetMax)
        {
            return new CoordinatesFloatType(MoxaResponse.ConvertRawAngleToFloat(this.RawPan), MoxaResponse.ConvertRawAngleToFloat(this.RawTilt), CreateOffsetAngleLimits(rawPanOffsetMin, rawPanOffsetMax, rawTiltOffsetMin, rawTiltOffsetMax));
        }

        /// <summary>
        /// Each angle is rounded to whole degrees; for example, raw 1250 becomes 13.
        /// </summary>
        public CoordinatesIntType GetCoordinatesInt(int rawPanOffsetMin, int rawPanOffsetMax, int rawTiltOffsetMin, int rawTiltOffsetMax)
        {
            return new CoordinatesIntType(MoxaResponse.ConvertRawAngleToInt(this.RawPan), MoxaResponse.ConvertRawAngleToInt(this.RawTilt), CreateOffsetAngleLimits(rawPanOffsetMin, rawPanOffsetMax, rawTiltOffsetMin, rawTiltOffsetMax));
        }

        /// <summary>
        /// Always builds exactly four limits in this order: pan counterclockwise with the minimum,
        /// pan clockwise with the maximum, tilt down with the minimum, and tilt up with the
        /// maximum. Each limit gets its own new, default CoordinatesRawType.
        /// </summary>
        protected List <SoftLimitType> CreateOffsetAngleLimits (int rawPanOffsetMin, int rawPanOffsetMax, int rawTiltOffsetMin, int rawTiltOffsetMax)
        {
            string methodName = "::CreateOffsetAngleLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            List <SoftLimitType> limits = new List <SoftLimitType> ();

            SoftLimitType panCounterClockwise = new SoftLimitType ();
            panCounterClockwise.UpdateProperties(AxisDirectionType.Counterclockwise, rawPanOffsetMin, new CoordinatesRawType ());
            limits.Add (panCounterClockwise);

            SoftLimitType panClockwise = new SoftLimitType();
            panClockwise.UpdateProperties(AxisDirectionType.Clockwise, rawPanOffsetMax, new CoordinatesRawType());
            limits.Add(panClockwise);

            SoftLimitType tiltDown = new SoftLimitType();
            tiltDown.UpdateProperties(AxisDirectionType.Down, rawTiltOffsetMin, new CoordinatesRawType());
            limits.Add(tiltDown);

            SoftLimitType tiltUp = new SoftLimitType();
            tiltUp.UpdateProperties(AxisDirectionType.Up, rawTiltOffsetMax, new CoordinatesRawType());
            limits.Add(tiltUp);

            return limits;
        }
    }
}
