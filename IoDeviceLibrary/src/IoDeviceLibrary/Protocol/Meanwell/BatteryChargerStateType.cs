using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Power states of the device as reported by the battery charger Q? commands
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum BatteryChargerStateType : uint
    {
        /// <summary>
        /// none
        /// </summary>
        none = 0,

        /// <summary>
        /// INV Mode
        /// </summary>
        Inverter_mode = 0x40000,

        /// <summary>
        /// LI Mode
        /// </summary>
        Bypass_mode = 0x20000,
        /// <summary>
        /// LI Mode
        /// </summary>
        Ac_In = 0x10000,
        /// <summary>
        /// LI Mode
        /// </summary>
        Ac_Charging = 0x8000,
        /// <summary>
        /// LI Mode
        /// </summary>
        Solar_Charging = 0x4000,

        /// <summary>
        ///     not sure what this is
        /// </summary>
        Saving_Mode = 0x2000,

        /// <summary>
        ///     battery is at low level
        /// </summary>
        Battery_low = 0x1000,

        /// <summary>
        ///     not sure what this is
        /// </summary>
        Battery_used_up = 0x0800,

        /// <summary>
        ///     battery voltage is too high
        /// </summary>
        Battery_over_voltage_protection = 0x0400,

        /// <summary>
        ///     remote_on_off input is low, equipment is off
        /// </summary>
        Remote_Off = 0x0200,

        /// <summary>
        ///     LI mode overload protection or overload less than 100%
        /// </summary>
        Overload_protection_100 = 0x0100,

        /// <summary>
        ///     INV mode overload protection or over load 100~115%
        /// </summary>
        Overload_protection_115 = 0x0080,

        /// <summary>
        ///     INV mode overload protection or over load 115~150%
        /// </summary>
        Overload_protection_150 = 0x0040,

        /// <summary>
        ///     operating temperature of the inverter is too high
        /// </summary>
        Inverter_over_temperature_protection = 0x0020,

        /// <summary>
        ///     fan lock protection
        /// </summary>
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
