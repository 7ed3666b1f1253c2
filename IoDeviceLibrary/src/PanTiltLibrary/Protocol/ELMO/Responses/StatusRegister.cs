using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.ELMO.Responses
{
    /// <summary>
    /// [WT 0xFF 0x02 0xF9] - Status Register
    /// Description: Response to the status register request (0xF9).
    /// 
    /// Drive error status flag bits.
    /// A ‘1’ indicates an occurrence, a ‘0’ indicates otherwise.
    /// 
    /// Bits    |
    /// b0      | Drive has an error flag.
    /// b1-b3   | The specific error number code:
    ///         | 000 = OK, no problems.
    ///         | 001 = Under-voltage, the power supply is shut off or it has too high an impedance.
    ///         | 010 = Over voltage, the power supply voltage is too large, or the servo drive did not succeed in absorbing the kinetic
    ///         | energy while braking a load. A shunt resistor may be needed.
    ///         | 011 = Short circuit, the motor or its wiring may be defective.
    ///         | 100 = Temperature, the drive is overheating.
    ///         | 101-111 unknown error
    /// b4      | Motor On (MO)
    /// b5      | Reference Mode (RM)
    /// b6      | Motor failure latched. See MF for details.
    /// b7-b9   | Unit Mode (UM):
    ///         |     000 = Non-servo mode (default for a ‘bare’ D5-3 but not for a D5-3P, which defaults to current mode)
    ///         |     001 = Current mode (or analog full torque mode)
    ///         |     010 = Speed mode
    ///         |     011 = Position mode
    ///         |     100 = ECAM slave mode
    ///         |     101 = Electronic gearing slave mode
    ///         |     110,111 = Unknown mode
    /// b10     | Gain Scheduling On (GS)
    /// b11     | Homing Operation – Auxiliary or Main (TS) – is in process (see also b12)
    /// b12     | Program (embedded in drive) is running (TS).
    /// b13     | Current Limiting On (LC)
    /// b14-b15 | Motion Status Reflection (MS):
    ///         |     00 = Motion queue is ready for new input
    ///         |     01 = Motion queue is empty
    ///         |     10 = Motion queue is full
    ///         |     11 = Idle, no motion control in process
    /// b16-b17 | Recorder Status:
    ///         |     00 = Inactive, no valid recorded data.
    ///         |     01 = Waiting for a trigger event.
    ///         |     10 = Finished: valid data is ready for use.
    ///         |     11 = Recording now.
    /// b18-b23 | Not used.
    /// b24-b26 | Digital Hall sensors A, B and C values.
    /// b27     | CPU status: OK or stack overflow or exception.
    /// b28     | Stopped by either a limit – RLS, FLS, Stop switch – or by a VH[3]/VL[3] position command limit.
    /// b29     | Error in user program.
    /// b30-b31 | Not used.
    /// </summary>
    [ComVisible(false)]
    public class StatusRegister : ElmoResponse
    {
        #region Constants
        private const string className = nameof(StatusRegister);
        #endregion // Constants

        #region Constructors and Initialization
        public StatusRegister(UInt32 value)
            : base(value)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(StatusRegister));
        }

        public StatusRegister(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(StatusRegister));
        }

        public StatusRegister(IDeviceMessage message)
            : base(message)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(StatusRegister) + "(CommonLibrary.Protocol.IDeviceMessage)");
        }
        #endregion // Constructor and Initializarion

        #region Methods
        public override String ToString()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(ToString));

            // The text is built by appending lines in bit order, so callers that split it on
            // NewLine see one line per reported field; the last line has no trailing NewLine.
            string errorString = string.Empty;
            // Error flag?
            if ((Value & 0x0000_0001) == 0x0000_0001)
            {
                errorString = "Problem: ";
                // Error code
                UInt32 value = (Value & 0x0000_000e) >> 1;
                switch (value)
                {
                    // Code 0 can appear with the error flag set, in which case the text reads
                    // "Problem: OK".
                    case 0x00:
                        errorString += "OK";
                        break;
                    case 0x01:
                        errorString += "Under voltage: The power supply is shut off or it has too high an impedance.";
                        break;
                    case 0x02:
                        errorString += "Over voltage: The power supply voltage is too large, or the servo drive did not succeed in absorbing the kinetic energy while braking a load. A shunt resistor may be needed.";
                        break;
                    case 0x03:
                        errorString += "Short circuit: The motor or its wiring may be defective.";
                        break;
                    case 0x04:
                        errorString += "Temperature: The drive is overheating.";
                        break;
                    // Codes 5 to 7 have no defined meaning and all report as unknown.
                    default:
                        errorString += "unknown";
                        break;
                }
            }
            else
            {
                // When bit 0 is clear, the code in bits 1-3 is not read at all.
                errorString = "Conditions OK";
            }
            errorString += System.Environment.NewLine;

            //// Motor on 
            if ((Value & 0x0000_0010) == 0x0000_0010)
            {
                errorString += "Motor on (MO)";
                errorString += System.Environment.NewLine;
            }

            // Reference mode
            if ((Value & 0x0000_0020) == 0x0000_0020)
            {
                errorString += "Reference mode (RM)";
                errorString += System.Environment.NewLine;
            }

            // Motor failure latched
            if ((Value & 0x0000_0040) == 0x0000_0040)
            {
                errorString += "Motor failure latched (see MF for details)";
                errorString += System.Environment.NewLine;
            }

            // Unit Mode
            UInt32 unitMode = (Value & 0x0000_0380) >> 7;
            errorString += "Unit mode (UM): " + unitMode.ToString();
            errorString += System.Environment.NewLine;

            // Gain scheduling
            if ((Value & 0x0000_0400) == 0x0000_0400)
            {
                errorString += "Gain scheduling on";
                errorString += System.Environment.NewLine;
            }

            // Homing opeation
            if ((Value & 0x0000_0800) == 0x0000_0800)
            {
                errorString += "Either Main or Auxiliary Homing being processed";
                errorString += System.Environment.NewLine;
            }

            // Program running
            if ((Value & 0x0000_1000) == 0x0000_1000)
            {
                errorString += "Program running";
                errorString += System.Environment.NewLine;
            }

            // Current limiting on (LC)
            if ((Value & 0x0000_2000) == 0x0000_2000)
            {
                errorString += "Current limit on (LC)";
                errorString += System.Environment.NewLine;
            }

            // Motion status reflection
            UInt32 motionStatus = (Value & 0x0000_c000) >> 14;
            errorString += "Motion status reflection (MS): " + motionStatus.ToString();
            errorString += System.Environment.NewLine;

            // Recorder Status
            errorString += "Recorder status: ";
            // Two bits can only give 0-3, so the default branch below is never reached.
            UInt32 recorderStatus = (Value & 0x0003_0000) >> 16;
            switch (recorderStatus)
            {
                case 0x00:
                    errorString += "0: Recorder inactive, no valid recorded data";
                    break;
                case 0x01:
                    errorString += "1: Recorder waiting for a trigger event";
                    break;
                case 0x02:
                    errorString += "2: Recorder finished; valid data ready for use";
                    break;
                case 0x03:
                    errorString += "3: Recording now";
                    break;
                default:
                    errorString += "unknown";
                    break;
            }
            errorString += System.Environment.NewLine;

            // bits 18-23 not used
            UInt32 notUsed = (Value & 0x00fc_0000) >> 18;
            errorString += "Not used: " + notUsed.ToString();
            errorString += System.Environment.NewLine;

            // Hall sensors
            UInt32 hallSensors = (Value & 0x0700_0000) >> 24;
            errorString += "Digital Hall sensors A, B and C: " + hallSensors.ToString();
            errorString += System.Environment.NewLine;

            // CPU status
            errorString += "CPU status: ";
            if ((Value & 0x0800_0000) == 0x0800_0000)
            {
                errorString += "1: Stack overflow or CPU exception";
            }
            else
            {
                errorString += "0: CPU OK";
            }
            errorString += System.Environment.NewLine;

            // Stopped by limit or overlimit
            if ((Value & 0x1000_0000) == 0x1000_0000)
            {
                errorString += "Stopped by a limit – RLS, FLS, Stop switch – or by a VH[3]/VL[3] position command limit" + System.Environment.NewLine;
            }

            // Error in User program
            if ((Value & 0x2000_0000) == 0x2000_0000)
            {
                errorString += "Error in user program" + System.Environment.NewLine;
            }

            // Spare bits
            notUsed = (Value & 0xc000_0000) >> 30;
            errorString += "Not used: " + notUsed.ToString();

            return errorString;
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(InitializeProperties));

            base.InitializeProperties();
        }
        #endregion // Methods
    }
}
