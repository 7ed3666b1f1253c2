/*
 * Decodes and encodes the reply to command code 90, a 128-byte payload holding 32 pan/tilt
 * setpoints. Setpoints reads and writes them as raw 16-bit pairs straight in Data, and
 * GetFloatingPointSetpoinst builds on that getter to scale them down by 100. Both constructors
 * share the fixed layout: setpoint n occupies offsets 3 + 4n through 6 + 4n.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetAllSetpointsResponse : MoxaResponse
    {
        private const string className = @"GetAllSetpointsResponse";

        private const byte COMMAND = 90;
        private const int SETPOINT_COUNT = 32;

        public List<CoordinatesRawType> Setpoints
        {
            get
            {
                List<CoordinatesRawType> theResult = new List<CoordinatesRawType>(SETPOINT_COUNT);
                // Each pass reads a big-endian Int16 pan and then a big-endian Int16 tilt,
                // advancing indexPan by four. indexTilt is only the fixed end offset (3 + 128), so
                // the loop yields exactly 32 entries. For example, bytes 0xFF 0x38 decode to -200.
                for (int indexPan = 3, indexTilt=131; indexPan < indexTilt; /*no increment*/)
                {
                    // two bytes for pan
                    Int16 pan = (Int16)(Data[indexPan++] << 8 | Data[indexPan++]);

                    // two bytes for tilt
                    Int16 tilt = (Int16)(Data[indexPan++] << 8 | Data[indexPan++]);

                    CoordinatesRawType coordinateType;
                    try
                    {
                        coordinateType = new CoordinatesRawType(pan, tilt);
                    }
                    catch (System.ArgumentOutOfRangeException ex)
                    {
                        // A pair that the coordinate type rejects is logged with its slot number
                        // and replaced by a default coordinate, so the list keeps 32 entries in
                        // slot order.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.EventID.WARN_INVALID_SETTINGS, @"GetAllSetpointsResponseSetpoint.get: " + theResult.Count.ToString() + "=" + ex.Message);
                        coordinateType = new CoordinatesRawType();
                    }
                    theResult.Add(coordinateType);
                }

                return theResult;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                // The list needs at least 32 entries; with fewer, value[index] throws
                // ArgumentOutOfRangeException after the earlier slots are already written. Entries
                // past the 32nd are ignored.
                for (int indexPan = 3, indexTilt=131, index=0; indexPan < indexTilt; /*no increment*/)
                {
                    int pan = value[index].Pan.Value;
                    int tilt = value[index].Tilt.Value;
                    index++;
                    // two bytes for pan
                    Data[indexPan++] = (byte)(pan >> 8);
                    // Only the low 16 bits of each value are stored, high byte first, so -200
                    // becomes 0xFF 0x38.
                    Data[indexPan++] = (byte) pan;

                    // two bytes for tilt
                    Data[indexPan++] = (byte)(tilt >> 8);
                    Data[indexPan++] = (byte)tilt;
                }

                // Refreshed after all bytes are written, so the debug text matches the whole new
                // payload.
                this.UpdateDebugMessage();
            }
        }

        #region *** Constructors ***
        public GetAllSetpointsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::GetAllSetpointsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with a 128-byte payload, room for 32 setpoints of four bytes
        /// each.
        /// </summary>
        public GetAllSetpointsResponse()
            : base(COMMAND, 128)
        {
            string method = @"::GetAllSetpointsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }
        #endregion

        /// <summary>
        /// Pre-fills 32 default entries and then overwrites each slot with its raw setpoint divided
        /// by 100. For example, a raw pan of 1250 becomes 12.5 and a raw tilt of -200 becomes -2.
        /// </summary>
        public List<CoordinatesFloatType> GetFloatingPointSetpoinst()
        {
            List<CoordinatesFloatType> theResult = new List<CoordinatesFloatType>();
            for (int setpointIndex = 0; setpointIndex <= 31; setpointIndex++)
            {
                theResult.Add(new CoordinatesFloatType());
            }
            List<CoordinatesRawType> rawValues = this.Setpoints;
            for( int index=0; index < rawValues.Count; index++)
            {
                float offsetPan = ((float)rawValues[index].Pan.Value/100);
                float offsetTilt = ((float)rawValues[index].Tilt.Value/100);
                CoordinatesFloatType coordinateType = new CoordinatesFloatType(offsetPan, offsetTilt);
                theResult[index] = coordinateType;
                if (index >= theResult.Count)
                    break;
            }
            return theResult;
        }

    }
}
