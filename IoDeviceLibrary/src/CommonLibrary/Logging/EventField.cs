namespace CommonLibrary.Logging
{
    /// <summary>
    /// The columns of an event logger's tables, by position.
    /// </summary>
    public enum EventField
    {
        TYPE = 0,
        TIME_STAMP = 1,
        SOURCE_MODULE = 2,
        SOURCE_ENDPOINT = 3,
        PROPERTY = 4,
        VALUE = 5
    }
}
