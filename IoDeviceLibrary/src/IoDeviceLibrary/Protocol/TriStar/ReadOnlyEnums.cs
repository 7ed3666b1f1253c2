/*
 * Declares the value sets for TriStar protocol words: fault and alarm bit masks, charge and load
 * mode codes, LED state codes and logger flags. The three [Flags] enums are combined with bitwise
 * OR and tested bit by bit. The mode and LED enums are plain codes compared with ==. Every member
 * carries a LocalizedDescription key paired with DiscreteIoDescriptions, but a key does not always
 * match its member name (Fault_12 uses TRISTAR_FAULT_DEBUG, for example), so look up text by the
 * key in the attribute.
 */
using System;
using System.Linq;

using CommonLibrary.LocalizedStrings;
using IoDeviceLibrary.Devices;

namespace IoDeviceLibrary.Protocol.TriStar
{
    /// <summary>
    /// The ushort base gives exactly 16 bits, and the members fill bits 0 to 15, so no further
    /// single-bit member fits: 65536 is not a valid ushort constant and would not compile. Because
    /// of [Flags], ToString lists the names of the set bits, so a word of 0x0003 prints as
    /// "External_Short, overcurrent".
    /// </summary>
    [Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarFaultsType : ushort
    {
        /// <summary>
        /// Zero means no bit is set. HasFlag(none) returns true for every value, so test for an
        /// empty word with == none instead.
        /// </summary>
        [LocalizedDescription("TRISTAR_FAULT_NONE", typeof(DiscreteIoDescriptions))]
        none = 0,
        /// <summary>
        /// Each member is a single power of two, 2 to the power n for bit n. A word with several
        /// faults holds their sum: overcurrent plus battery_HVD is 2 + 16 = 18.
        /// </summary>
        [LocalizedDescription("TRISTAR_FAULT_EXTERNAL_SHORT", typeof(DiscreteIoDescriptions))]
        External_Short = 1,    //       bit 0
        [LocalizedDescription("TRISTAR_FAULT_OVERCURRENT", typeof(DiscreteIoDescriptions))]
        overcurrent = 2,   //       bit 1
        [LocalizedDescription("TRISTAR_FAULT_FETS_SHORTED", typeof(DiscreteIoDescriptions))]
        FETs_shorted = 4,  //       bit 2
        [LocalizedDescription("TRISTAR_FAULT_SOFTWARE_BUG", typeof(DiscreteIoDescriptions))]
        software_bug = 8,  //       bit 3
        [LocalizedDescription("TRISTAR_FAULT_BATTERY_HVD", typeof(DiscreteIoDescriptions))]
        battery_HVD = 16,  //       bit 4
        [LocalizedDescription("TRISTAR_FAULT_TEMP_HOT", typeof(DiscreteIoDescriptions))]
        TriStar_hot = 32,  //       bit 5
        [LocalizedDescription("TRISTAR_FAULT_SETTINGS_SWITCH_CHANGED", typeof(DiscreteIoDescriptions))]
        settings_switch_changed = 64,  //       bit 6
        [LocalizedDescription("TRISTAR_FAULT_CUSTOM_SETTINGS_EDIT", typeof(DiscreteIoDescriptions))]
        custom_settings_edit = 128,    //    bit 7
        [LocalizedDescription("TRISTAR_FAULT_RESET", typeof(DiscreteIoDescriptions))]
        reset = 256,   //     bit 8
        [LocalizedDescription("TRISTAR_FAULT_RTS_MISSWIRE", typeof(DiscreteIoDescriptions))]
        Miswire = 512, //    bit 9
        [LocalizedDescription("TRISTAR_FAULT_RTS_SHORTED", typeof(DiscreteIoDescriptions))]
        RTS_shorted = 1024,    //   bit 10
        [LocalizedDescription("TRISTAR_FAULT_RTS_DISCONNECTED", typeof(DiscreteIoDescriptions))]
        RTS_disconnected = 2048,   //       bit 11
        /// <summary>
        /// Fault_12 to Fault_15 are named by bit number, and only their description keys tell them
        /// apart. Fault_12 shares its value 4096 with payload_fault, so Enum.ToString and
        /// Enum.GetName may return either name for that bit.
        /// </summary>
        [LocalizedDescription("TRISTAR_FAULT_DEBUG", typeof(DiscreteIoDescriptions))]
        Fault_12 = 4096,   //   bit 12
        [LocalizedDescription("TRISTAR_FAULT_IOM_GOOD", typeof(DiscreteIoDescriptions))]
        Fault_13 = 8192,   //   bit 13
        [LocalizedDescription("TRISTAR_FAULT_RTS_MODBUS_OFFLINE", typeof(DiscreteIoDescriptions))]
        Fault_14 = 16384,  //   bit 14
        /// <summary>
        /// Bits 12 to 15 together make 0xF000. Masking a fault word with 0x0FFF keeps only bits 0
        /// to 11, the bits below payload_fault: 0x1002 masks to 0x0002, which is overcurrent.
        /// </summary>
        [LocalizedDescription("TRISTAR_FAULT_OVVREG_BOOT_TIMEOUT", typeof(DiscreteIoDescriptions))]
        Fault_15 = 32768,  //   bit 15
        /// <summary>
        /// The first bit past the controller's own faults (bits 0 to 11): TristarDevice counts a
        /// fault word below it as a fault.
        /// </summary>
        payload_fault = Fault_12
    }
    /// <summary>
    /// The uint base is needed because the members reach bit 23 (0x800000), beyond what a 16-bit
    /// type holds; bits 24 to 31 have no member. A combined word such as 0x0041 prints as
    /// "RTS_open, Current_limit".
    /// </summary>
    [Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarAlarmsType : uint
    {
        /// <summary>
        /// This is the only zero member, so an alarm word of 0 prints as "none".
        /// </summary>
        [LocalizedDescription("TRISTAR_ALARM_NONE", typeof(DiscreteIoDescriptions))]
        none = 0x0000,  //No Active Alarms
        [LocalizedDescription("TRISTAR_ALARM_RTS_OPEN", typeof(DiscreteIoDescriptions))]
        RTS_open = 0x0001,  //       bit 0
        /// <summary>
        /// Alarm RTS_shorted is 0x0002 while the fault RTS_shorted is 1024, so a value from one
        /// enum must not be cast to the other even where the names match.
        /// </summary>
        [LocalizedDescription("TRISTAR_ALARM_RTS_SHORTED", typeof(DiscreteIoDescriptions))]
        RTS_shorted = 0x0002,   //       bit 1
        [LocalizedDescription("TRISTAR_ALARM_RTS_DISCONNECTED", typeof(DiscreteIoDescriptions))]
        RTS_disconnected = 0x0004,  //       bit 2
        [LocalizedDescription("TRISTAR_ALARM_HEATSINK_TEMP_SENSOR_OPEN", typeof(DiscreteIoDescriptions))]
        Heatsink_temp_sensor_open = 0x0008, //       bit 3
        [LocalizedDescription("TRISTAR_ALARM_HEATSINK_TEMP_SENSOR_SHORTED", typeof(DiscreteIoDescriptions))]
        Heatsink_temp_sensor_shorted = 0x0010,  //       bit 4
        [LocalizedDescription("TRISTAR_ALARM_HIGH_TEMP_CURRENT_LIMIT", typeof(DiscreteIoDescriptions))]
        High_temperature_current_limit = 0x0020,    //       bit 5
        [LocalizedDescription("TRISTAR_ALARM_CURRENT_LIMIT", typeof(DiscreteIoDescriptions))]
        Current_limit = 0x0040, //       bit 6
        [LocalizedDescription("TRISTAR_ALARM_CURRENT_OFFSET", typeof(DiscreteIoDescriptions))]
        Current_offset = 0x0080,    //       bit 7
        [LocalizedDescription("TRISTAR_ALARM_BATTERY_SENSE_OUT_OF_RANGE", typeof(DiscreteIoDescriptions))]
        Battery_sense_out_of_range = 0x0100,    //       bit 8
        [LocalizedDescription("TRISTAR_ALARM_BATTERY_SENSE_DISCONNECTED", typeof(DiscreteIoDescriptions))]
        Battery_sense_disconnected = 0x0200,    //       bit 9
        [LocalizedDescription("TRISTAR_ALARM_UNCALIBRATED", typeof(DiscreteIoDescriptions))]
        Uncalibrated = 0x0400,  //       bit 10
        [LocalizedDescription("TRISTAR_ALARM_RTS_MISSWIRE", typeof(DiscreteIoDescriptions))]
        RTS_miswire = 0x0800,   //       bit 11
        [LocalizedDescription("TRISTAR_ALARM_HIGH_VOLTAGE_DISCONNECT", typeof(DiscreteIoDescriptions))]
        High_voltage_disconnect = 0x1000,   //       bit 12
        [LocalizedDescription("TRISTAR_ALARM_UNDEFINED", typeof(DiscreteIoDescriptions))]
        Undefined = 0x2000, //       bit 13
        [LocalizedDescription("TRISTAR_ALARM_SYSTEM_MISSWIRE", typeof(DiscreteIoDescriptions))]
        system_miswire = 0x4000,    //       bit 14  Misnomer, now should be (High Voltage Transient).
        [LocalizedDescription("TRISTAR_ALARM_MOSFET_OPEN", typeof(DiscreteIoDescriptions))]
        MOSFET_open = 0x8000,   //       bit 15
        [LocalizedDescription("TRISTAR_ALRAM_P12_VOLTAGE_OFF", typeof(DiscreteIoDescriptions))]
        P12_voltage_off = 0x10000,   //       bit 16
        [LocalizedDescription("TRISTAR_ALARM_HIGH_INPUT_VOLTAGE_CURRENT_LIMIT", typeof(DiscreteIoDescriptions))]
        High_input_voltage_current_limit = 0x20000,  //       bit 17
        [LocalizedDescription("TRISTAR_ALARM_ADC_INPUT_MAX", typeof(DiscreteIoDescriptions))]
        ADC_input_max = 0x40000,  //       bit 18
        [LocalizedDescription("TRISTAR_ALARM_RESETS", typeof(DiscreteIoDescriptions))]
        Controller_was_reset = 0x80000,  //       bit 19
        /// <summary>
        /// Alarm_21 to Alarm_24 hold bits 20 to 23, so the number in each name is one more than its
        /// bit. Alarm_21 is 0x100000, which is 1 shifted left 20 places.
        /// </summary>
        [LocalizedDescription("TRISTAR_ALARM_HTD_VA", typeof(DiscreteIoDescriptions))]
        Alarm_21 = 0x100000, //   bit 20
        [LocalizedDescription("TRISTAR_ALARM_HTD_VB", typeof(DiscreteIoDescriptions))]
        Alarm_22 = 0x200000, //   bit 21
        [LocalizedDescription("TRISTAR_ALARM_HTD_TERM", typeof(DiscreteIoDescriptions))]
        Alarm_23 = 0x400000, //   bit 22
        [LocalizedDescription("TRISTAR_ALARM_IOM_DISCONNECT", typeof(DiscreteIoDescriptions))]
        Alarm_24 = 0x800000, //   bit 23
    }
    /// <summary>
    /// This enum is not [Flags]: the values 0 to 8 are single states, so compare them with ==.
    /// Reading them as bits misleads, because FLOAT (7, binary 111) has the same bits as
    /// NIGHT_CHECK, DISCONNECT and FAULT (1, 2 and 4) ORed together.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarChargeAndDiversionModesType : uint
    {
        [LocalizedDescription("TRISTAR_MODE_START", typeof(DiscreteIoDescriptions))]
        START = 0x0000,     //Init state after powerup, select state consistent with BV
        [LocalizedDescription("TRISTAR_MODE_NIGHT_CHECK", typeof(DiscreteIoDescriptions))]
        NIGHT_CHECK = 0x0001, //Night: periodically open array to sense Vb and thus detect day
        [LocalizedDescription("TRISTAR_MODE_DISCONNECT", typeof(DiscreteIoDescriptions))]
        DISCONNECT = 0x0002, //solar not present: transition as describe below
        [LocalizedDescription("TRISTAR_MODE_NIGHT", typeof(DiscreteIoDescriptions))]
        NIGHT = 0x0003, //Night: Enter here from disconnect
        [LocalizedDescription("TRISTAR_MODE_FAULT", typeof(DiscreteIoDescriptions))]
        FAULT = 0x0004, //Fault: either at power up or relay driver problem
        [LocalizedDescription("TRISTAR_MODE_BULK", typeof(DiscreteIoDescriptions))]
        BULK = 0x0005, //Day: full on charging at Va=Vb+delta: entered from night_check
        [LocalizedDescription("TRISTAR_MODE_PWM", typeof(DiscreteIoDescriptions))]
        PWM = 0x0006, //Day: entered from bulk: replaces solar diversion and includes equalization
        [LocalizedDescription("TRISTAR_MODE_FLOAT", typeof(DiscreteIoDescriptions))]
        FLOAT = 0x0007, //Day: FLOAT: 14->13.7 a special stage of pwm
        [LocalizedDescription("TRISTAR_MODE_EQUALIZE", typeof(DiscreteIoDescriptions))]
        EQUALIZE = 0x0008  //Day: EQUALIZE: special stage of pwm or on charging relay
    }
    /// <summary>
    /// This is also a plain code list, on the default int base, with values 0 to 7 set explicitly.
    /// NORMAL_OFF and OVERRIDE_LVD have description keys that differ from their member names, so
    /// their text is found under those keys.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarLoadAndLightingModesType
    {
        [LocalizedDescription("TRISTAR_LOAD_MODE_START", typeof(DiscreteIoDescriptions))]
        START = 0x0000,   //Init state after powerup, select state consistent with BV
        [LocalizedDescription("TRISTAR_LOAD_MODE_NORMAL", typeof(DiscreteIoDescriptions))]
        NORMAL = 0x0001,   //Normal: not low voltage disconnect
        [LocalizedDescription("TRISTAR_LOAD_MODE_LVD_WARN", typeof(DiscreteIoDescriptions))]
        LVD_WARN = 0x0002, //LVBO: Master Low Voltage: advance warning of LVD
        [LocalizedDescription("TRISTAR_LOAD_MODE_LVD", typeof(DiscreteIoDescriptions))]
        LVD = 0x0003,      //LVD: Master LVD
        [LocalizedDescription("TRISTAR_LOAD_MODE_FAULT", typeof(DiscreteIoDescriptions))]
        FAULT = 0x0004,    //Fault: either at power up since start state is not load driver controlled i.e. no fault state
        [LocalizedDescription("TRISTAR_LOAD_MODE_DISCONNECT", typeof(DiscreteIoDescriptions))]
        DISCONNECT = 0x0005, //one or both of clds outputs disconnected: Night Timer or Photovoltaic
        [LocalizedDescription("TRISTAR_LOAD_MODE_NO_POWER", typeof(DiscreteIoDescriptions))]
        NORMAL_OFF = 0x0006, //a output, typically nightlight, is off even though output should be on i.e. PV light saved
        [LocalizedDescription("TRISTAR_LOAD_MODE__LVD_OVERRIDE", typeof(DiscreteIoDescriptions))]
        OVERRIDE_LVD = 0x0007   //a output is on against LVD control
    }
    /// <summary>
    /// No value is set explicitly, so each member's number is its position counted from 0:
    /// LED_START is 0, YELLOW_LED is 8 and GYR_x_2 is 19. Adding or moving a member renumbers
    /// everything after it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarLedStateType
    {
        [LocalizedDescription("TRISTAR_LED_START", typeof(DiscreteIoDescriptions))]
        LED_START = 0,

        [LocalizedDescription("TRISTAR_LED_START2", typeof(DiscreteIoDescriptions))]
        LED_START2,

        [LocalizedDescription("TRISTAR_LED_BRANCH", typeof(DiscreteIoDescriptions))]
        LED_BRANCH,

        [LocalizedDescription("TRISTAR_LED_FAST_GREEN_BLINK", typeof(DiscreteIoDescriptions))]
        FAST_GREEN_BLINK,

        [LocalizedDescription("TRISTAR_LED_SLOW_GREEN_BLINK", typeof(DiscreteIoDescriptions))]
        SLOW_GREEN_BLINK,

        [LocalizedDescription("TRISTAR_LED_GREEN_BLINK_1HZ", typeof(DiscreteIoDescriptions))]
        GREEN_BLINK_1HZ,

        [LocalizedDescription("TRISTAR_LED_GREEN", typeof(DiscreteIoDescriptions))]
        GREEN_LED,

        /// <summary>
        /// By position, UNDEFINED_8 is 7 and UNDEFINED_10 is 9, so the number in these names is not
        /// their value.
        /// </summary>
        [LocalizedDescription("TRISTAR_LED_UNDEFINED_8", typeof(DiscreteIoDescriptions))]
        UNDEFINED_8,

        [LocalizedDescription("TRISTAR_LED_YELLOW", typeof(DiscreteIoDescriptions))]
        YELLOW_LED,

        [LocalizedDescription("TRISTAR_LED_UNDEFINED_10", typeof(DiscreteIoDescriptions))]
        UNDEFINED_10,

        [LocalizedDescription("TRISTAR_LED_BLINK_RED", typeof(DiscreteIoDescriptions))]
        BLINK_RED_LED,

        [LocalizedDescription("TRISTAR_LED_RED", typeof(DiscreteIoDescriptions))]
        RED_LED,

        [LocalizedDescription("TRISTAR_LED_RYG_ERROR", typeof(DiscreteIoDescriptions))]
        R_Y_G_ERROR,

        [LocalizedDescription("TRISTAR_LED_RY_G_ERROR", typeof(DiscreteIoDescriptions))]
        RY_G_ERROR,

        [LocalizedDescription("TRISTAR_LED_RG_Y_ERROR", typeof(DiscreteIoDescriptions))]
        RG_Y_ERROR,

        [LocalizedDescription("TRISTAR_LED_RY_ERROR_HTD", typeof(DiscreteIoDescriptions))]
        R_Y_ERROR_HTD,

        [LocalizedDescription("TRISTAR_LED_RG_ERROR_HVD", typeof(DiscreteIoDescriptions))]
        R_G_ERROR_HVD,

        [LocalizedDescription("TRISTAR_LED_RY_GY_ERROR", typeof(DiscreteIoDescriptions))]
        RY_GY_ERROR,

        [LocalizedDescription("TRISTAR_LED_GYR_ERROR", typeof(DiscreteIoDescriptions))]
        GYR_ERROR,

        [LocalizedDescription("TRISTAR_LED_GYR_x2", typeof(DiscreteIoDescriptions))]
        GYR_x_2
    }
    /// <summary>
    /// Flags on the int base, using bits 0 to 4. A logger word of 0x0006 decodes to
    /// Equalize_triggered and Entered_float. A word with any bit from 5 up set cannot be fully
    /// named, so ToString prints it as a plain number: 0x0021 prints as "33".
    /// </summary>
    [Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TristarLoggerFlagsType
    {
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_NONE", typeof(DiscreteIoDescriptions))]
        none = 0x0000,
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_RESET_DETECTED", typeof(DiscreteIoDescriptions))]
        Reset_detected = 0x0001,      // REMEMBER_reset                bit 0
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_EQ_TRIGGERED", typeof(DiscreteIoDescriptions))]
        Equalize_triggered = 0x0002,     // REMEMBER_eq_trigger           bit 1
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_ENTERED_FLOAT", typeof(DiscreteIoDescriptions))]
        Entered_float = 0x0004,          // REMEMBER_float                bit 2
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_ALARM", typeof(DiscreteIoDescriptions))]
        an_alarm_occurred = 0x0008,      // REMEMBER_alarm                bit 3
        [LocalizedDescription("TRISTAR_LOGGER_FLAGS_FAULT", typeof(DiscreteIoDescriptions))]
        a_fault_occurred = 0x0010       // REMEMBER_fault                bit 4
    }
}
