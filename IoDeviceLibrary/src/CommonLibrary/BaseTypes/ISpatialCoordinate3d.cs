/*
 * Adds a settable elevation to latitude and longitude.
 */
using System.Xml.Serialization;

namespace CommonLibrary.BaseTypes
{
    public interface ISpatialCoordinate3d : ISpatialCoordinate
    {
        double Elevation { set; get; }
    }
}
