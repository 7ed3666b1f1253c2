/*
 * Decodes a soft-limit reply made of an axis-and-direction byte and a signed 16-bit raw angle. The
 * protected SoftLimit getter builds a SoftLimitType with an empty zero offset. GetSoftLimit
 * rebuilds it using the offset the caller supplies. The byte-to-enum mapping depends on the order
 * of the AxisDirectionType names.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadSoftLimitResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "ReadSoftLimitResponse";

        private const byte COMMAND = (byte)Commands.READ_SOFT_LIMIT;

        /// <summary>
        /// Byte 3 selects the axis and direction, and bytes 4 and 5 hold the angle.
        /// </summary>
        private const int indexOfSoftLimitAxisAndDirection = 3;
        private const int indexOfAngle = 4;

        #endregion
        

        #region Properties

        #region De/Serialized Properties
        
        public SoftLimitType SoftLimit
        {
            protected get
            {
                // The byte is treated as a position in the list of enum names returned by
                // Enum.GetNames, which is ordered by member value. A byte of 2 picks the third
                // member, and any position past the end throws.
                string[] axisDirections = Enum.GetNames( typeof( AxisDirectionType) );
                int axisDirectionIndex = (int)Data[indexOfSoftLimitAxisAndDirection];
                if( axisDirectionIndex >= axisDirections.Length )
                    throw new ArgumentOutOfRangeException("Unkown Soft Limit Axis And Direction");
                
                AxisDirectionType axis = (AxisDirectionType)Enum.Parse( typeof(AxisDirectionType), axisDirections[ axisDirectionIndex ]);
                // Masked big-endian read: bytes FF 9C give (short)0xFF9C = -100.
                int angle = (short)((Data[indexOfAngle] << 8) & 0xFF00 | Data[indexOfAngle + 1] & 0xFF);
                
                SoftLimitType softLimit = new SoftLimitType();
                softLimit.UpdateProperties(axis, angle, new CoordinatesRawType());
                return softLimit;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                // The setter stores the enum's numeric value while the getter treats the byte as a
                // list position. The two agree only when members are numbered 0, 1, 2 and so on,
                // in order.
                Data[indexOfAngle] = (byte)((int)value.AngleRaw >> 8);
                Data[indexOfAngle + 1] = (byte)(short)value.AngleRaw;
                Data[indexOfSoftLimitAxisAndDirection] = (byte)value.AxisDirection; 

                UpdateDebugMessage();
            }
        }

        #endregion
        #endregion
        

        #region Constructors

        public ReadSoftLimitResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::ReadSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public ReadSoftLimitResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_SOFT_LIMIT)
        {
            const string method = "::ReadSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion


        #region Methods

        public SoftLimitType GetSoftLimit( CoordinatesRawType zeroOffsetAngle )
        {
            const string method = "::GetSoftLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            SoftLimitType softLimit = new SoftLimitType();
            // Decodes the bytes twice through the SoftLimit getter, then applies the caller's zero
            // offset in place of the empty offset that the getter used.
            softLimit.UpdateProperties(SoftLimit.AxisDirection, (int)SoftLimit.AngleRaw, zeroOffsetAngle);
            return softLimit;
        }

        #endregion
    }
}
