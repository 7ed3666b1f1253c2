/*
 * Latitude and longitude as doubles, both settable.
 */
namespace CommonLibrary.BaseTypes
{
    public interface ISpatialCoordinate
    {
        double Latitude { get; set; }
        double Longitude { get; set; }
    }
}
