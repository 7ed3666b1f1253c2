/*
 * Holds the working values of one amplifier's five configuration registers and the fixed defaults
 * they start from. The constructor fills a list with the default set for the chosen amplifier.
 * GetRegister and SetRegister then read and write that list by register number, and Register
 * exposes it read-only. GetDefaultRegisterValue does the same default lookup statically, without
 * an instance, and falls back to the mute value for any amplifier or register it does not match.
 * The type is a struct holding a list reference, so copies of one value share the same list, and a
 * SetRegister through any copy is seen by all of them.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Devices
{
    /// <summary>
    /// Defines the read/write register values for an audio amplifier.
    /// </summary>
    /// <remarks>
    /// There are two amplifiers, AudioAmplifierNumber: Amplifier_0 and Amplifier_1.
    /// Each amplifier has 5 configuration registers, AudioAmplifierRegisterNumber: Register_0 to Register_4.
    /// </remarks>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct AmplifierRegisterControlType
    {
        #region class fields

        /// <summary>
        /// Prefixed to each method name to build the text passed to Debugging.TRACE_EVENT.
        /// </summary>
        private const string className = "AmplifierRegisterControlType";

        /// <summary>
        /// Capacity given to the register list. The constructor then adds exactly this many values,
        /// so valid list indexes run from 0 to 4.
        /// </summary>
        private const int NUMBER_OF_AMPLIFIER_REGISTERS = 5;

        /// <summary>
        /// Register value that mutes the audio.
        /// </summary>
        public const uint AMPLIFIER_REGISTER_VALUE_MUTE = 0x00FFFFFF;

        // Amplifier 0
        public const uint AMPLIFIER0_REGISTER0_VALUE_DEFAULT = 0x00AEFFFF; // 11468799
        /// <summary>
        /// Registers 1 to 4 share one default value, while register 0 has its own.
        /// </summary>
        public const uint AMPLIFIER0_REGISTER1_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER0_REGISTER2_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER0_REGISTER3_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER0_REGISTER4_VALUE_DEFAULT = 0x0079CC9A; // 7982234

        // Amplifier 1
        public const uint AMPLIFIER1_REGISTER0_VALUE_DEFAULT = 0x00AEFFFF; // 11468799
        /// <summary>
        /// Amplifier 1 uses the same default set as amplifier 0, so both amplifiers start from
        /// identical register values.
        /// </summary>
        public const uint AMPLIFIER1_REGISTER1_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER1_REGISTER2_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER1_REGISTER3_VALUE_DEFAULT = 0x0079CC9A; // 7982234
        public const uint AMPLIFIER1_REGISTER4_VALUE_DEFAULT = 0x0079CC9A; // 7982234

        /// <summary>
        /// Working register values, indexed by register number. The list is null until the
        /// constructor that takes an amplifier number runs, which is the only place it is created.
        /// </summary>
        private System.Collections.Generic.List<uint> register;

        #endregion class fields

        #region public properties

        /// <summary>
        /// For protocol simulators and testing.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<uint> Register
        {
            // AsReadOnly wraps the same list rather than taking a snapshot, so values written
            // later by SetRegister show through a collection obtained earlier.
            get { return register.AsReadOnly(); }
        }

        /// <summary>
        /// Assigned only in the constructor. It records which default set the registers were filled
        /// from.
        /// </summary>
        public AudioAmplifierNumberType AmplifierNumber
        {
            get;
            private set;
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="amplifierNumber"></param>
        public AmplifierRegisterControlType(AudioAmplifierNumberType amplifierNumber)
            : this()
        {
            const string THIS_METHOD = "::AmplifierRegisterControlType(AudioAmplifierNumberType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // The : this() call zero-initialises the struct first. That is what lets this
            // auto-property setter run inside the constructor before every field has been
            // assigned.
            this.AmplifierNumber = amplifierNumber;

            // This sets capacity only; the list stays empty until the five Add calls below, and
            // the order of those calls gives each register its index.
            register = new System.Collections.Generic.List<uint>(NUMBER_OF_AMPLIFIER_REGISTERS);

            // Only Amplifier_0 is tested here, so any other value, including one outside the enum,
            // receives the Amplifier_1 defaults. GetDefaultRegisterValue returns the mute value in
            // that case instead.
            if (amplifierNumber == AudioAmplifierNumberType.Amplifier_0)
            {
                register.Add(AMPLIFIER0_REGISTER0_VALUE_DEFAULT);
                register.Add(AMPLIFIER0_REGISTER1_VALUE_DEFAULT);
                register.Add(AMPLIFIER0_REGISTER2_VALUE_DEFAULT);
                register.Add(AMPLIFIER0_REGISTER3_VALUE_DEFAULT);
                register.Add(AMPLIFIER0_REGISTER4_VALUE_DEFAULT);
            }
            else
            {
                register.Add(AMPLIFIER1_REGISTER0_VALUE_DEFAULT);
                register.Add(AMPLIFIER1_REGISTER1_VALUE_DEFAULT);
                register.Add(AMPLIFIER1_REGISTER2_VALUE_DEFAULT);
                register.Add(AMPLIFIER1_REGISTER3_VALUE_DEFAULT);
                register.Add(AMPLIFIER1_REGISTER4_VALUE_DEFAULT);
            }
        }

        /// <summary>
        ///     Get the current register value.
        /// </summary>
        /// <param name="registerNumber"></param>
        public uint GetRegister(AudioAmplifierRegisterNumberType registerNumber)
        {
            const string THIS_METHOD = "::GetRegister";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // The enum is cast to byte and used as the list index. An index of 5 or more is logged
            // as a warning and returns 0 instead of throwing, so a returned 0 cannot be told apart
            // from a stored value of 0.
            if ((byte)registerNumber >= this.Register.Count)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + THIS_METHOD + ": registerNumber >= Register.Length");
                return 0;
            }

            return this.Register[(byte)registerNumber];
        }

        /// <summary>
        ///     Set the current latest register value.
        /// </summary>
        public void SetRegister(AudioAmplifierRegisterNumberType registerNumber, uint registerValue)
        {
            const string THIS_METHOD = "::SetRegister";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // This is the same bound check as in GetRegister. An out-of-range register number
            // leaves the list untouched and only logs a warning, so the caller gets no error.
            if ((byte)registerNumber >= this.Register.Count)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + THIS_METHOD + ": registerNumber >= Register.Length");
                return;
            }

            // Writes through the private list rather than the read-only Register view. Because
            // copies of the struct share this list, the change is visible through every copy.
            this.register[(byte)registerNumber] = registerValue;
        }

        /// <summary>
        /// Query the default register value.
        /// </summary>
        /// <param name="amplifierNumber"></param>
        /// <param name="registerNumber"></param>
        /// <returns>The default register setting value or, if not found, the mute value.</returns>
        public static uint GetDefaultRegisterValue(AudioAmplifierNumberType amplifierNumber,
            AudioAmplifierRegisterNumberType registerNumber)
        {
            const string THIS_METHOD = "::GetRegister";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // Starting from mute means every unmatched path below, whether an unknown amplifier or
            // an unknown register, returns this value without throwing.
            uint registerValue = AMPLIFIER_REGISTER_VALUE_MUTE; // 0x00FFFFFF

            if (amplifierNumber == AudioAmplifierNumberType.Amplifier_0)
            {
                switch (registerNumber)
                {
                    case AudioAmplifierRegisterNumberType.Register_0:
                        registerValue = AMPLIFIER0_REGISTER0_VALUE_DEFAULT; // 0x00AEFFFF // 11468799
                        break;

                    case AudioAmplifierRegisterNumberType.Register_1:
                        registerValue = AMPLIFIER0_REGISTER1_VALUE_DEFAULT; // 0x0079CC9A; // 7982234
                        break;

                    case AudioAmplifierRegisterNumberType.Register_2:
                        registerValue = AMPLIFIER0_REGISTER2_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    case AudioAmplifierRegisterNumberType.Register_3:
                        registerValue = AMPLIFIER0_REGISTER3_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    case AudioAmplifierRegisterNumberType.Register_4:
                        registerValue = AMPLIFIER0_REGISTER4_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    // Reached for a register number with no case above. The warning is logged and
                    // registerValue keeps the mute value.
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                            className + THIS_METHOD + ": unknown register number: " + registerNumber);
                        break;
                }
            }
            else if (amplifierNumber == AudioAmplifierNumberType.Amplifier_1)
            {
                switch (registerNumber)
                {
                    case AudioAmplifierRegisterNumberType.Register_0:
                        registerValue = AMPLIFIER1_REGISTER0_VALUE_DEFAULT; // 0x00AEFFFF // 11468799
                        break;

                    case AudioAmplifierRegisterNumberType.Register_1:
                        registerValue = AMPLIFIER1_REGISTER1_VALUE_DEFAULT; // 0x0079CC9A; // 7982234
                        break;

                    case AudioAmplifierRegisterNumberType.Register_2:
                        registerValue = AMPLIFIER1_REGISTER2_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    case AudioAmplifierRegisterNumberType.Register_3:
                        registerValue = AMPLIFIER1_REGISTER3_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    case AudioAmplifierRegisterNumberType.Register_4:
                        registerValue = AMPLIFIER1_REGISTER4_VALUE_DEFAULT; // 0x0079CC9A; // 7982234;
                        break;

                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                            className + THIS_METHOD + ": unknown register number: " + registerNumber);
                        break;
                }
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + THIS_METHOD + ": unknown amplifier number: " + amplifierNumber);
            }

            // A failed lookup is reported only through the trace; the caller receives the mute
            // value exactly as if mute were the stored default.
            return registerValue;
        }

        #endregion methods
    }
}
