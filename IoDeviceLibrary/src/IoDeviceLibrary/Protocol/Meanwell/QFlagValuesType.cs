using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// power states of the device as reported by the Q<n> commands
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum QFlagValuesType : uint
    {
        /// <summary>
        /// no faults
        /// </summary>
        none = 0,

        /// <summary>
        ///     device is operating in inverter mode
        /// </summary>
        Inverter_mode = 0x40000,

        /// <summary>
        ///     device is operating in bypass mode
        /// </summary>
        Bypass_mode = 0x20000,

        /// <summary>
        ///     device has Shore (AC) power
        /// </summary>
        Ac_In = 0x10000,

        /// <summary>
        ///     device is charging the battery using the Shore power (AC Power)
        /// </summary>
        Ac_Charging = 0x8000,

        /// <summary>
        ///     device is charging the battery using the SOLAR array
        /// </summary>
        Solar_Charging = 0x4000,

        /// <summary>
        ///     ? - not sure what this means
        /// </summary>
        Saving_Mode = 0x2000,

        /// <summary>
        ///     battery charge is at 15% or less -
        ///     this value is reported in the battery monitor, this is not
        ///     reported by the battery charger
        /// </summary>
        Battery_low = 0x1000,

        /// <summary>
        ///     battery charge is at zero - this value is reported in the battery monitor, this is not
        ///     reported by the battery charger
        /// </summary>
        Battery_used_up = 0x0800,

        /// <summary>
        ///     battery voltage has exceeded high voltage threshold
        /// </summary>
        Battery_over_voltage_protection = 0x0400,

        /// <summary>
        ///     remote_on_off input is LO, equipment is off
        /// </summary>
        Remote_Off = 0x0200,

        /// <summary>
        ///     LO mode - "overload protection or overload is less than 100%"
        /// </summary>
        Overload_protection_100 = 0x0100,

        /// <summary>
        ///     INV mode "overload protection or over load 100% - 115%"
        /// </summary>
        Overload_protection_115 = 0x0080,

        /// <summary>
        ///     INV mode "overload protection or over load 115% - 150%"
        /// </summary>
        Overload_protection_150 = 0x0040,

        /// <summary>
        ///     operating temperature of the inverter is too high
        /// </summary>
        Inverter_over_temperature_protection = 0x0020,

        ///<summary>
        ///     internal fan is locked protection
        ///</summary>
        Fan_lock_protection = 0x00800000,

        /// <summary>
        ///     INV mode under voltage protection
        /// </summary>
        Inverter_under_voltage_protection = 0x0010,

        /// <summary>
        ///     INV mode over voltage protection
        /// </summary>
        Inverter_over_voltage_protection = 0x0008,

        /// <summary>
        ///     INV mode fault
        /// </summary>
        Inverter_fault = 0x0004,

        /// <summary>
        ///     previous operation of device was abnormally shutdown
        /// </summary>
        Abnormal_Shutdown = 0x0002,

        /// <summary>
        ///     device is off
        /// </summary>
        Power_Off = 0x0001
    }
}
