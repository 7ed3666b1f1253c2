using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Bogart
{
    /// <summary>
    /// Fault flags reported for the battery monitor
    /// </summary>
    [ComVisible(false)]
    [System.Flags]
    public enum BatteryMonitorFaultFlagsValueType : ushort
    {
        /// <summary>
        /// Battery charge is low
        /// </summary>
        LowCharge = 0x0001,

        /// <summary>
        /// Communication fault
        /// </summary>
        Comm = 0x0002,

        /// <summary>
        /// Data fault
        /// </summary>
        Data = 0x0004,

        /// <summary>Reserved</summary>
        Reserved3 = 0x0008,

        /// <summary>Reserved</summary>
        Reserved4 = 0x0010,

        /// <summary>Reserved</summary>
        Reserved5 = 0x0020,

        /// <summary>Reserved</summary>
        Reserved6 = 0x0040,

        /// <summary>Reserved</summary>
        Reserved7 = 0x0080,

        /// <summary>Reserved</summary>
        Reserved8 = 0x0100,

        /// <summary>Reserved</summary>
        Reserved9 = 0x0200,

        /// <summary>Reserved</summary>
        Reserved10 = 0x0400,

        /// <summary>Reserved</summary>
        Reserved11 = 0x0800,

        /// <summary>Reserved</summary>
        Reserved12 = 0x1000,

        /// <summary>Reserved</summary>
        Reserved13 = 0x2000,

        /// <summary>Reserved</summary>
        Reserved14 = 0x4000,

        /// <summary>Reserved</summary>
        Reserved15 = 0x8000
    }
}
