namespace CommonLibrary
{
    /// <summary>
    /// Telnet verb bytes. IAC, 255, comes before each verb in the stream.
    /// </summary>
    internal enum Verbs
    {
        WILL = 251,			// .		Will
        WONT = 252,			// .   	Wont
        DO = 253,			// .   	Do
        DONT = 254,			// .   	Don't
        IAC = 255			// .   	Interpret as command
    }
}
