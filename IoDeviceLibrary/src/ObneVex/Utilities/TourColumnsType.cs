/*
 * Tour table columns numbered 0 to 6 in order, with Enabled first and Zoom last.
 */
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using System.Runtime.InteropServices;

namespace ObneVex.Utilities
{
    [ComVisible(false)]
    public enum TourColumnsType
    {
        Enabled = 0,
        Pan_Angle,
        Tilt_Angle,
        Name,
        Dwell,
        Speed,
        Zoom
    }
}
