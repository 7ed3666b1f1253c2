/*
 * Internal contract for one coordinate angle, held as fractional degrees plus a direction, with a
 * sexagesimal view and NMEA parsing.
 */
namespace CommonLibrary.BaseTypes
{
    internal interface ICoordinateAngle
    {
        double CoordinateAngleInFractionalDegrees { get; set; }
        SexagesimalDataType CoordinateAngleInSexagesimal { get; }
        DirectionDataType CoordinateDirection { get; set; }

        void ParseNmeaTllSentence(string tllCoordinate, string direction);
    }
}
