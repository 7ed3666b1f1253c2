/*
 * GPS fix level as a byte: none, two-dimensional or three-dimensional.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum GpsFixQualityType : byte
    {
        None = 0x00,
        TwoDimension = 0x01,
        ThreeDimension = 0x02
    }
}
