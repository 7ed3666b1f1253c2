/*
 * Adds a Barix binary UDP broadcast to a network discovery base class. Option settings decide
 * whether the Barix port joins the base's port list. From the socket bound to that port, a fixed
 * five-byte command is broadcast. Replies arriving on that port are parsed into
 * BarixDiscoveryResponse objects and added to the base's result list. IsEcho lets the base tell
 * its own broadcast apart when it comes back. BarixDiscoveryEnabled must be true before
 * InitializeDiscoveryPortList runs, or the port is not listed.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using TimeSpan = System.TimeSpan;

using CommonLibrary;
using CommonLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public class BarixDeviceDiscovery : NetworkDeviceDiscovery
    {
        private const string className = "BarixDeviceDiscovery";

        #region Device discovery port
        public const int BARIX_BINARY_DISCOVERY_PROTOCOL_PORT = 30718;
        /// <summary>
        /// The command is sent unchanged, and IsEcho compares incoming packets against it byte for
        /// byte.
        /// </summary>
        public static byte[] DISCOVERY_COMMAND_DATA = { 0x81, 0x88, 0x53, 0x81, 0x01 };

        /// <summary>
        /// Starts false, so Barix discovery stays off until LoadOptionSettings or a caller turns it
        /// on.
        /// </summary>
        public bool BarixDiscoveryEnabled { get; set; }
        public int BarixDiscoveryPort { get; set; }
        #endregion Device discovery port

        public BarixDeviceDiscovery()
            : base()
        {
            string thisMethod = "::BarixDeviceDiscovery";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_ALL,
                className + thisMethod
                );

            // Setting the default here keeps the port valid even when LoadOptionSettings is never
            // called.
            this.BarixDiscoveryPort = BARIX_BINARY_DISCOVERY_PROTOCOL_PORT;
        }

        public override void LoadOptionSettings()
        {
            string thisMethod = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Error,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_DEVICE_DISCOVERY_SETTINGS,
                className + thisMethod
                );

            base.LoadOptionSettings();

            // If either read throws, the error is only traced. Properties not yet assigned keep
            // their earlier values; for example, a failure on the port read leaves the enabled
            // flag already updated.
            try
            {
                this.BarixDiscoveryEnabled = AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryEnabled;
                this.BarixDiscoveryPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryPort;
            }
            catch (System.Exception ex)
            {
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Error,
                    CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_DEVICE_DISCOVERY_SETTINGS,
                    className + thisMethod + ": Error loading option settings: " + ex.ToString()
                    );
            }
        }

        protected override void InitializeDiscoveryPortList()
        {
            string thisMethod = "::InitializeDiscoveryPortList";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_ALL,
                className + thisMethod
                );

            base.InitializeDiscoveryPortList();

            // When disabled, only the base ports are listed, so no Barix socket exists for sending
            // or receiving.
            if (this.BarixDiscoveryEnabled)
            {
                AddDiscoveryPort(this.BarixDiscoveryPort);
            }
        }

        protected override void SendDiscoveryCommand(Socket discoverySocket)
        {
            string thisMethod = "::SendDiscoveryCommand";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_ALL,
                className + thisMethod
                );
            
            // The base may call this for every discovery socket; only the one bound to the Barix
            // port sends.
            int port = ((IPEndPoint)discoverySocket.LocalEndPoint).Port;
            if (port != this.BarixDiscoveryPort) return;

            // The broadcast goes to the limited broadcast address on the same port number the
            // socket is bound to.
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, port);

            // Builds a hex string for the trace only, two uppercase digits per byte, so the five
            // bytes give ten characters.
            string discoveryCommandString = string.Empty;
            for (int i = 0; i < DISCOVERY_COMMAND_DATA.Length; i++)
                discoveryCommandString += DISCOVERY_COMMAND_DATA[i].ToString("X02");

            string str = ": " + System.DateTime.Now.TimeOfDay.ToString() + " Sending broadcast data " + discoveryCommandString + " from local endpoint " + discoverySocket.LocalEndPoint.ToString() + " to remote endpoint " + remoteEndPoint.ToString();
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Information,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_DISCOVERY_EXECUTION,
                className + thisMethod + str
                );

            discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, remoteEndPoint);
        }

        protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
        {
            string thisMethod = "::ProcessDiscoveryResponse";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_ALL,
                className + thisMethod
                );

            // Replies that arrived on any other local port are not handled here.
            if (localEndPoint.Port != this.BarixDiscoveryPort) return;

            BarixDiscoveryResponse response = new BarixDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);
            if ((response == null)
                || (response.MacAddress == null) || (response.MacAddress == string.Empty)
                || (response.IpAddress == null) || (response.IpAddress == string.Empty) || (response.IpAddress == "0.0.0.0"))
            {
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Warning,
                    CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_DISCOVERY_PROGRESS,
                    className + thisMethod + ": Response ingored: " + response.ToString()
                    );

                return;
            }

            AddDiscoveryResponseToList(response);
        }

        protected override bool IsEcho(int port, byte[] dataBuffer, int dataLength)
        {
            string thisMethod = "::IsEcho";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                CommonLibrary.Debugging.LoggingLevels.TRACE_LEVEL_ALL,
                className + thisMethod
                );

            // Only packets on the constant default port are tested. Anything else is never treated
            // as an echo.
            if (port == BARIX_BINARY_DISCOVERY_PROTOCOL_PORT)
            {
                // A packet is an echo only if it has exactly five bytes and every byte matches the
                // command. A five-byte reply that differs in any one byte is passed on as real
                // data.
                if (dataLength == DISCOVERY_COMMAND_DATA.Length)
                {
                    bool thisIsEcho = true;
                    for (int i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != DISCOVERY_COMMAND_DATA[i])
                        {
                            thisIsEcho = false;
                            break;
                        }
                    }

                    if (thisIsEcho) return true;
                }
            }

            return false;
        }
    }
}
