using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Byte-backed status codes 0 through 5; a cast byte above 5 yields a value with no name.
    /// </summary>
    [ComVisible(false)]
    public enum OperationalStatusType : byte
    {
        INACTIVE = 0x00,
        ACTIVE = 0x01,
        LOWPOWER = 0x02,
        FAULTED = 0x03,
        FATALLY_FAULTED = 0x04,
        DIAGNOSTICS_ACTIVE = 0x05,
    }
}
