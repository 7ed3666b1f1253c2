/*
 * Schedule intervals from one_time (0) up to month (6).
 */
namespace CommonLibrary.Automation
{
    public enum ScheduleType
    {
        one_time,
        second,
        minute,
        hour,
        day,
        week,
        month
    }
}
