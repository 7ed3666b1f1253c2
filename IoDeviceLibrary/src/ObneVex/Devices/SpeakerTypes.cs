/*
 * Values 0 to 7 follow declaration order, so Double_Horn_60 is 7; the RX models start at 1000, and
 * unknown is -1.
 */
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public enum SpeakerTypes
    {
        unknown = -1,
        Single_360X=0,
        Double_360X,
        Quad_360X,
        Eight_360X,
        Single_360Xm,
        Double_360Xm,
        Single_Horn_60,
        Double_Horn_60,
        RX_1000 = 1000,
        RX_500 = 1001,
        RXL = 1002
    }
}
