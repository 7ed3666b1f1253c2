/*
 * Distance units, from feet (0) through kilometers (5), in declared order.
 */
namespace CommonLibrary.BaseTypes
{
    public enum DistanceUnitsDataType
    {
        feet,
        yards,
        miles,
        knots,
        meters,
        kilometers
    }
}
