/*
 * Discovers Lantronix serial port servers by broadcasting a fixed packet on a UDP discovery port
 * and keeping only usable replies. The constructor sets the port to its default, and
 * LoadOptionSettings then replaces both the port and the enabled flag from DataManager settings.
 * These values must be loaded before InitializeDiscoveryPortList runs, because that method adds
 * the port only when the flag is set. SendDiscoveryCommand and ProcessDiscoveryResponse both act
 * only on sockets bound to that port, so other discovery ports in the base list are left to other
 * handlers. Replies that pass the checks are added to the base class's response list.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using IoDeviceLibrary.Protocol.Lantronix;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace IoDeviceLibrary.Devices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LantronixDeviceDiscovery : NetworkDeviceDiscovery
    {
        #region Private Member Declarations

        private const string className = "LantronixDeviceDiscovery";

        /// <summary>
        /// SendDiscoveryCommand broadcasts this array and IsEcho compares incoming data against it,
        /// so the two only stay consistent while its contents are left unchanged.
        /// </summary>
        public static byte[] DISCOVERY_COMMAND_DATA = new byte[] { 0x00, 0x00, 0x00, 0xF6 };

        public const int LANTRONIX_DISCOVERY_PORT = 30718;

        public const string DEFAULT_DEVICE_DESCRIPTION = "Lantronix Serial Port Server";
        #endregion Private Member Declarations

        #region Public Properties

        /// <summary>
        /// This is false until LoadOptionSettings sets it, so a fresh instance adds no Lantronix
        /// port.
        /// </summary>
        public bool LantronixDiscoveryEnabled { get; set; }

        public int LantronixDiscoveryPort { get; set; }
        #endregion Public Properties

        #region Public Methods

        public LantronixDeviceDiscovery() : base()
        {
            string MethodName = "::LantronixDeviceDiscovery";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            // LoadOptionSettings may later replace this default.
            LantronixDiscoveryPort = LANTRONIX_DISCOVERY_PORT;
        }

        public override void LoadOptionSettings()
        {
            string MethodName = "::LoadOptionSettings";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + MethodName);

            base.LoadOptionSettings();

            // If a settings read throws, the error is traced and each property keeps its earlier
            // value, so the port stays 30718 from the constructor.
            try
            {
                LantronixDiscoveryEnabled = DataManager.Instance.SettingDefaultLantronixDiscoveryEnabled;
                LantronixDiscoveryPort = DataManager.Instance.SettingDefaultLantronixDiscoveryPort;
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + MethodName + ": Error loading option settings: " + ex.ToString());
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected override void InitializeDiscoveryPortList()
        {
            string MethodName = "::InitializeDiscoveryPortList";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            base.InitializeDiscoveryPortList();

            // When discovery is disabled, the Lantronix port never enters the base port list.
            if (LantronixDiscoveryEnabled)
            {
                AddDiscoveryPort(LantronixDiscoveryPort);
            }
        }

        protected override void SendDiscoveryCommand(Socket discoverySocket)
        {
            string MethodName = "::SendDiscoveryCommand";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            int localPort = ((IPEndPoint)discoverySocket.LocalEndPoint).Port;

            // A socket bound to any other port is skipped without sending anything.
            if (localPort != LantronixDiscoveryPort)
            {
                return;
            }

            IPEndPoint remoteEndpoint = new IPEndPoint(IPAddress.Broadcast, localPort);

            string cmdBytes = string.Empty;

            // Each byte becomes two uppercase hex digits, so the four command bytes make an
            // eight-character string used only for the trace.
            for (int i = 0; i < DISCOVERY_COMMAND_DATA.Length; i++)
            {
                cmdBytes += DISCOVERY_COMMAND_DATA[i].ToString("X02");
            }

            string messageBody = ": " + System.DateTime.Now.TimeOfDay.ToString() +
                " Sending broadcast data " + cmdBytes + " from local endpoint " + discoverySocket.LocalEndPoint.ToString() +
                " to remote endpoint " + remoteEndpoint.ToString();

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + MethodName + messageBody);

            discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, remoteEndpoint);
        }

        protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte [] responseData, int responseLength)
        {
            string MethodName = "::ProcessDiscoveryResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            // Replies arriving on other local ports are ignored here, in the same way as in
            // SendDiscoveryCommand.
            if (localEndPoint.Port != LantronixDiscoveryPort)
            {
                return;
            }

            DiscoveryResponse response = new DiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

            if (response == null || string.IsNullOrEmpty(response.MacAddress) || string.IsNullOrEmpty(response.IpAddress) || response.IpAddress == "0.0.0.0")
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + MethodName + ": Response ingored: " + response.ToString());
                return;
            }

            // Only replies that pass every check above reach the shared list.
            AddDiscoveryResponseToList(response);
        }

        /// <summary>
        /// PURPOSE: To check if the data returned is the same data that was sent out
        /// for the discovery command.  If it is, the data will be treated as an echo
        /// and be ignored.
        /// </summary>
        protected override bool IsEcho(int port, byte[] dataBuffer, int dataLength)
        {
            string MethodName = "::IsEcho";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            // Data arriving on any other port is never treated as an echo.
            if (port == LANTRONIX_DISCOVERY_PORT)
            {
                // Checking the length first means the loop below never indexes past either array.
                if (dataLength == DISCOVERY_COMMAND_DATA.Length)
                {
                    bool isEcho = true;

                    // The first mismatched byte ends the loop and marks the data as a genuine
                    // reply.
                    for (int i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != DISCOVERY_COMMAND_DATA[i])
                        {
                            isEcho = false;
                            break;
                        }
                    }

                    if (isEcho)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion Protected Methods
    }
}
