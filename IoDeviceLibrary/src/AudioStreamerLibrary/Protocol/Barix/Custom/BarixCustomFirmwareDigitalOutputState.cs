/*
 * Two output levels by declaration order: low is 0 and high is 1.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Custom
{
    public enum BarixCustomFirmwareDigitalOutputState
    {
        low,
        high
    }
}
