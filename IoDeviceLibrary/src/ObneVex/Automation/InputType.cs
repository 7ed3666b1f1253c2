/*
 * Classifies an automation input as digital (0) or analog (1), with -1 for unknown. The default
 * value of the type is 0, which is digital_input, not unknown_input.
 */
using CommonLibrary.LocalizedStrings;


namespace ObneVex.Automation
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum InputType
    {
        [LocalizedDescription("AUTOTION_INPUTTYPE_UNKNOWN", typeof(Messages))]
        unknown_input = -1,
        [LocalizedDescription("AUTOTION_INPUTTYPE_DIGITAL", typeof(Messages))]
        digital_input = 0,
        [LocalizedDescription("AUTOTION_INPUTTYPE_ANALOG", typeof(Messages))]
        analog_input = 1
    }
}
