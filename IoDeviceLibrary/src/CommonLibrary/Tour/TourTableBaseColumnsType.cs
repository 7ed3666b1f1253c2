/*
 * Names the three base columns of a tour table; with no explicit values, Enabled is 0, Name is 1
 * and Dwell is 2.
 */
using CommonLibrary.Devices;
using System.Xml.Serialization;

namespace CommonLibrary.Tour
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum TourTableBaseColumnsType
    {
        Enabled,
        Name,
        Dwell
    }
}
