/*
 * Transfer choices Abort (0), Overwrite and Rename; Abort is the default value.
 */
namespace CommonLibrary
{
    public enum FileTransferOption
    {
        Abort,
        Overwrite,
        Rename
    }
}
