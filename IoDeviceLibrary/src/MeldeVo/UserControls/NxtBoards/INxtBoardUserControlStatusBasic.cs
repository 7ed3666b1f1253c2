/*
 * Adds to the board user control a call that returns an NxtDeviceDialogBoardStatusDetail dialog.
 */
using MeldeVo.Forms.Nxt;
using System.Runtime.InteropServices;

namespace MeldeVo.UserControls.NxtBoards
{
    [ComVisible(false)]
    public interface INxtBoardUserControlStatusBasic : INxtBoardUserControl
    {
        NxtDeviceDialogBoardStatusDetail GetStatusDetailChildDialog();
    }
}
