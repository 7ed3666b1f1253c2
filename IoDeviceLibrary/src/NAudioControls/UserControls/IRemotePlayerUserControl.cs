namespace NAudioControls.UserControls
{
    /// <summary>
    /// A panel that plays through a remote audio player; the main window leaves it out of its
    /// walk that hands devices to the panels.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IRemotePlayerUserControl
    {
    }
}
