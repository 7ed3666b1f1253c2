/*
 * Wraps one unsigned integer of status bits in two classes, CFlagsType with two power flags and
 * QFlagsType with a set of status, fault and protection flags, and exposes each bit as a bool
 * property. Every bool property reads and writes the private flagsRaw field through a member of an
 * enum type, so FlagsRaw, Flags and the bool properties are three views of the same number. Each
 * class can be built from a raw number, from another instance, or by parsing a string in which
 * each character position sets one or two bool properties. Constructors first zero flagsRaw
 * through initializeProperties and then apply their input. Equality and hash codes depend on
 * flagsRaw alone, and constructors and the overridden methods pass a verbose trace event with id
 * 16 and the method name to Debugging.TRACE_EVENT.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Web;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Meanwell {
    #region classHeader
    /// <summary>Flag Bit fields definition class.</summary>
    [ComVisible(false)]
    public class CFlagsType {
        #region classMemberDeclarations

        /// <summary>Class name.</summary>
        private const string className = "CFlagsType";

        #region FlagsRaw Definition

        /// <summary>
        /// Single backing store for every flag view in CFlagsType; zero is the all-clear state that
        /// initializeProperties restores.
        /// </summary>
        private uint flagsRaw;

        /// <summary>Member data wrapper for the FlagsRaw property.</summary>
        [XmlIgnore]
        public uint FlagsRaw {
            get { return flagsRaw; }
            // Assigning here replaces every bit at once, including any bit that PowerOff and
            // PowerOn do not cover.
            set { flagsRaw = value; }
        }

        #endregion

        #region Flags Definition

        /// <summary>
        /// Accesses FlagsRaw property using Flags enumerated type.
        /// </summary>
        [XmlIgnore]
        public CFlagValuesType Flags {
            // A plain cast in both directions, so any bit pattern passes through unchanged,
            // including bits with no named enum member.
            get { return (CFlagValuesType)flagsRaw; }
            set { flagsRaw = (uint)value; }
        }

        #endregion



        #region Power_Off Definition
        /// <summary>
        /// True only when every bit of the Power_Off enum value is set in flagsRaw; this property
        /// has no XmlIgnore, so XmlSerializer writes and reads this bool while skipping the raw
        /// number.
        /// </summary>
        public bool PowerOff {
            get { return (Flags & CFlagValuesType.Power_Off) == CFlagValuesType.Power_Off; }
            set {
                if (value) {
                     // OR sets the Power_Off bits and leaves every other bit as it was.
                     flagsRaw |= (uint)CFlagValuesType.Power_Off; }
                else {            
                     // AND with the complement clears only the Power_Off bits; with both Power_Off
                     // and Power_On set, clearing PowerOff leaves just the Power_On bits.
                     flagsRaw &= ~(uint)CFlagValuesType.Power_Off ; }
            }
        }
        #endregion 

        #region Power_On Definition
        /// <summary>
        /// Reads and writes the Power_On bits in the same way PowerOff handles its own.
        /// </summary>
        public bool PowerOn {
            get { return (Flags & CFlagValuesType.Power_On) == CFlagValuesType.Power_On; }
            set {
                if (value) {
                     flagsRaw |= (uint)CFlagValuesType.Power_On; }
                else {            
                     flagsRaw &= ~(uint)CFlagValuesType.Power_On ; }
            }
        }
        #endregion 




        #endregion

        #region Constructors
        /// <summary>
        /// Produces an instance with flagsRaw at zero.
        /// </summary>
        public CFlagsType() {
            string methodName = className + "::CFlagsType()";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);
            initializeProperties();
        }

        /// <summary>
        /// Stores the raw bit pattern as given; nothing is checked or masked against the enum
        /// members.
        /// </summary>
        public CFlagsType(uint flags) {
            string methodName = className + "::CFlagsType(uint)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);
            initializeProperties();
            // Must come after initializeProperties, which zeroes flagsRaw and would otherwise wipe
            // the value passed in.
            this.flagsRaw = flags;
        }

        /// <summary>
        /// Copies only the raw number from the source; a null source leaves the new object at zero
        /// rather than throwing.
        /// </summary>
        public CFlagsType(CFlagsType flags) {
            string methodName = className + "::CFlagsType(MeanwellFlagsType)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);

            initializeProperties();
            if (flags != null) {
                this.FlagsRaw = flags.FlagsRaw;
            }
        }

        /// <summary>
        /// Parses a positional string in which index 0 sets PowerOff and index 1 sets PowerOn; null
        /// or empty input leaves every bit clear.
        /// </summary>
        public CFlagsType(String flags) { 
            string methodName = className + "::CFlagsType(MeanwellFlagsType)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);

            initializeProperties();

            if (String.IsNullOrEmpty(flags)) {
            } else {
                // Positions 2 through 11 hit empty cases and positions past 11 match no case, so
                // their characters change nothing; for "01" the loop clears PowerOff and sets
                // PowerOn.
                for (int ii = 0; ii < flags.Length; ii++) {
                    bool flagBitValue = false;
                    // Only the character '1' counts as set, so '0', a space or any other character
                    // clears the flag at that position.
                    if (flags[ii] == '1') { flagBitValue = true; }

                    switch (ii) {
                        case 0: PowerOff = flagBitValue; break;
                        case 1: PowerOn = flagBitValue; break;
                        case 2: break;
                        case 3: break;
                        case 4: break;
                        case 5: break;
                        case 6: break;
                        case 7: break;
                        case 8: break;
                        case 9: break;
                        case 10: break;
                        case 11: break;
                    }
                }
            }
        }
        #endregion
        #region System.ObjectAugmentations

        /// <summary>
        /// Builds a string of '0' and '1' characters, one per position the string constructor
        /// reads; only positions 0 and 1 come from real flags and positions 2 through 11 are always
        /// '0'.
        /// </summary>
        public override String ToString() {
            string methodName = className + "::ToString";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            String result = String.Empty;
            // Twelve passes give a twelve-character result; PowerOff set and PowerOn clear yields
            // "100000000000", which the string constructor parses back to the same two flags.
            for (int ii = 0; ii < 12; ii++) { 
                bool flagBitValue = false;
                switch (ii) {
                    case 0: flagBitValue = PowerOff; break;
                    case 1: flagBitValue = PowerOn ; break;
                    case 2: break;
                    case 3: break;
                    case 4: break;
                    case 5: break;
                    case 6: break;
                    case 7: break;
                    case 8: break;
                    case 9: break;
                    case 10: break;
                    case 11: break;
                    default: Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName); break;
                }
                // Appends one character per pass, '1' when the flag read for that position is true
                // and '0' otherwise.
                if (flagBitValue) { result = result + "1"; } else { result = result + "0"; }
            }
            return result;
        }//end ToString()

        /// <summary>
        /// Accepts only CFlagsType instances, including subclasses through the as cast; null or any
        /// other type compares unequal.
        /// </summary>
        public override bool Equals(object obj) {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            if (obj == null)
                return false;

            CFlagsType obj1 = obj as CFlagsType;
            if (obj1 == null)
                return false;
            else
                return equals(this, obj1);
        }

        /// <summary>
        /// Typed overload that skips the cast; a null argument compares unequal instead of
        /// throwing.
        /// </summary>
        public virtual bool Equals(CFlagsType value) {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            if (value == null)
                return false;
            else
                return equals(this, value);
        }

        /// <summary>
        /// Hashes the same field that equals compares, so equal instances share a hash code;
        /// because the bool setters change flagsRaw, the hash of an instance changes with its
        /// flags.
        /// </summary>
        public override int GetHashCode() {
            string methodName = className + "::GetHashCode";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            return flagsRaw.GetHashCode();
        }
        #endregion
        #region CommonMethods
        /// <summary>
        /// Shared first step of every constructor, resetting flagsRaw to zero so each constructor
        /// starts with all flags clear before applying its input.
        /// </summary>
        private void initializeProperties() {
            string methodName = className + "::initializeProperties";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            flagsRaw = 0;
        }

        /// <summary>
        /// Both public Equals overloads call this with this as a and have already rejected a null
        /// b, so the result rests on the FlagsRaw comparison.
        /// </summary>
        private bool equals(CFlagsType a, CFlagsType b) {
            string methodName = className + "::equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            // Two nulls count as equal and a single null as unequal, so the FlagsRaw comparison
            // below is reached only with both arguments present.
            if (a == null && b == null)
                return true;
            if (a == null && b != null)
                return false;
            if (a != null && b == null)
                return false;
            // Compares the whole number, so a difference in any bit, named or not, makes the
            // instances unequal.
            if (a.FlagsRaw != b.FlagsRaw)
                return false;
            return true;
        }
        #endregion CommonMethods
    }
    #endregion
    #region classHeader
    /// <summary>Flag Bit fields definition class.</summary>
    [ComVisible(false)]
    public class QFlagsType {
        #region classMemberDeclarations

        /// <summary>Class name.</summary>
        private const string className = "QFlagsType";

        #region FlagsRaw Definition

        /// <summary>
        /// Holds every QFlagsType bit; all the bool properties below read and write this one field
        /// through QFlagValuesType members.
        /// </summary>
        private uint flagsRaw;

        /// <summary>Member data wrapper for the FlagsRaw property.</summary>
        [XmlIgnore]
        public uint FlagsRaw {
            get { return flagsRaw; }
            // Replaces all bits at once, bypassing the per-flag setters.
            set { flagsRaw = value; }
        }

        #endregion

        #region Flags Definition

        /// <summary>
        /// Accesses FlagsRaw property using Flags enumerated type.
        /// </summary>
        [XmlIgnore]
        public QFlagValuesType Flags {
            // A plain cast both ways, so unnamed bits are carried through unchanged.
            get { return (QFlagValuesType)flagsRaw; }
            set { flagsRaw = (uint)value; }
        }

        #endregion



        #region Inverter_mode Definition
        /// <summary>
        /// Each bool property in this class follows one pattern: the getter is true only when all
        /// bits of its enum member are set, and the setter ORs those bits in or ANDs them out,
        /// leaving other bits alone.
        /// </summary>
        public bool InverterMode {
            get { return (Flags & QFlagValuesType.Inverter_mode) == QFlagValuesType.Inverter_mode; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Inverter_mode; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Inverter_mode ; }
            }
        }
        #endregion 

        #region Bypass_mode Definition
        public bool BypassMode {
            get { return (Flags & QFlagValuesType.Bypass_mode) == QFlagValuesType.Bypass_mode; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Bypass_mode; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Bypass_mode ; }
            }
        }
        #endregion 

        #region Ac_In Definition
        /// <summary>
        /// Backed by the Ac_In member and set from position 2 of the parsed string.
        /// </summary>
        public bool UtilityPowerPresent {
            get { return (Flags & QFlagValuesType.Ac_In) == QFlagValuesType.Ac_In; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Ac_In; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Ac_In ; }
            }
        }
        #endregion 

        #region Ac_Charg Definition
        /// <summary>
        /// Backed by the Ac_Charging member and set from position 3 of the parsed string.
        /// </summary>
        public bool UtilityChargingEnabled {
            get { return (Flags & QFlagValuesType.Ac_Charging) == QFlagValuesType.Ac_Charging; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Ac_Charging; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Ac_Charging ; }
            }
        }

        #endregion 

        #region Solar_Charging Definition
        public bool SolarChargingEnabled {
            get { return (Flags & QFlagValuesType.Solar_Charging) == QFlagValuesType.Solar_Charging; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Solar_Charging; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Solar_Charging ; }
            }
        }
        #endregion 

        #region Saving_Mode Definition
        public bool SavingMode {
            get { return (Flags & QFlagValuesType.Saving_Mode) == QFlagValuesType.Saving_Mode; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Saving_Mode; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Saving_Mode ; }
            }
        }
        #endregion 

        #region Battery_low Definition
        public bool BatteryLow {
            get { return (Flags & QFlagValuesType.Battery_low) == QFlagValuesType.Battery_low; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Battery_low; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Battery_low ; }
            }
        }
        #endregion 

        #region Battery_used_u Definition
        public bool BatteryUsedUp {
            get { return (Flags & QFlagValuesType.Battery_used_up) == QFlagValuesType.Battery_used_up; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Battery_used_up; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Battery_used_up ; }
            }
        }
        #endregion 

        #region Battery_over_vol Definition
        public bool BatteryOverVoltageProtection {
            get { return (Flags & QFlagValuesType.Battery_over_voltage_protection) == QFlagValuesType.Battery_over_voltage_protection; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Battery_over_voltage_protection; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Battery_over_voltage_protection ; }
            }
        }
        #endregion 

        #region Remote_Off Definition
        public bool RemoteOff {
            get { return (Flags & QFlagValuesType.Remote_Off) == QFlagValuesType.Remote_Off; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Remote_Off; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Remote_Off ; }
            }
        }
        #endregion 

        #region Overload_protection_1 Definition

        /// <summary>
        /// Positions 10, 11 and 12 of the parsed string feed OverloadProtection100,
        /// OverloadProtection115 and OverloadProtection150 in that order.
        /// </summary>
        public bool OverloadProtection100 {
            get { return (Flags & QFlagValuesType.Overload_protection_100) == QFlagValuesType.Overload_protection_100; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Overload_protection_100; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Overload_protection_100 ; }
            }
        }
        #endregion 

        #region Overload_protection_1_1 Definition
        public bool OverloadProtection115 {
            get { return (Flags & QFlagValuesType.Overload_protection_115) == QFlagValuesType.Overload_protection_115; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Overload_protection_115; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Overload_protection_115 ; }
            }
        }
        #endregion 

        #region Overload_protection_2_0 Definition
        public bool OverloadProtection150 {
            get { return (Flags & QFlagValuesType.Overload_protection_150) == QFlagValuesType.Overload_protection_150; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Overload_protection_150; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Overload_protection_150 ; }
            }
        }
        #endregion 

        #region Inverter_over_temperature_protection Definition
        /// <summary>
        /// OverTemperatureProtection and FanLockProtection share position 13 of the parsed string,
        /// where the constructor sets at most one of them.
        /// </summary>
        public bool OverTemperatureProtection {
            get { return (Flags & QFlagValuesType.Inverter_over_temperature_protection) == QFlagValuesType.Inverter_over_temperature_protection; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Inverter_over_temperature_protection; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Inverter_over_temperature_protection ; }
            }
        }
        #endregion 

        #region FanLockProtection Definition
        public bool FanLockProtection {
            get { return (Flags & QFlagValuesType.Fan_lock_protection) == QFlagValuesType.Fan_lock_protection; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Fan_lock_protection; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Fan_lock_protection ; }
            }
        }
        #endregion 

        #region InverterUnderVoltageProtection Definition
        public bool InverterUnderVoltageProtection {
            get { return (Flags & QFlagValuesType.Inverter_under_voltage_protection) == QFlagValuesType.Inverter_under_voltage_protection; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Inverter_under_voltage_protection; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Inverter_under_voltage_protection ; }
            }
        }
        #endregion 

        #region InverterOverVoltageProtection Definition
        public bool InverterOverVoltageProtection {
            get { return (Flags & QFlagValuesType.Inverter_over_voltage_protection) == QFlagValuesType.Inverter_over_voltage_protection; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Inverter_over_voltage_protection; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Inverter_over_voltage_protection ; }
            }
        }
        #endregion 

        #region Inverter_fault Definition
        public bool InverterFault {
            get { return (Flags & QFlagValuesType.Inverter_fault) == QFlagValuesType.Inverter_fault; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Inverter_fault; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Inverter_fault ; }
            }
        }
        #endregion 

        #region Abnormal_Shutdown Definition
        public bool AbnormalShutdown {
            get { return (Flags & QFlagValuesType.Abnormal_Shutdown) == QFlagValuesType.Abnormal_Shutdown; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Abnormal_Shutdown; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Abnormal_Shutdown ; }
            }
        }
        #endregion 

        #region Power_Off Definition
        /// <summary>
        /// Position 18, the last position the string constructor maps.
        /// </summary>
        public bool PowerOff {
            get { return (Flags & QFlagValuesType.Power_Off) == QFlagValuesType.Power_Off; }
            set {
                if (value) {
                     flagsRaw |= (uint)QFlagValuesType.Power_Off; }
                else {            
                     flagsRaw &= ~(uint)QFlagValuesType.Power_Off ; }
            }
        }
        #endregion 

        #endregion 
        #region Constructors
        /// <summary>
        /// Starts with flagsRaw at zero.
        /// </summary>
        public QFlagsType() {
            string methodName = className + "::QFlagsType()";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);
            initializeProperties();
        }

        /// <summary>
        /// Stores the raw pattern unmasked after initializeProperties has zeroed the field;
        /// swapping these two steps would lose the value.
        /// </summary>
        public QFlagsType(uint flags) {
            string methodName = className + "::QFlagsType(uint)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);
            initializeProperties();
            this.flagsRaw = flags;
        }

        /// <summary>
        /// Copies only FlagsRaw; a null source leaves all bits clear.
        /// </summary>
        public QFlagsType(QFlagsType flags) {
            string methodName = className + "::QFlagsType(MeanwellFlagsType)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);

            initializeProperties();

            if (flags != null) {
                this.FlagsRaw = flags.FlagsRaw;
            }
        }

        /// <summary>
        /// Parses a positional flag string; null or empty input leaves all bits clear, and a string
        /// shorter than 19 characters leaves the later flags at zero.
        /// </summary>
        public QFlagsType(String flags) { 
            string methodName = className + "::QFlagsType(String)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                methodName);

            initializeProperties();

            if ( String.IsNullOrEmpty(flags) ) {
            } else {
                for (int ii = 0; ii < flags.Length; ii++) {
                    bool flagBitValue = true;
                    // Unlike the CFlagsType parser, only '0' means false here and any other
                    // character means true, so "1x0" sets InverterMode and BypassMode and clears
                    // UtilityPowerPresent.
                    if (flags[ii] == '0') { flagBitValue = false; }

                    // Positions 0 to 18 map to the properties in the order their regions are
                    // declared, and each assignment overwrites that property's bits.
                    switch (ii) {
                        case 0: InverterMode                        = flagBitValue; break;
                        case 1: BypassMode                          = flagBitValue; break;
                        case 2: UtilityPowerPresent                 = flagBitValue; break;
                        case 3: UtilityChargingEnabled              = flagBitValue; break;
                        case 4: SolarChargingEnabled                = flagBitValue; break;
                        case 5: SavingMode                          = flagBitValue; break;
                        case 6: BatteryLow                          = flagBitValue; break;
                        case 7: BatteryUsedUp                       = flagBitValue; break;
                        case 8: BatteryOverVoltageProtection        = flagBitValue; break;
                        case 9: RemoteOff                           = flagBitValue; break;
                        case 10: OverloadProtection100              = flagBitValue; break;
                        case 11: OverloadProtection115              = flagBitValue; break;
                        case 12: OverloadProtection150              = flagBitValue; break;
                        // Position 13 is a three-way code rather than a bit: '1' selects
                        // over-temperature, '2' selects fan lock, and any other character,
                        // including '0', clears both; for '2', OverTemperatureProtection ends
                        // false even though flagBitValue reads true.
                        case 13:
                            if (flags[ii] == '1') {
                                OverTemperatureProtection           = true;
                                FanLockProtection                   = false;
                            } else if (flags[ii] == '2') {
                                FanLockProtection                   = true;
                                OverTemperatureProtection           = false;
                            } else {
                                FanLockProtection                   = false;
                                OverTemperatureProtection           = false;
                            }
                            break;
                        case 14: InverterUnderVoltageProtection     = flagBitValue; break;
                        case 15: InverterOverVoltageProtection      = flagBitValue; break;
                        case 16: InverterFault                      = flagBitValue; break;
                        case 17: AbnormalShutdown                   = flagBitValue; break;
                        case 18: PowerOff    = flagBitValue; break;
                        // Characters past position 18 only produce a trace event and change no
                        // bits.
                        default: Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName); break;
                    }
                }
            }
        }
        #endregion
        #region System.ObjectAugmentations

        /// <summary>
        /// Returns the text Enum.ToString gives for the current Flags value rather than a
        /// positional digit string like the one QFlagsType(String) parses.
        /// </summary>
        public override String ToString() {
            string methodName = className + "::ToString";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            return this.Flags.ToString();
        }//end ToString()

        /// <summary>
        /// Same rules as CFlagsType.Equals: null or a non-QFlagsType object is unequal, otherwise
        /// FlagsRaw decides.
        /// </summary>
        public override bool Equals(object obj) {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            if (obj == null)
                return false;

            QFlagsType obj1 = obj as QFlagsType;
            if (obj1 == null)
                return false;
            else
                return equals(this, obj1);
        }

        /// <summary>
        /// Typed overload; a null argument compares unequal instead of throwing.
        /// </summary>
        public virtual bool Equals(QFlagsType value) {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            if (value == null)
                return false;
            else
                return equals(this, value);
        }

        /// <summary>
        /// Hash and equality both use only flagsRaw, so equal instances get equal hashes, and the
        /// hash changes whenever a setter changes the bits.
        /// </summary>
        public override int GetHashCode() {
            string methodName = className + "::GetHashCode";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);
            return flagsRaw.GetHashCode();
        }
        #endregion
        #region CommonMethods
        /// <summary>
        /// Called first by every QFlagsType constructor to reset all flags to clear.
        /// </summary>
        private void initializeProperties() {
            string methodName = className + "::initializeProperties";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            flagsRaw = 0;
        }

        /// <summary>
        /// The null checks mirror CFlagsType.equals; after them, a mismatch in any bit of FlagsRaw,
        /// named or not, makes the instances unequal.
        /// </summary>
        private bool equals(QFlagsType a, QFlagsType b) {
            string methodName = className + "::equals";
            Debugging.TRACE_EVENT(
               System.Diagnostics.TraceEventType.Verbose,
               16,
               methodName);

            if (a == null && b == null)
                return true;
            if (a == null && b != null)
                return false;
            if (a != null && b == null)
                return false;
            if (a.FlagsRaw != b.FlagsRaw)
                return false;
            return true;
        }
        #endregion CommonMethods
    }
    #endregion
}
