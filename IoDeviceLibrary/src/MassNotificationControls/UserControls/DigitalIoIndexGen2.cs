namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Indexes into the digital outputs of a mass notification unit with an I/O board; the
    /// amplifiers' driver self-test outputs follow one another from Amp1DriverSelfTest.
    /// </summary>
    public enum DigitalIoIndexGen2
    {
        Amp1DriverSelfTest = 0,
    }
}
