using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary;

namespace NAudio.Telvotec.IO
{
    /// <summary>
    /// The DTMF audio interface as a device's control channel (the mass notification DTMF device's port).
    /// </summary>
    [XmlRoot("InterfaceDtmfControl")]
    [ComVisible(false)]
    public class InterfaceDtmfControl : InterfaceDtmf, IInterfaceDtmfControl
    {
        private const string className = "InterfaceDtmfControl";

        public InterfaceDtmfControl()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.CONSTRUCT, className + "::InterfaceDtmfControl()");
        }
    }
}
