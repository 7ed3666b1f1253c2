namespace TeensyLibrary.Devices.TeensyCommon
{
    /// <summary>
    /// The base of a board's status snapshot (e.g. ApbStatus): a value kept whole in the board's
    /// property dictionary, whose changes TeensyDevice logs as JSON.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class TeensyStatusProperty
    {
    }
}
