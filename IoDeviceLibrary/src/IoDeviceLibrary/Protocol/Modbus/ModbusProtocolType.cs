using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Modbus
{
    /// <summary>
    /// Modbus Protocol Type
    /// </summary>
    [ComVisible(false)]
    public enum ModbusProtocolType
    {
        /// <summary>
        /// MODBUS RTU
        /// </summary>
        MODBUS_RTU,

        /// <summary>
        /// MODBUS TCP
        /// </summary>
        MODBUS_TCP,

        /// <summary>
        /// MODBUS ASCII
        /// </summary>
        MODBUS_ASCII,
    }
}
