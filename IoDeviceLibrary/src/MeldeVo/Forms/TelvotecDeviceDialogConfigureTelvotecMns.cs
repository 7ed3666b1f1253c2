using System.Diagnostics;
using CommonLibrary;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Configures a mass notification unit of the NXT family (TELVOTEC NXT, Ixvilix Edge); the
    /// unit passes the configuration on to its controller.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogConfigureTelvotecMns : TelvotecDeviceDialogConfigure
    {
        private const string className = "TelvotecDeviceDialogConfigureTelvotecMns";

        public TelvotecDeviceDialogConfigureTelvotecMns()
        {
            string methodName = "::TelvotecDeviceDialogConfigureTelvotecMns";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.Name = className;
        }
    }
}
