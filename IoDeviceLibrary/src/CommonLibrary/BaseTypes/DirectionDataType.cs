/*
 * Compass directions in alphabetical order, from East (0) to West (3).
 */
namespace CommonLibrary.BaseTypes
{
    public enum DirectionDataType
    {
        East,
        North,
        South,
        West
    }
}
