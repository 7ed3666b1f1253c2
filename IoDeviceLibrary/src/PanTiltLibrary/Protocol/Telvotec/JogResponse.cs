/*
 * Reads and writes a jog reply that holds signed per-axis speeds, one byte for pan and one for
 * tilt, and packages them as a JogType. The setters refuse values outside -125 to 125. The
 * constructor that wraps a received response only logs a warning for such values.
 */
using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class JogResponse : MoxaResponse
    {
        private const string className = "JogResponse";

        private const byte COMMAND = (byte)Commands.JOG;

        private const int indexOfPan = 3;
        private const int indexOfTilt = 4;

        /// <summary>
        /// The byte is read as sbyte, so 0xFD gives -3, and writing -3 stores 0xFD. The range check
        /// runs before Data is touched.
        /// </summary>
        public int Pan { get { return (sbyte)Data[indexOfPan]; } set { if (value < -125 || value > 125) throw new System.ArgumentOutOfRangeException(className + "::Pan.set: Jog pan value is out of range: " + Pan.ToString()); Data[indexOfPan] = (byte)value; UpdateDebugMessage(); } }
        public int Tilt { get { return (sbyte)Data[indexOfTilt]; } set { if (value < -125 || value > 125) throw new System.ArgumentOutOfRangeException(className + "::Tilt.set: Jog pan value is out of range: " + Pan.ToString()); Data[indexOfTilt] = (byte)value; UpdateDebugMessage(); } }

        public JogType Jog
        { 
            get
            {
                JogSpeedType panSpeed = new JogSpeedType(Pan);
                JogSpeedType tiltSpeed = new JogSpeedType(Tilt);
                return new JogType (panSpeed, tiltSpeed); 
            }
            set
            {
                // A null jog throws before either axis byte is written.
                if (value == null)
                    throw new ArgumentNullException();

                // Goes through the Pan and Tilt setters so their range checks apply. Pan is
                // written first, so if Tilt is rejected the new pan byte stays in place.
                Pan = value.Pan.Value;
                Tilt = value.Tilt.Value;
            }
        }

        public JogResponse( MoxaResponse response, PhysicsLimitType machineSpeedLimits )
            : base(response, COMMAND)
        {
            const string method = "::JogResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            // Device data is not rejected here. A byte such as 0x80 reads as -128 and only
            // produces a warning trace.
            if (Pan < -125 || Pan > 125)
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DATA, className + method + ": Jog pan value is out of range: " + Pan.ToString() + ", response: " + response.Message);
            if (Tilt < -125 || Tilt > 125)
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DATA, className + method + ": Jog tilt value is out of range: " + Tilt.ToString() + ", response: " + response.Message);
        }
        public JogResponse()
            : base(COMMAND, 2)
        {
            const string method = "::JogResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }
    }
}
