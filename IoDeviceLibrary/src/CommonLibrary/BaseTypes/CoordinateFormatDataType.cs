/*
 * Angle text formats: degrees alone, with minutes, or with minutes and seconds.
 */
namespace CommonLibrary.BaseTypes
{
    public enum CoordinateFormatDataType
    {
        Degrees,
        Degrees_Minutes,
        Degrees_Minutes_Seconds
    }
}
