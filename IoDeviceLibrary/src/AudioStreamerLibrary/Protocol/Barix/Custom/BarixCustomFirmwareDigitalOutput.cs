/*
 * Numbers the two custom-firmware digital outputs from 1, so 0 names neither.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Custom
{
    public enum BarixCustomFirmwareDigitalOutput
    {
        PIO29 = 1,
        PIO30 = 2
    }
}
