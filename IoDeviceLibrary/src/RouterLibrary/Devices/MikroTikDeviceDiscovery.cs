/*
 * Sends a probe broadcast on a MikroTik discovery UDP port and turns the replies into MikroTik
 * discovery responses, on top of a shared network discovery base class. LoadOptionSettings reads
 * the enabled flag and the port from DataManager settings. InitializeDiscoveryPortList then adds
 * that port only when the flag is set, so settings must be loaded before the port list is built.
 * Each socket or endpoint override returns early unless its local port equals
 * MikroTikDiscoveryPort, leaving other ports to other handlers. IsEcho marks the probe's own
 * broadcast, if it is received back, as an echo.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Devices;

using RouterLibrary;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Devices
{
    [ComVisible(false)]
    public class MikroTikDeviceDiscovery : NetworkDeviceDiscovery
    {
        #region Const variable.

        private const string className = nameof(MikroTikDeviceDiscovery);

        /// <summary>
        /// Default port, set by the constructor and kept until LoadOptionSettings replaces it.
        /// </summary>
        public const int MICROTIK_DISCOVERY_PORT = 5678;

        /// <summary>
        /// These bytes are both the probe payload and the pattern IsEcho matches, so changing them
        /// changes sending and echo detection together.
        /// </summary>
        public static byte[] DISCOVERY_COMMAND_DATA = new byte[4];

        #endregion

        /// <summary>
        /// Starts false, so no MikroTik port is registered until LoadOptionSettings sets it from
        /// the settings.
        /// </summary>
        public bool MikroTikDiscoveryEnabled { get; set; }

        public int MikroTikDiscoveryPort { get; set; }

        public MikroTikDeviceDiscovery() : base()
        {
            string METHOD_NAME = "::" + nameof(MikroTikDeviceDiscovery);
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Debugging.TEC.CONSTRUCTOR,
                className + METHOD_NAME);
            this.MikroTikDiscoveryPort = MICROTIK_DISCOVERY_PORT;
        }

        public override void LoadOptionSettings()
        {
            string METHOD_NAME = "::" + nameof(LoadOptionSettings);
            Debugging.TRACE_EVENT(TraceEventType.Error,
                (int)Debugging.TEC.INITIALIZE,
                className + METHOD_NAME);
            // The base settings load first. If DataManager throws, the error is only traced, and
            // any property not yet assigned keeps its earlier value (for the port, the constructor
            // default).
            base.LoadOptionSettings();
            try {
                this.MikroTikDiscoveryEnabled = DataManager.Instance.SettingDefaultMikroTikDiscoveryEnabled;
                this.MikroTikDiscoveryPort = DataManager.Instance.SettingDefaultMikroTikDiscoveryPort;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    (int)Debugging.TEC.INITIALIZE,
                    className + METHOD_NAME + ": Error loading option settings: " + ex.ToString());
            }
        }

        protected override void InitializeDiscoveryPortList()
        {
            string METHOD_NAME = "::" + nameof(InitializeDiscoveryPortList);
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Debugging.TEC.CONSTRUCTOR,
                className + METHOD_NAME);
            base.InitializeDiscoveryPortList();
            // The list reflects the flag and port at the time of this call, so later setting
            // changes take effect only if the list is built again.
            if (this.MikroTikDiscoveryEnabled)
                this.AddDiscoveryPort(this.MikroTikDiscoveryPort);
        }

        protected override void SendDiscoveryCommand(Socket discoverySocket)
        {
            string METHOD_NAME = "::" + nameof(SendDiscoveryCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Debugging.TEC.CONSTRUCTOR,
                className + METHOD_NAME);
            // The socket must be bound to an IP endpoint for this cast. Its local port serves both
            // as the filter and as the destination port of the broadcast.
            int port = ((IPEndPoint)discoverySocket.LocalEndPoint).Port;
            if (port != this.MikroTikDiscoveryPort)
                return;
            IPEndPoint discoveryEndPoint = new IPEndPoint(IPAddress.Broadcast, port);          
            string discoveryData = String.Empty;
            // Builds a log-only hex string of the payload, two uppercase digits per byte; for
            // example, a byte of 10 becomes "0A".
            for (int ii = 0; ii < DISCOVERY_COMMAND_DATA.Length; ii++)
                discoveryData += DISCOVERY_COMMAND_DATA[ii].ToString("X02");
            string vbMessage = ": " + DateTime.Now.TimeOfDay.ToString() +
                " Sending broadcast data " + discoveryData +
                " from local endpoint " + discoverySocket.LocalEndPoint.ToString() +
                " to remote endpoint " + discoveryEndPoint.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information,
                (int)Debugging.TEC.MESSAGE,
                className + METHOD_NAME + vbMessage);
            discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, discoveryEndPoint);
        }

        protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
        {
            string METHOD_NAME = "::" + nameof(ProcessDiscoveryResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Debugging.TEC.CONSTRUCTOR,
                className + METHOD_NAME);
            if (localEndPoint.Port != this.MikroTikDiscoveryPort)
                return;
            // Only the sender's address is passed on. The first responseLength bytes of the buffer
            // are interpreted by MikroTikDiscoveryResponse.
            MikroTikDiscoveryResponse discoveryResponse = new MikroTikDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);
            this.AddDiscoveryResponseToList(discoveryResponse);
        }

        protected override bool IsEcho(int port, byte[] dataBuffer, int dataLength)
        {
            string METHOD_NAME = "::" + nameof(IsEcho);
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Debugging.TEC.CONSTRUCTOR,
                className + METHOD_NAME);
            // Compares against the configured MikroTikDiscoveryPort, the port the probe is sent on.
            if (port == this.MikroTikDiscoveryPort)
            {
                // An echo needs the exact payload length and identical bytes. A longer reply that
                // merely starts with the probe bytes is therefore kept as a real response.
                if (dataLength == DISCOVERY_COMMAND_DATA.Length)
                {
                    bool bEcho = true;
                    for (int ii = 0; ii < dataLength; ii++)
                    {
                        if (dataBuffer[ii] != DISCOVERY_COMMAND_DATA[ii])
                        {
                            bEcho = false;
                            break;
                        }
                    }
                    if (bEcho)
                        return true;
                }
            }
            return false;
        }
    }
}
