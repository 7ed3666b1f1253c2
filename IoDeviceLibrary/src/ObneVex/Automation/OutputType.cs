/*
 * Classifies an automation output as relay (0) or digital (1), with -1 for unknown. A field of
 * this type left uninitialized holds 0, which is relay, not unknown_output.
 */
using IoDeviceLibrary.Devices;
using CommonLibrary.LocalizedStrings;


namespace ObneVex.Automation
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum OutputType
    {
        [LocalizedDescription("AUTOMATION_OUTPUT_TYPE_UNKNOWN", typeof(Messages))]
        unknown_output = -1,
        [LocalizedDescription("AUTOMATION_OUTPUT_TYPE_RELAY", typeof(Messages))]
        relay = 0,
        [LocalizedDescription("AUTOMATION_OUTPUT_TYPE_DIGITAL", typeof(Messages))]
        digital_output = 1
    }
}
