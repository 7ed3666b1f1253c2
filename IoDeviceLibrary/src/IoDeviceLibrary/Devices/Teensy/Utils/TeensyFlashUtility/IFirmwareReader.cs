using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
    /// <summary>
    /// Common firmware reader interface
    /// </summary>
    [ComVisible(false)]
    public interface IFirmwareReader
    {
        /// <summary>
        /// Reads and returns a single firmware metadata item
        /// </summary>
        /// <returns>Firmware metadata</returns>
        TeensyFirmwareMetadata GetFirmwareMetadata(Enums.TeensyFirmwareBoardType boardType);

        /// <summary>
        /// Gets the firmware binary.
        /// </summary>
        /// <param name="boardType">Type of the board.</param>
        /// <returns>firmware binary</returns>
        byte[] GetFirmwareBinary(Enums.TeensyFirmwareBoardType boardType);
    }
}
