namespace CommonLibrary
{
    /// <summary>
    /// Telnet option codes; 3 is Suppress Go Ahead.
    /// </summary>
    internal enum Options
    {
        SGA = 3,			// .		Suppress Go Ahead
    }
}
