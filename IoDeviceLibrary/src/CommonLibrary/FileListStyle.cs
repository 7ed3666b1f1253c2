/*
 * Listing styles: UnixStyle (0), then WindowsStyle, with Unknown last at 2.
 */
namespace CommonLibrary
{
    public enum FileListStyle
    {
        UnixStyle, WindowsStyle, Unknown
    };
}
