using CommonLibrary.Protocol.JSON;
using System.Collections;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol
{
    /// <summary>
    /// Power module status
    /// </summary>
    [ComVisible(false)]
    public interface IPowerModuleDetailedStatusType : IJsonSerializable
    {

        /// <summary>
        /// Gets the length in bytes.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// external power, AC and/or Solar, must be charging and more than 24V
        /// </summary>
        CommonLibrary.Protocol.OperationalStatusType Status  { get;set; }

        /// <summary>
        /// If Fault flags == none then normal, else error
        /// </summary>
        PowerModuleFaultsType FaultDetail { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        uint State { get; set; }

        /// <summary>
        ///     voltage in mv
        /// </summary>
        double BatteryVoltage { get; set; }

        /// <summary>
        ///     percent battery is charged
        /// </summary>
        uint BatteryPercent { get; set; }


        /// <summary>
        /// Gets the differences between this message and the provided one
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        Hashtable GetDifferences(IPowerModuleDetailedStatusType data);

        /// <summary>
        /// Converts the byte array to the Power module detailed status type
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="startIndex">The start index.</param>
        /// <returns>next available index</returns>
        int FromArray(byte[] data, int startIndex);

        /// <summary>
        /// Returns the object as a byte array
        /// </summary>
        /// <returns></returns>
        byte[] ToArray();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        IPowerModuleDetailedStatusType Clone();

    }



    /// <summary>
    ///     flags for all possible power module states
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum PowerModuleStateType : uint
    {
        /// <summary>
        /// none
        /// </summary>
        none = 0,
        /// <summary>
        /// Device is operating in inverter mode
        /// </summary>
        Inverter_mode = 0x40000,
        /// <summary>
        /// Device is operating in bypass mode
        /// </summary>
        Bypass_mode = 0x20000,
        /// <summary>
        /// Device has Shore power
        /// </summary>
        Ac_In = 0x10000,
        /// <summary>
        /// Device is charging from the Shore power
        /// </summary>
        Ac_Charging = 0x8000,
        /// <summary>
        /// Device is charging from the SOlar power
        /// </summary>
        Solar_Charging = 0x4000,
        /// <summary>
        /// Not sure what this is
        /// </summary>
        unknown2000 = 0x2000,
        /// <summary>
        /// Low battery state
        /// </summary>
        Battery_low = 0x1000,
        /// <summary>
        /// Battery empty
        /// </summary>
        Battery_used_up = 0x0800,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown400 = 0x400,

        /// <summary>
        ///     remote_on_off input is low, equipment is off
        /// </summary>
        Remote_Off = 0x0200,

        /// <summary>
        /// Not sure
        /// </summary>
        unknown100 = 0x100,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown80 = 0x80,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown40 = 0x40,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown20 = 0x20,

        /// <summary>
        /// Not sure
        /// </summary>
        unknown10 = 0x10,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown8 = 0x8,
        /// <summary>
        /// Not sure
        /// </summary>
        unknown4 = 0x4,
        /// <summary>
        ///     previous operation of device was abnormally shutdown
        /// </summary>
        Abnormal_Shutdown = 0x2,

        /// <summary>
        /// Device is off
        /// </summary>
        Power_Off = 0x1
    }
    /// <summary>
    ///     flags for all possible fault states
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum PowerModuleFaultFlagsValueType : uint
    {
        /// <summary>
        /// no faults
        /// </summary>
        none = 0x0000,

        /// <summary>
        ///     device is off
        /// </summary>
        Power_Off = 0x0001,

        /// <summary>
        ///     previous operation of device was abnormally shutdown
        /// </summary>
        Abnormal_Shutdown = 0x0002,

        /// <summary>
        /// Not sure
        /// </summary>
        Reserved02 = 0x0004,

        /// <summary>
        ///     communication error with the charger (Meanwell) device
        /// </summary>
        Charger_Device = 0x0008,

        /// <summary>
        ///     comm error with Charger (Meanwell) module
        /// </summary>
        Charger_Com = 0x0010,

        /// <summary>
        ///     comm error with Bogart
        /// </summary>
        Battery_Monitor_Com = 0x0020,

        /// <summary>
        ///     Bogart missing or defective
        /// </summary>
        Battery_Monitor_Device = 0x0040,

        /// <summary>
        /// Unknown
        /// </summary>
        Reserved07 = 0x0080,

        /// <summary>
        /// Unknown
        /// </summary>
        Reserved08 = 0x0100,

        /// <summary>
        ///     remote_on_off input is low, equipment is off
        /// </summary>
        Remote_Off = 0x0200,

        /// <summary>
        /// Unknown
        /// </summary>
        Reserved10 = 0x0400,

        /// <summary>
        ///     battery charge is at zero
        /// </summary>
        Battery_used_up = 0x0800,

        /// <summary>
        ///     battery charge is at 15% or less
        /// </summary>
        Battery_low = 0x1000,
    }
}
