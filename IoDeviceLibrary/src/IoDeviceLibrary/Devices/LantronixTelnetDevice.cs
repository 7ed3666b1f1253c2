/*
 * Every network property forwards to the interface port only when that port is a socket. Otherwise
 * it returns a fallback (empty, 0, -1 or unknown) and ignores writes. Because these values live on
 * the port, they are marked XmlIgnore. InitializeProperties installs a telnet interface, so the
 * properties only take effect once it has run.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// A Lantronix serial port server reached over its telnet setup port (9999 by default). The
    /// setup menus are walked by LantronixDevice; this class supplies the telnet port and its
    /// network address, and reports a failed connection through DeviceCommunicationTimeout.
    /// </summary>
    [ComVisible(false)]
    public class LantronixTelnetDevice : LantronixDevice
    {
        private const string className = "LantronixTelnetDevice";

        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        public LantronixTelnetDevice()
        {
            string modName = "::LantronixTelnetDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG, className + modName);
        }

        /// <summary>
        /// Null when InterfacePort is missing or is not a socket. That is why each property below
        /// checks it, and why writes made while it is null are dropped without notice.
        /// </summary>
        private IInterfaceSocket TelnetSocket
        {
            get { return InterfacePort as IInterfaceSocket; }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get { return TelnetSocket == null ? string.Empty : TelnetSocket.RemoteIpAddress; }
            set { if (TelnetSocket != null) TelnetSocket.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public int RemotePort
        {
            get { return TelnetSocket == null ? 0 : TelnetSocket.RemotePort; }
            set { if (TelnetSocket != null) TelnetSocket.RemotePort = value; }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            // -1 marks "no socket" for the timeout and the buffer size, while RemotePort uses 0
            // for the same case.
            get { return TelnetSocket == null ? -1 : TelnetSocket.SocketTimeOut; }
            set { if (TelnetSocket != null) TelnetSocket.SocketTimeOut = value; }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get { return TelnetSocket == null ? -1 : TelnetSocket.SendBufferSize; }
            set { if (TelnetSocket != null) TelnetSocket.SendBufferSize = value; }
        }

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get { return TelnetSocket == null ? NetworkProtocolType.unknown : TelnetSocket.NetworkProtocol; }
            set { if (TelnetSocket != null) TelnetSocket.NetworkProtocol = value; }
        }

        public string MacAddress { get; set; }

        public int WebPagePort { get; set; }

        protected override void InitializeProperties()
        {
            string modName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG, className + modName);

            // A new InterfaceTelnet replaces a missing or disposed port before the base runs, so
            // the base initializes against a usable port.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceTelnet();
            }
            base.InitializeProperties();

            // Set after base.InitializeProperties, so these values hold even if the base call set
            // any of them.
            RemotePort = DEFAULT_TELNET_PORT;
            WebPagePort = DEFAULT_WEB_APP_PORT;
            MacAddress = string.Empty;
        }

        protected override void OpenConnection()
        {
            string modName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG, className + modName);

            try
            {
                base.OpenConnection();
            }
            catch (Exception ex)
            {
                // Subscribers hear of the open failure first. Then "throw;" rethrows it with its
                // original stack trace, so callers still get the exception.
                DeviceCommunicationTimeout?.Invoke(this, new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure, this, ex));
                throw;
            }
        }
    }
}
