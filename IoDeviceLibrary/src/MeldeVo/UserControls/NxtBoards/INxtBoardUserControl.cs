/*
 * Extends the NXT device user control with read-only access to the NxtBoardControlledDevice it
 * works on.
 */
using ObneVex.Devices;
using System.Runtime.InteropServices;

namespace MeldeVo.UserControls.NxtBoards
{
    [ComVisible(false)]
    public interface INxtBoardUserControl : ITelvotecNxtDeviceUserControl
    {
        NxtBoardControlledDevice NxtBoardControlledDevice { get; }
    }
}
