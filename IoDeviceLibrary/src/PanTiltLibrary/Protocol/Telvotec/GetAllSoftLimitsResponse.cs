/*
 * Maps the reply to command code 91, which holds four signed 16-bit soft-limit angles and, in
 * longer messages, four more boundary values. The protected SoftLimits getter decodes the angles
 * into SoftLimitType objects in the order counterclockwise, clockwise, down, up, using a zero
 * offset. GetSoftLimits reuses those objects with a caller-given zero offset. The public setter
 * encodes a list in that same order. Whether the boundary bytes are read or written depends on
 * MessageLength being greater than 17, the same test that SoftLimitBoundariesAreValid reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetAllSoftLimitsResponse : MoxaResponse
    {
        private const string className = @"GetAllSoftLimitsResponse";

        private const byte COMMAND = 91;
        /// <summary>
        /// The angle fields start at offset 3 and each is two bytes, high byte first: CCW at 3, CW
        /// at 5, DN at 7, UP at 9.
        /// </summary>
        private const int indexOfAngleCCW = 3;
        private const int indexOfAngleCW = indexOfAngleCCW + 2;
        private const int indexOfAngleDN = indexOfAngleCW + 2;
        private const int indexOfAngleUP = indexOfAngleDN + 2;

        /// <summary>
        /// The boundary fields follow the angles: CCW minimum at 11, CW maximum at 13, DN minimum
        /// at 15, UP maximum at 17.
        /// </summary>
        private const int indexOfAngleCCWmax = indexOfAngleUP + 2;
        private const int indexOfAngleCWmax = indexOfAngleCCWmax + 2;
        private const int indexOfAngleDNmax = indexOfAngleCWmax + 2;
        private const int indexOfAngleUPmax = indexOfAngleDNmax + 2;

        /// <summary>
        /// Eight two-byte fields make 16 payload bytes. This constant hides the inherited
        /// DATA_LENGTH inside this class, and the default constructor uses it as its default
        /// length.
        /// </summary>
        private const int DATA_LENGTH = 16;


        public ReadOnlyCollection<SoftLimitType> SoftLimits
        {
            protected get
            {
                // The enum's name count serves only as the initial list capacity. Four entries are
                // added below regardless of it.
                string[] directions = Enum.GetNames(typeof(AxisDirectionType));
                List<SoftLimitType> softLimitTypes = new List<SoftLimitType>(directions.Length);

                // These bounds apply when the message is too short to carry boundary fields: pan
                // ±21000 and tilt ±9500 raw units.
                int maximumPan = 21000;
                int minimumPan = -21000;
                int maximumTilt = 9500;
                int minimumTilt = -9500;

                if (this.MessageLength > indexOfAngleUPmax)
                {
                    // The high byte is shifted up and cast to Int16, which sign-extends it, and
                    // the low byte is ORed in. So 0xFF 0x38 gives -200 and 0x52 0x08 gives 21000.
                    minimumPan = (Int16)(((Int16)(Data[indexOfAngleCCWmax] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleCCWmax + 1] & 0xFF);
                    maximumPan = (Int16)(((Int16)(Data[indexOfAngleCWmax ] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleCWmax  + 1] & 0xFF);
                    maximumTilt = (Int16)(((Int16)(Data[indexOfAngleUPmax] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleUPmax + 1] & 0xFF);
                    minimumTilt = (Int16)(((Int16)(Data[indexOfAngleDNmax] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleDNmax + 1] & 0xFF);
                }

                int angle = (Int16)(((Int16)(Data[indexOfAngleCCW] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleCCW + 1] & 0xFF);
                // Every entry gets the same boundary set and a default CoordinatesRawType as its
                // zero offset. GetSoftLimits replaces that offset afterwards.
                SoftLimitType type1 = new SoftLimitType(maximumPan, minimumPan, maximumTilt, minimumTilt);
                type1.UpdateProperties(AxisDirectionType.Counterclockwise, angle, new CoordinatesRawType());
                softLimitTypes.Add(type1);

                angle = (Int16)(((Int16)(Data[indexOfAngleCW] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleCW + 1] & 0xFF);
                SoftLimitType type2 = new SoftLimitType(maximumPan, minimumPan, maximumTilt, minimumTilt);
                type2.UpdateProperties(AxisDirectionType.Clockwise, angle, new CoordinatesRawType());
                softLimitTypes.Add(type2);

                angle = (Int16)(((Int16)(Data[indexOfAngleDN] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleDN + 1] & 0xFF);
                SoftLimitType type3 = new SoftLimitType(maximumPan, minimumPan, maximumTilt, minimumTilt);
                type3.UpdateProperties(AxisDirectionType.Down, angle, new CoordinatesRawType());
                softLimitTypes.Add(type3);

                angle = (Int16)(((Int16)(Data[indexOfAngleUP] << 8)) & 0xFF00) | (Int16)(Data[indexOfAngleUP + 1] & 0xFF);
                SoftLimitType type4 = new SoftLimitType(maximumPan, minimumPan, maximumTilt, minimumTilt);
                type4.UpdateProperties(AxisDirectionType.Up, angle, new CoordinatesRawType());
                softLimitTypes.Add(type4);

                return softLimitTypes.AsReadOnly();
            }

            set
            {
                // The list must have at least four entries ordered CCW, CW, down, up; index 0 is
                // written to the CCW field and so on.
                if (value == null)
                    throw new ArgumentNullException();

                // Each angle is truncated to its low 16 bits and stored high byte first.
                Data[indexOfAngleCCW] = (byte)((int)value[0].AngleRaw >> 8);
                Data[indexOfAngleCCW + 1] = (byte)(short)value[0].AngleRaw;
                Data[indexOfAngleCW] = (byte)((int)value[1].AngleRaw >> 8);
                Data[indexOfAngleCW + 1] = (byte)(short)value[1].AngleRaw;
                Data[indexOfAngleDN] = (byte)((int)value[2].AngleRaw >> 8);
                Data[indexOfAngleDN + 1] = (byte)(short)value[2].AngleRaw;
                Data[indexOfAngleUP] = (byte)((int)value[3].AngleRaw >> 8);
                Data[indexOfAngleUP + 1] = (byte)(short)value[3].AngleRaw;

                // Boundary bytes are written only when the message already has room for them. The
                // CCW and DN slots take each entry's Minimum, and the CW and UP slots take its
                // Maximum.
                if (this.MessageLength > indexOfAngleUPmax)
                {
                    Data[indexOfAngleCCWmax] = (byte)(value[0].AngleRaw.Minimum >> 8);
                    Data[indexOfAngleCCWmax + 1] = (byte)value[0].AngleRaw.Minimum;
                    Data[indexOfAngleCWmax] = (byte)(value[1].AngleRaw.Maximum >> 8);
                    Data[indexOfAngleCWmax + 1] = (byte)value[1].AngleRaw.Maximum;
                    Data[indexOfAngleDNmax] = (byte)(value[2].AngleRaw.Minimum >> 8);
                    Data[indexOfAngleDNmax + 1] = (byte)value[2].AngleRaw.Minimum;
                    Data[indexOfAngleUPmax] = (byte)(value[3].AngleRaw.Maximum >> 8);
                    Data[indexOfAngleUPmax + 1] = (byte)value[3].AngleRaw.Maximum;
                }

                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Is true exactly when MessageLength exceeds the UP boundary offset of 17, that is, when
        /// the getter reads the bounds from Data instead of using the built-in ±21000 and ±9500.
        /// </summary>
        public Boolean SoftLimitBoundariesAreValid
        {
            get
            {
                if (MessageLength > indexOfAngleUPmax)
                {
                    return true;
                }
                return false;
            }
        }

        #region *** Constructors ***
        public GetAllSoftLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::GetAllSoftLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, GetAllSoftLimitsResponse.DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally. A caller can pass a shorter dataLength so that the boundary
        /// fields are left out of the message.
        /// </summary>
        public GetAllSoftLimitsResponse(int dataLength = GetAllSoftLimitsResponse.DATA_LENGTH)
            : base(COMMAND, dataLength)
        {
            string method = @"::GetAllSoftLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, GetAllSoftLimitsResponse.DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }
        #endregion

        /// <summary>
        /// Copies the decoded limits into a new list and re-applies each direction's raw angle with
        /// the caller's zero offset. The four entries are new objects from the getter on each call,
        /// so the reply's bytes are not changed.
        /// </summary>
        public ReadOnlyCollection<SoftLimitType> GetSoftLimits(CoordinatesRawType zeroOffsetAngle)
        {
            string method = @"::GetSoftLimits";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, GetAllSoftLimitsResponse.DATA_LENGTH, className + method);

            List<SoftLimitType> softLimits = new List<SoftLimitType>();
            softLimits.AddRange(this.SoftLimits);

            softLimits[0].UpdateProperties(AxisDirectionType.Counterclockwise, (int)softLimits[0].AngleRaw, zeroOffsetAngle);
            softLimits[1].UpdateProperties(AxisDirectionType.Clockwise, (int)softLimits[1].AngleRaw, zeroOffsetAngle);
            softLimits[2].UpdateProperties(AxisDirectionType.Down, (int)softLimits[2].AngleRaw, zeroOffsetAngle);
            softLimits[3].UpdateProperties(AxisDirectionType.Up, (int)softLimits[3].AngleRaw, zeroOffsetAngle);

            return softLimits.AsReadOnly();
            
        }
    }
}
