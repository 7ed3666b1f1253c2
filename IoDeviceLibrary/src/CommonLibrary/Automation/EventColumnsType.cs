/*
 * Four column names, valued 0 to 3 in declared order.
 */
namespace CommonLibrary.Automation
{
    public enum EventColumnsType
    {
        Enabled,
        Name,
        Trigger,
        Action
    }
}
