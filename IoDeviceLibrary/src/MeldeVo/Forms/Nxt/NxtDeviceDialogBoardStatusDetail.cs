namespace MeldeVo.Forms.Nxt
{
    /// <summary>
    /// The detailed status child dialog of an NXT board control.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NxtDeviceDialogBoardStatusDetail : TelvotecDeviceDialog
    {
    }
}
