/*
 * Holds one 32-bit machine status word and exposes it as named boolean flags, a signed temperature
 * field and two summary checks. Each property reads or writes the single RawMachineStatus value
 * through masks from MachineStatusFlags, so the flag setters and the temperature setter all change
 * that one shared word. An instance starts from a default word, a raw value or a copy of another
 * instance. ToString prints the word in hex and ToLongString adds the flag names. Equals and
 * GetHashCode both work on the raw word alone.
 */
using System;

using CommonLibrary;

#region TELVOTEC
namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Wraps the 32-bit machine status word. Bits 0 to 11 are single flags, bits 12 to 19 are the
    /// enclosure temperature, bits 20 to 27 are the eight ping responses, and bits 28 to 29 are the
    /// encoder errors.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MachineStatusType
    {
        #region Constants

        /// <summary>
        /// Used as the prefix of every trace message this class writes.
        /// </summary>
        private const string className = "MachineStatusType";

        /// <summary>
        /// Bits 12 to 19 have no flag here because they hold EnclosureTemperature. Because of that
        /// gap, the enum ToString can show leftover temperature bits as a number.
        /// </summary>
        [Flags]
        public enum MachineStatusFlags : uint
        {
            /// <summary>
            /// Each member is one bit, used as a mask that the matching property tests against
            /// RawMachineStatus.
            /// </summary>
            Pan_soft_limit = 0x00000001,
            Tilt_soft_limit = 0x00000002,
            Pan_limit_switch_asserted = 0x00000004,
            Tilt_limit_switch_asserted = 0x00000008,
            Pan_drive_faulted = 0x00000010,
            Tilt_drive_faulted = 0x00000020,
            Pan_motor_stall = 0x00000040,
            Tilt_motor_stall = 0x00000080,
            Pan_motor_controller_communications_failed = 0x00000100,
            Tilt_motor_controller_communications_failed = 0x00000200, 
            Fans_on = 0x00000400,
            Fan_current_present = 0x00000800,
            /// <summary>
            /// Ping bits start at 0x00100000, bit 20, right after the temperature field ends at bit
            /// 19.
            /// </summary>
            Internal_IP_port_1_ping_response = 0x00100000,
            Internal_IP_port_2_ping_response = 0x00200000,
            Internal_IP_port_3_ping_response = 0x00400000,
            Internal_IP_port_4_ping_response = 0x00800000,
            Internal_IP_port_5_ping_response = 0x01000000,
            Internal_IP_port_6_ping_response = 0x02000000,
            Internal_IP_port_7_ping_response = 0x04000000,
            Internal_IP_port_8_ping_response = 0x08000000,
            /// <summary>
            /// Bits 28 and 29. Bits 30 and 31 have no member and are reached only through
            /// NotUsedAtTheMoment.
            /// </summary>
            Pan_encoder_initialization_error = 0x10000000,
            Tilt_encoder_initialization_error = 0x20000000,
        }

        /// <summary>
        /// The default sets all eight ping bits, 0xFF &lt;&lt; 20 = 0x0FF00000. A new instance
        /// therefore reports every internal port as responding, with no error and a temperature of
        /// 0.
        /// </summary>
        private const uint DEFAULT_RAW_MACHINE_STATUS = 0xFF << 20;

        #endregion Constants

        #region Properties

        //Pan/Tilt Class Local Implementations
        public Boolean PanSoftLimit
        {
            // A flag reads true only when its bit is set: the AND keeps just that bit, and
            // comparing with the mask tests it. For RawMachineStatus 0x0FF00001 the mask
            // 0x00000001 survives, so this returns true.
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_soft_limit) == (uint)MachineStatusFlags.Pan_soft_limit; }
            // Setting ORs the bit in, and clearing ANDs with the complement, so all other bits,
            // including the temperature, stay unchanged. Every flag property below follows this
            // same pattern on its own bit.
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_soft_limit; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_soft_limit;
            }
        }

        public Boolean TiltSoftLimit
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_soft_limit) == (uint)MachineStatusFlags.Tilt_soft_limit; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_soft_limit; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_soft_limit;
            }
        }

        /// <summary>
        /// Bit 2 (0x4). Unlike the two soft limit bits above, it counts toward HasError.
        /// </summary>
        public Boolean PanLimitSwitchAsserted
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_limit_switch_asserted) == (uint)MachineStatusFlags.Pan_limit_switch_asserted; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_limit_switch_asserted; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_limit_switch_asserted;
            }
        }

        public Boolean TiltLimitSwitchAsserted
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_limit_switch_asserted) == (uint)MachineStatusFlags.Tilt_limit_switch_asserted; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_limit_switch_asserted; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_limit_switch_asserted;
            }
        }

        /// <summary>
        /// The two drive-fault bits, 4 and 5, are the only ones HasFault checks.
        /// </summary>
        public Boolean PanDriveFaulted
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_drive_faulted) == (uint)MachineStatusFlags.Pan_drive_faulted; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_drive_faulted; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_drive_faulted;
            }
        }

        public Boolean TiltDriveFaulted
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_drive_faulted) == (uint)MachineStatusFlags.Tilt_drive_faulted; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_drive_faulted; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_drive_faulted;
            }
        }

        public Boolean PanMotorStall
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_motor_stall) == (uint)MachineStatusFlags.Pan_motor_stall; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_motor_stall; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_motor_stall;
            }
        }

        public Boolean TiltMotorStall
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_motor_stall) == (uint)MachineStatusFlags.Tilt_motor_stall; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_motor_stall; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_motor_stall;
            }
        }

        public Boolean PanMotorControllerCommsFailed
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_motor_controller_communications_failed) == (uint)MachineStatusFlags.Pan_motor_controller_communications_failed; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_motor_controller_communications_failed; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_motor_controller_communications_failed;
            }
        }

        public Boolean TiltMotorControllerCommsFailed
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_motor_controller_communications_failed) == (uint)MachineStatusFlags.Tilt_motor_controller_communications_failed; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_motor_controller_communications_failed; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_motor_controller_communications_failed;
            }
        }

        /// <summary>
        /// The fan bits 10 and 11 are reported but excluded from both HasError and HasFault.
        /// </summary>
        public Boolean FansOn
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Fans_on) == (uint)MachineStatusFlags.Fans_on; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Fans_on; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Fans_on;
            }
        }

        public Boolean FanCurrentPresent
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Fan_current_present) == (uint)MachineStatusFlags.Fan_current_present; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Fan_current_present; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Fan_current_present;
            }
        }

        /// <summary>
        /// The signed 8-bit field in bits 12 to 19, read as a two's-complement byte. For example,
        /// 0x000E7000 gives 0xE7, which is -25, and 0x00019000 gives 25.
        /// </summary>
        public int EnclosureTemperature
        {
            // The result ranges from -128 to 127. For raw 0x0FF7F000 the masks keep 0x7F000, the
            // shift gives 0x7F, and the value is 127. For 0x0FF80000 the masks give 0x80, which
            // reads as -128.
            get 
            {
                // The two masks together cover bits 12 to 19. The cast to sbyte keeps the low byte
                // of the shifted value and makes values of 0x80 and above negative.
                return unchecked( (sbyte) (((RawMachineStatus & 0x000F000) | (RawMachineStatus & 0x000F0000)) >> 12) );
            }

            // Only the low 8 bits of value are stored. For 300 (0x12C) the field holds 0x2C and
            // reads back as 44, and -25 is stored as 0xE7.
            set 
            {
                uint sign = unchecked(  (uint) ((( value & 0x000F000) | ( value & 0x000F0000)) >> 12)   );
                // Clears the old field before writing, so only the new value remains. A negative
                // value is stored as its low byte in two's complement.
                RawMachineStatus = (RawMachineStatus & ~(0xFFu << 12)) | (uint) ((0xFF << 12) & (value << 12));

            }
        }

        /// <summary>
        /// Formats the value with the current culture, followed by " °C". For example, -25 gives
        /// "-25 °C".
        /// </summary>
        public string EnclosureTemperatureString
        {
            get
            {
                // Reads EnclosureTemperature on each call, so the text follows later changes to
                // the raw word.
                return (EnclosureTemperature.ToString() + " °C");
            }
        }

        /// <summary>
        /// A set bit in 20 to 27 means that port answered. Ports 1 to 8 map to bits 20 to 27 in
        /// order.
        /// </summary>
        public Boolean InternalIpPort1PingResponseOk
        {
            // The port 1 mask is 0x00100000, bit 20. The default word sets this bit and the other
            // seven.
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_1_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_1_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_1_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_1_ping_response;
            }
        }

        public Boolean InternalIpPort2PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_2_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_2_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_2_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_2_ping_response;
            }
        }

        public Boolean InternalIpPort3PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_3_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_3_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_3_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_3_ping_response;
            }
        }

        public Boolean InternalIpPort4PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_4_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_4_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_4_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_4_ping_response;
            }
        }

        public Boolean InternalIpPort5PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_5_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_5_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_5_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_5_ping_response;
            }
        }

        public Boolean InternalIpPort6PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_6_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_6_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_6_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_6_ping_response;
            }
        }

        public Boolean InternalIpPort7PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_7_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_7_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_7_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_7_ping_response;
            }
        }

        /// <summary>
        /// Port 8 is bit 27, the last of the eight ping bits.
        /// </summary>
        public Boolean InternalIpPort8PingResponseOk
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Internal_IP_port_8_ping_response) == (uint)MachineStatusFlags.Internal_IP_port_8_ping_response; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Internal_IP_port_8_ping_response; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Internal_IP_port_8_ping_response;
            }
        }

        /// <summary>
        /// The encoder error bits 28 and 29 count toward HasError but not toward HasFault.
        /// </summary>
        public Boolean PanEncoderInitializationError
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Pan_encoder_initialization_error) == (uint)MachineStatusFlags.Pan_encoder_initialization_error; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Pan_encoder_initialization_error; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Pan_encoder_initialization_error;
            }
        }

        public Boolean TiltEncoderInitializationError
        {
            get { return (RawMachineStatus & (uint)MachineStatusFlags.Tilt_encoder_initialization_error) == (uint)MachineStatusFlags.Tilt_encoder_initialization_error; }
            set
            {
                if (value) { RawMachineStatus |= (uint)MachineStatusFlags.Tilt_encoder_initialization_error; }
                else RawMachineStatus &= ~(uint)MachineStatusFlags.Tilt_encoder_initialization_error;
            }
        }

        /// <summary>
        /// Placeholder for the top two status bits.
        /// </summary>
        public uint NotUsedAtTheMoment
        {
            // Shifts bits 30 and 31 down, giving a value from 0 to 3.
            get { return (RawMachineStatus & 0xC0000000) >> 30; }
            // Bits are only ORed in: 1 sets bit 30, 2 sets bit 31, and higher bits of value are
            // shifted out. Passing 0 therefore leaves bits 30 and 31 as they were.
            set { RawMachineStatus |= 0xC0000000 & (value << 30); }
        }

        /// <summary>
        /// Soft limits, fan bits, ping responses and temperature are excluded from this mask, so
        /// they never count as errors.
        /// </summary>
        public Boolean HasError
        {
            // Returns true when any masked bit is set. For 0x0FF00401 (pings, fans and the pan
            // soft limit) the AND gives 0, so the result is false. Adding 0x00000010, the pan
            // drive fault, makes it true.
            get
            {
                // Combined mask value 0x300003FC.
                const MachineStatusFlags mask = (
                    MachineStatusFlags.Pan_limit_switch_asserted |
                    MachineStatusFlags.Tilt_limit_switch_asserted |
                    MachineStatusFlags.Pan_drive_faulted |
                    MachineStatusFlags.Tilt_drive_faulted |
                    MachineStatusFlags.Pan_motor_stall |
                    MachineStatusFlags.Tilt_motor_stall |
                    MachineStatusFlags.Pan_motor_controller_communications_failed |
                    MachineStatusFlags.Tilt_motor_controller_communications_failed |
                    MachineStatusFlags.Pan_encoder_initialization_error |
                    MachineStatusFlags.Tilt_encoder_initialization_error
                    );

                uint bitwise = (RawMachineStatus & (uint)mask);
                if (0x00000000 == bitwise) { return false; }
                
                return true;
            }
        }

        /// <summary>
        /// Counts only the two drive-fault bits, so a true HasFault always implies a true HasError.
        /// </summary>
        public Boolean HasFault
        {
            // For 0x00000008 (tilt limit switch only), HasError is true but HasFault is false.
            get
            {
                const MachineStatusFlags mask = (
                    MachineStatusFlags.Pan_drive_faulted |
                    MachineStatusFlags.Tilt_drive_faulted
                    );

                uint bitwise = (RawMachineStatus & (uint)mask);
                if (0x00000000 == bitwise) { return false; }

                return true;
            }
        }

        /// <summary>
        /// Private set: after construction the word changes only through the flag and field
        /// setters.
        /// </summary>
        public uint RawMachineStatus { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Starts from DEFAULT_RAW_MACHINE_STATUS, so the word reads 0x0FF00000 until something
        /// changes it.
        /// </summary>
        public MachineStatusType()
        {
            const string method = "::MachineStatusType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            RawMachineStatus = DEFAULT_RAW_MACHINE_STATUS;
        }

        /// <summary>
        /// Takes the word as given, with no masking. Set bits 30 and 31 are kept and show through
        /// NotUsedAtTheMoment.
        /// </summary>
        public MachineStatusType(uint statusBytes)
        {
            const string method = "::MachineStatusType(UInt32)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            RawMachineStatus = statusBytes;
        }

        /// <summary>
        /// A null source leaves the default value in place, including all ping bits set.
        /// </summary>
        public MachineStatusType(MachineStatusType status)
        {
            const string method = "::MachineStatusType(UInt32)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            RawMachineStatus = DEFAULT_RAW_MACHINE_STATUS;
            if (null != status)
            {
                // Copies the uint value, so later changes to either instance do not affect the
                // other.
                RawMachineStatus = status.RawMachineStatus;
            }
        }

        public override String ToString()
        {
            const string method = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // X08 pads to eight uppercase hex digits, so the default word prints as 0x0FF00000.
            return "0x" + RawMachineStatus.ToString("X08");
        }

        /// <summary>
        /// Masking with ~0x000FF000 keeps the temperature bits out of the flag text. A default
        /// instance with ignorePingResponses true prints "0x0FF00000: 0", because an empty flag set
        /// formats as 0. If bit 30 or 31 is set, no combination of members matches the value, and
        /// the flags enum formats it as a decimal number instead of names.
        /// </summary>
        public String ToLongString(Boolean ignorePingResponses = false)
        {
            const string method = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // The flags are cleared on a copy, so this instance's ping bits are never changed.
            var clone = Clone();
            if (ignorePingResponses)
            {
                clone.InternalIpPort1PingResponseOk = false;
                clone.InternalIpPort2PingResponseOk = false;
                clone.InternalIpPort3PingResponseOk = false;
                clone.InternalIpPort4PingResponseOk = false;
                clone.InternalIpPort5PingResponseOk = false;
                clone.InternalIpPort6PingResponseOk = false;
                clone.InternalIpPort7PingResponseOk = false;
                clone.InternalIpPort8PingResponseOk = false;
            }

            // The hex prefix comes from this instance, not the clone. It therefore still includes
            // the ping bits when ignorePingResponses is true.
            return ToString() + ": " + ((MachineStatusFlags)(clone.RawMachineStatus & ~0x000FF000u)).ToString();
        }

        /// <summary>
        /// The as cast yields null for any object that is not a MachineStatusType, so such objects,
        /// like null, give false. Otherwise the raw words are compared.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            const string method = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            if (obj == null) { return false; }
            var o = obj as MachineStatusType;
            if (o == null) { return false; }

            return equals(this, o);
        }

        /// <summary>
        /// Typed overload, chosen when the argument is statically a MachineStatusType. A null
        /// argument gives false.
        /// </summary>
        public virtual Boolean Equals(MachineStatusType value)
        {
            const string method = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            if (value == null) { return false; }
            return equals(this, value);
        }

        /// <summary>
        /// Returns the hash of the raw status word, so instances that are equal by value hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            const string method = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            return RawMachineStatus.GetHashCode();
        }

        public MachineStatusType Clone()
        {
            const string method = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // Builds the copy from the raw word, so it carries every bit, including the
            // temperature and bits 30 and 31.
            return new MachineStatusType(RawMachineStatus);
        }

        private void initializeProperties()
        {
            const string method = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);
        }

        /// <summary>
        /// Equality compares the raw status word only.
        /// </summary>
        private Boolean equals(MachineStatusType a, MachineStatusType b)
        {
            const string method = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // Two nulls count as equal and a single null as unequal, before the words are
            // compared.
            if (a == null && b == null) { return true; }
            if ((a == null) || (b == null)) { return false; }

            if (a.RawMachineStatus != b.RawMachineStatus) { return false; }

            return true;
        }

        #endregion Methods
    }
}
#endregion TELVOTEC
