/*
 * Turns the numeric MF fault word held in Value into a multi-line text explanation, which ToString
 * builds from a fixed preamble followed by one line for each recognised set bit. The word reaches
 * Value directly through the uint constructor. The ElmoResponse constructors instead check the
 * byte buffer and copy it into Message, and neither this class nor the inherited ProcessResponse
 * parses Message into Value. Bits 13 to 15 are read together as one detail code rather than tested
 * one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using PanTiltLibrary.Enumerations;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.ELMO.Responses
{   
    /// <summary>
    /// Decodes the drive's MF fault word into a readable explanation, one line per set bit.
    /// </summary>
    [ComVisible(false)]
    public class MotorFailure : ElmoResponse
    {
        private const string className = "MotorFailure";

        #region overriden methods

        /// <summary>
        /// Reads only Value, never Message, and appends to one string in a fixed order: the
        /// preamble, then either the no-fault sentence or the fault lines, with the servo detail
        /// block placed between the bit 12 test and the bit 16 test.
        /// </summary>
        public override string ToString()
        {
            string methodName = "::ToString";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The preamble is the same for every Value and ends with a line break, so the first
            // fault line starts on its own line.
            string description = "Reports the reason why the motor has been automatically shut down (set to MO=0). MF normally reports zero (as default). The fact that the motor has been automatically shut down is reflected as a bit in the status register (SR) report, and MF provides the detailed information. After a fault, the MF value remains fixed, even if the reason for the fault no longer exists. MF is automatically set to zero on the next motor enable MO=1. Fatal faults (CPU exceptions) are permanent and can be resent only be power reset. The following table lists the type of faults reported by the MF value." + Environment.NewLine;

            // Zero means there is no fault, so none of the bit checks below are needed.
            if (Value == 0)// no faults to report
            {
                // This sentence is the last text for a zero word and, unlike every fault line,
                // carries no trailing line break.
                description += "The motor is on, or the last motor shutdown was the normal result of a software command.";
            }
            else
            {
                // Each test passes only when every bit of the BIT mask is also set in Value, so
                // one word can produce several lines, appended in the order written here.
                if ((Value & (uint)BIT.ZERO) == (uint)BIT.ZERO)
                {
                    description += "Bit 0: 1. Resolver or Analog Halls feedback is not ready – Resolver or Analog Halls angle was not found yet. 2. The amplitude of the analog sensor is lost or too low." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.ONE) == (uint)BIT.ONE)
                {
                    // Reserved positions still add a line when set, so the text shows that an
                    // unused bit was reported.
                    description += "Bit 1: Reserved." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWO) == (uint)BIT.TWO)
                {
                    description += "Bit 2: Feedback loss: no match between encoder and Hall location. Available in encoder + Hall feedback systems." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.THREE) == (uint)BIT.THREE)
                {
                    description += "Bit 3: The peak current has been exceeded. Possible reasons are drive malfunction or bad tuning of the current controller." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.FOUR) == (uint)BIT.FOUR)
                {
                    description += "Bit 4: Inhibit." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.FIVE) == (uint)BIT.FIVE)
                {
                    description += "Bit 5: Reserved." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.SIX) == (uint)BIT.SIX)
                {
                    description += "Bit 6: Two digital Hall sensors were changed at the same time. Error occurs because digital Hall sensors must be changed one at a time." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.SEVEN) == (uint)BIT.SEVEN)
                {
                    description += "Bit 7: Speed tracking error DV[2] - VX (for UM=2 or UM=4, 5) exceeded speed error limit ER[2]. This may occur due to: \uDBC0\uDC92 Bad tuning of the speed controller \uDBC0\uDC92 Too tight a speed error tolerance \uDBC0\uDC92 Inability of motor to accelerate to the required speed due to too low a line voltage or not a powerful enough motor" + Environment.NewLine;
                }
                if ((Value & (uint)BIT.EIGHT) == (uint)BIT.EIGHT)
                {
                    description += "Bit 8: Position tracking error DV[3] - PX (UM=5) or DV[3] - PY (UM=4) exceeded position error limit ER[3]. This may occur due to: \uDBC0\uDC92 Bad tuning of the position or speed controller \uDBC0\uDC92 Too tight a position error tolerance \uDBC0\uDC92 Abnormal motor load, or reaching a mechanical limit" + Environment.NewLine;
                }
                if ((Value & (uint)BIT.NINE) == (uint)BIT.NINE)
                {
                    description += "Bit 9: Cannot start because of inconsistent database. The type of database inconsistency is reflected in the status SR report, and in the CD CPU dump report." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TEN) == (uint)BIT.TEN)
                {
                    description += "Bit 10: Too large a difference in ECAM table." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.ELEVEN) == (uint)BIT.ELEVEN)
                {
                    description += "Bit 11: Heartbeat failure. Error occurs only if drive is set to abort under heartbeat failure in a CANopen network (object 0x6007 in CAN object dictionary is set to 2)." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWELVE) == (uint)BIT.TWELVE)
                {
                    // This line refers to the detail block that follows, which is decoded from
                    // Value & 0xE000 after this test.
                    description += "Bit 12: Servo drive fault. Error described according to the servo drive fault detail bits 13 - 15 in the MF report. Refer to following table." + Environment.NewLine;
                }

                // This header and the detail line below are added for every nonzero value, even
                // when bit 12 is clear.
                description += "Servo drive fault detail bits:" + Environment.NewLine;

                // Bits 13 to 15 form a three-bit detail code from 0 to 7. For example, 0x0000A000
                // gives 5, short circuit.
                uint t = (Value & 0xE000) >> 13;

                // All eight values are covered, so the switch cannot fall through without adding
                // text.
                switch (t)
                {
                    // Code 0 also results for any nonzero word whose bits 13 to 15 are clear, for
                    // example 0x00000001, so "OK." appears alongside other fault lines.
                    case 0:
                        {
                            description += "OK." + Environment.NewLine;
                        }
                        break;

                    case 1:
                        {
                            // For example, 0x00002000 masks to 0x2000 and shifts right by 13 to
                            // give 1, which selects this line.
                            description += "Under voltage. The power supply is shut down or it has too high an output impedance." + Environment.NewLine;
                        }
                        break;

                    case 2:
                        {
                            // For example, 0x00004000 gives 2.
                            description += "Over voltage. The voltage of the power supply is too high, or the servo drive did not succeed in absorbing the kinetic energy while braking a load. A shunt resistor may be required." + Environment.NewLine;
                        }
                        break;

                    case 3:
                        {
                            // Codes 3, 4 and 7 share the same reserved text, so the output alone
                            // does not tell them apart; the raw Value does.
                            description += "Reserved." + Environment.NewLine;
                        }
                        break;

                    case 4:
                        {
                            description += "Reserved." + Environment.NewLine;
                        }
                        break;

                    case 5:
                        {
                            description += "Short circuit. The motor or its wiring may be defective, or the drive is faulty." + Environment.NewLine;
                        }
                        break;

                    case 6:
                        {
                            // 0x0000C000 gives 6. With bit 13 also set, 0x0000E000 gives 7 and the
                            // reserved line instead.
                            description += "Temperature. Drive overheating. The environment is too hot, or lacks heat removal. There may be a large thermal resistance between the drive and its mounting." + Environment.NewLine;
                        }
                        break;

                    case 7:
                        {
                            description += "Reserved." + Environment.NewLine;
                        }
                        break;
                }

                // Bits 23 to 27 and bit 30 are not decoded and add no text.
                if ((Value & (uint)BIT.SIXTEEN) == (uint)BIT.SIXTEEN)
                {
                    // Single-bit tests resume at bit 16 because bits 13 to 15 were already
                    // consumed as the detail code.
                    description += "Bit 16: Failed to find the electrical zero of the motor in an attempt to start it with an incremental encoder and no digital Hall sensors. The reason may be that the applied motor current did not suffice for moving the motor from its position." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.SEVENTEEN) == (uint)BIT.SEVENTEEN)
                {
                    description += "Bit 17: Speed limit exceeded: VX<LL[2] or VX>HL[2]." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.EIGHTEEN) == (uint)BIT.EIGHTEEN)
                {
                    // Bits 18 and 19 both mark fatal exceptions. The preamble says such faults
                    // clear only on power reset, while other faults clear on the next motor
                    // enable.
                    description += "Bit 18: Stack overflow - fatal exception. This may occur if the CPU was subject to a load that it could not handle. Such a situation can arise only due to a software bug in the drive. Use the CD command to get the CPU dump and report to your service center." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.NINETEEN) == (uint)BIT.NINETEEN)
                {
                    description += "Bit 19: CPU exception - fatal exception. Something such as an attempt to divide in zero or another fatal firmware error has occurred. Use the CD command to get the CPU dump and report to your service center." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWENTY) == (uint)BIT.TWENTY)
                {
                    description += "Bit 20: Reserved." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWENTYONE) == (uint)BIT.TWENTYONE)
                {
                    description += "Bit 21: Motor stuck - the motor is powered but is not moving according to the definition of CL[2] and CL[3]." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWENTYTWO) == (uint)BIT.TWENTYTWO)
                {
                    description += "Bit 22: Position limit exceeded: PX<LL[3] or PX>HL[3] (UM=5), or PY<LL[3] or PY>HL[3] (UM=4)." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWENTYEIGHT) == (uint)BIT.TWENTYEIGHT)
                {
                    description += "Bit 28: Reserved." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.TWENTYNINE) == (uint)BIT.TWENTYNINE)
                {
                    description += "Bit 29: Cannot start motor." + Environment.NewLine;
                }
                if ((Value & (uint)BIT.THIRTYONE) == (uint)BIT.THIRTYONE)
                {
                    description += "Bit 31: Reserved." + Environment.NewLine;
                }
            }

            // A nonzero word always returns at least the preamble, the detail header and one
            // detail line, each ending in a line break.
            return description;
        }

        /// <summary>
        /// Adds nothing to the ElmoResponse reset, which clears IsInvalid and Value and marks the
        /// message as text.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();
        }

        #endregion

        /// <summary>
        /// Value is stored as given and Message is not built, so ToString works straight from the
        /// number. For example, new MotorFailure(0) yields the preamble plus the no-fault sentence.
        /// </summary>
        public MotorFailure(uint value) : base(value)
        {
            string methodName = "::" + "MotorFailure";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// ElmoResponse rejects a null buffer or a length of zero or less, then copies each byte
        /// into Message as one char before calling the inherited, empty ProcessResponse.
        /// </summary>
        public MotorFailure(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::" + "MotorFailure";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Goes through the same checks and Message building as the byte-array constructor,
        /// starting from an existing message.
        /// </summary>
        public MotorFailure(IDeviceMessage message) : base(message)
        {
            string methodName = "::MotorFailure(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
