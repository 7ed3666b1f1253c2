/*
 * Servo drive makers with AMC=0 and ELMO=1, the reverse of the numbering in PanTiltServoDriveType.
 */
namespace PanTiltLibrary.Devices.ServoDrives
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public enum ServoDriveTypes
    {
        AMC = 0,
        ELMO = 1
    }
}
