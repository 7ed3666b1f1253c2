using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
    /// <summary>
    /// Teensy Upater interface
    /// </summary>
    [ComVisible(false)]
    public interface ITeensyUpdater
    {
        /// <summary>
        /// Updates the teensy device with the provided firmware.
        /// </summary>
        /// <param name="board">The board.</param>
        /// <param name="firmware">The firmware.</param>
        void UpdateFirmware(TeensyDevice board, TeensyFirmware firmware);
    }
}
