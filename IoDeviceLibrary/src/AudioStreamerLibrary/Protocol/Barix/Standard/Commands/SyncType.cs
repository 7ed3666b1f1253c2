/*
 * Sync roles Master (0) and Slave (1), so Master is the default value.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    public enum SyncType
    {
        Master,
        Slave
    }
}
