/*
 * Device reset command. The constructor passes 33 to BarixCommand_c, which builds the request,
 * then traces its construction. After the base has set Message, it appends " (DeviceReset)" to it.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Restarts the device, sent as "c=33".
    /// </summary>
    class DeviceReset : BarixCommand_c
    {
        private const string className = "DeviceReset";

        public const int COMMAND = 33;

        public DeviceReset()
            : base(DeviceReset.COMMAND)
        {
            string thisMethod = "::DeviceReset";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (DeviceReset)";
        }
    }
}
