/*
 * Builds a Visca inquiry, code 0x48, for the focus position and maps the raw reply onto a table
 * entry. After ViscaInquiry has consumed a complete reply, CreateResponse copies PositionRaw into
 * FocusRaw. It walks FocusConstants.RAW_FOCUS to the first entry not below that value. The
 * resulting index reads FocusInMillimeters from FocusConstants.FOCUS_IN_MILLIMETERS and sets a
 * one-based FocusFactor, so the two arrays must stay aligned.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca class used to inquire  Focus Position (16 bit range values - see spec for values)
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaInquiry" />
    [ComVisible(false)]
    public class ViscaFocusPositionInquiry : ViscaInquiry
    {
        protected const string className = nameof(ViscaFocusPositionInquiry);
        public const byte CAM_FocusPosInq = 0x48;

        /// <summary>
        /// Gets the focus raw (0000-F000) value. 
        /// Focus Position  Focus Far  Focus Near  Distance
        /// (Calibration) (mm) 
        /// 0000    Infinity    Infinity    Infinity
        /// 1000    Infinity-Near   Near-Far    Infinity-4
        /// 2000    Near-Far    Far-Near    4-1.5
        /// 3000    Far-Near    Near-Far    1.5-1.29
        /// 4000    Far-Near    Near-Far    1.29-1.12
        /// 5000    Far-Near    Near-Far    1.12-1.01
        /// 6000    Far-Near    Near-Far    1.01-0.92
        /// 7000    Far-Near    Near-Far    0.92-0.85
        /// 8000    Far-Near    Near-Far    0.85-0.52
        /// 9000    Far-Short   Near-Short  0.52-0.51
        /// A000    Far-Short   Near-Short  0.51-0.500
        /// B000    Short       Short       0.50
        /// C000    Short       Short       0.50
        /// D000    Short       Short       0.50
        /// E000    Short       Short       0.50
        /// F000    Short       Short       0.50
        /// </summary>
        /// <value>
        /// The focus raw.
        /// </value>
        protected int FocusRaw { get; private set; }
        /// <summary>
        /// This is read from FOCUS_IN_MILLIMETERS at the index CreateResponse matched, and is zero
        /// until a reply is parsed.
        /// </summary>
        public int FocusInMillimeters { get; private set; }
        /// <summary>
        /// One-based position of the matched RAW_FOCUS entry: index 0 gives 1, and the last index
        /// gives the array length.
        /// </summary>
        public int FocusFactor { get; private set; }

        public ViscaFocusPositionInquiry() : base(CAM_FocusPosInq)
        {
            var methodName = "::" + nameof(ViscaFocusPositionInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            InquiryCode = CAM_FocusPosInq;
        }

        public ViscaFocusPositionInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaFocusPositionInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // Nothing is decoded until the base reports a complete reply; the consumed byte count
            // is returned either way.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                Response = new ViscaPositionInquiryResponse(base.Response);
                FocusRaw = ((ViscaPositionInquiryResponse)ViscaResponsePacket).PositionRaw;
                int index;
                // The scan stops at the first entry equal to FocusRaw or the first greater one, so
                // a value between two entries rounds up to the higher. This only picks the nearest
                // entry when RAW_FOCUS ascends.
                for (index = 0; index < FocusConstants.RAW_FOCUS.Length; index++)
                {
                    if (FocusConstants.RAW_FOCUS[index] == FocusRaw)
                    {
                        break;
                    }
                    else if (FocusConstants.RAW_FOCUS[index] > FocusRaw)
                    {
                        // An inexact match is logged but still used: with FocusRaw between entries
                        // 2 and 3, index stays at 3 and FocusFactor becomes 4.
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceLevelEvents.GENERAL, className + methodName + ": FocusRaw (0x" + FocusRaw.ToString("X08") + ") not found in FocusConstants.RAW_FOCUS list.");
                        break;
                    }
                }
                // If every entry is below FocusRaw, the loop runs off the end and the last entry
                // is taken: with ten entries, index becomes 9 and FocusFactor 10.
                if (index >= FocusConstants.RAW_FOCUS.Length) index = FocusConstants.RAW_FOCUS.Length - 1;
                FocusInMillimeters = FocusConstants.FOCUS_IN_MILLIMETERS[index];
                FocusFactor = index + 1;
            }
            return bytesUsed;
        }

        public override string ToString()
        {
            return "ViscaFocusPositionInquiry,FocusRaw=" + FocusRaw.ToString() +",FocusRaw=" + FocusRaw.ToString() +",FocusInMillimeters="+FocusInMillimeters.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaFocusPositionInquiry: ";
            base.CreateMessage();
        }
    }
}
