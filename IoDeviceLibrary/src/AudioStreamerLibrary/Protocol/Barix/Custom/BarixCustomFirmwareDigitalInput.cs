/*
 * Numbers the two custom-firmware digital inputs from 1, so 0 names neither.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Custom
{
    public enum BarixCustomFirmwareDigitalInput
    {
        PIO11 = 1,
        PIO17 = 2
    }
}
