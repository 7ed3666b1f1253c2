/*
 * Three stream priorities by declaration order, from high at 0 to low at 2.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Custom
{
    public enum BarixCustomFirmwareStreamPriority
    {
        high,
        medium,
        low
    }
}
