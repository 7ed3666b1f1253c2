using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using System.Xml.Serialization;
using AudioStreamerLibrary;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using RouterLibrary;
using RouterLibrary.Protocol.MikroTik;
using RouterLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using PanTiltLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;
using VideoStreamerLibrary.Devices;
using IoDeviceLibrary.Protocol.Lantronix;
using IoDeviceLibrary.Devices;

namespace ObneVex.Devices
{
    /// <summary>
    /// Discover TELVOTEC devices.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDiscovery : NetworkDeviceDiscovery
    {
        #region Class Constants

        /// <summary>
        /// Prefix for every trace title in this class, so log lines can be filtered by class.
        /// </summary>
        private const string className = "TelvotecDeviceDiscovery";

        #endregion

        #region Properties

        /// <summary>
        /// Get/set value indicating whether to discover Axis devices.
        /// </summary>
        public bool AxisDiscoveryEnabled { get; set; }

        /// <summary>
        /// Get/set comm port to use for Axis discovery.
        /// </summary>
        public int AxisDiscoveryPort { get; set; }

        /// <summary>
        /// Get/set value indicating whether to discover Barix devices.
        /// </summary>
        public bool BarixDiscoveryEnabled { get; set; }

        /// <summary>
        /// Get/set comm port to use for Barix discovery.
        /// </summary>
        public int BarixDiscoveryPort { get; set; }

        /// <summary>
        /// Get/set value indicating whether to discover Lantronix devices.
        /// </summary>
        public bool LantronixDiscoveryEnabled { get; set; }

        /// <summary>
        /// Get/set comm port to use for Lantronix discovery.
        /// </summary>
        public int LantronixDiscoveryPort { get; set; }

        /// <summary>
        /// Get/set value indicating whether to discover MikroTik devices.
        /// </summary>
        public bool MikroTikDiscoveryEnabled { get; set; }

        /// <summary>
        /// Get/set comm port to use for MikroTik discovery.
        /// </summary>
        public int MikroTikDiscoveryPort { get; set; }

        /// <summary>
        /// Get/set value indicating whether to discover Moxa devices.
        /// </summary>
        public bool MoxaDiscoveryEnabled { get; set; }

        /// <summary>
        /// Get/set comm port to use for Moxa discovery.
        /// </summary>
        public int MoxaDiscoveryPort { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Initialize class parameters.
        /// </summary>
        public TelvotecDeviceDiscovery() :
            base()
        {
            String title = TelvotecDeviceDiscovery.className + "::TelvotecDeviceDiscovery";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // set default discovery ports
            this.AxisDiscoveryPort = 5353;
            // Barix and Lantronix both default to port 30718, so the send, echo and response code
            // below handles two vendors on that one port.
            this.BarixDiscoveryPort = 30718;
            this.MikroTikDiscoveryPort = 5678;
            this.LantronixDiscoveryPort = 30718;
            this.MoxaDiscoveryPort = 4800;
        }

        #endregion

        /// <summary>
        /// Load the option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            String title = TelvotecDeviceDiscovery.className + "::LoadOptionSettings";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // load the parent class settings
            base.LoadOptionSettings();

            // If a DataManager read throws, the properties set before it keep their new values and
            // the rest keep their old ones. The error is only traced, never rethrown.
            try
            {
                this.AxisDiscoveryEnabled = VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryEnabled;
                this.AxisDiscoveryPort = VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryPort;
                this.BarixDiscoveryEnabled = AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryEnabled;
                this.BarixDiscoveryPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryPort;
                this.MikroTikDiscoveryEnabled = RouterLibrary.DataManager.Instance.SettingDefaultMikroTikDiscoveryEnabled;
                this.MikroTikDiscoveryPort = RouterLibrary.DataManager.Instance.SettingDefaultMikroTikDiscoveryPort;
                this.LantronixDiscoveryEnabled = IoDeviceLibrary.DataManager.Instance.SettingDefaultLantronixDiscoveryEnabled;
                this.LantronixDiscoveryPort = IoDeviceLibrary.DataManager.Instance.SettingDefaultLantronixDiscoveryPort;
                this.MoxaDiscoveryEnabled = PanTiltLibrary.DataManager.Instance.SettingDefaultMoxaDiscoveryEnabled;
                this.MoxaDiscoveryPort = PanTiltLibrary.DataManager.Instance.SettingDefaultMoxaDiscoveryPort;
            }
            catch (Exception ex)
            {
				Debugging.TRACE_EVENT(TraceEventType.Error, (Int32)TraceEventType.Error, title + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Save the option settings.
        /// </summary>
        public override void SaveOptionSettings()
        {
            String title = TelvotecDeviceDiscovery.className + "::SaveOptionSettings";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // save the parent class settings
            base.SaveOptionSettings();

            // An exception here has the same effect as in LoadOptionSettings: earlier assignments
            // stand, later ones are skipped, and nothing is rethrown.
            try
            {
                VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryEnabled = this.AxisDiscoveryEnabled;
                VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryPort = this.AxisDiscoveryPort;
                AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryEnabled = this.BarixDiscoveryEnabled;
                AudioStreamerLibrary.DataManager.Instance.SettingDefaultBarixDiscoveryPort = this.BarixDiscoveryPort;
                RouterLibrary.DataManager.Instance.SettingDefaultMikroTikDiscoveryEnabled = this.MikroTikDiscoveryEnabled;
                RouterLibrary.DataManager.Instance.SettingDefaultMikroTikDiscoveryPort = this.MikroTikDiscoveryPort;
                IoDeviceLibrary.DataManager.Instance.SettingDefaultLantronixDiscoveryEnabled = this.LantronixDiscoveryEnabled;
                IoDeviceLibrary.DataManager.Instance.SettingDefaultLantronixDiscoveryPort = this.LantronixDiscoveryPort;
                PanTiltLibrary.DataManager.Instance.SettingDefaultMoxaDiscoveryEnabled = this.MoxaDiscoveryEnabled;
                PanTiltLibrary.DataManager.Instance.SettingDefaultMoxaDiscoveryPort = this.MoxaDiscoveryPort;
            }
            catch (Exception ex)
            {
				Debugging.TRACE_EVENT(TraceEventType.Error, (Int32)TraceEventType.Error, title + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Initialize the discovery port list.
        /// </summary>
        protected override void InitializeDiscoveryPortList()
        {
            String title = TelvotecDeviceDiscovery.className + "::InitializeDiscoveryPortList";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // initialize the base discovery port list
            base.InitializeDiscoveryPortList();

            // add the Axis discovery port, if enabled
            if (this.AxisDiscoveryEnabled == true)
            {
                // The Enabled flags default to false, so until LoadOptionSettings sets them the
                // list holds only the base ports.
                this.AddDiscoveryPort(this.AxisDiscoveryPort);
            }

            // add the Barix discovery port, if enabled
            if (this.BarixDiscoveryEnabled == true)
            {
                this.AddDiscoveryPort(this.BarixDiscoveryPort);
            }

            // add the MikroTik discovery port, if enabled
            if (this.MikroTikDiscoveryEnabled == true)
            {
                this.AddDiscoveryPort(this.MikroTikDiscoveryPort);
            }

            // add the Lantronix discovery port, if enabled
            if (this.LantronixDiscoveryEnabled == true)
            {
                // With the defaults, enabling both Barix and Lantronix adds 30718 twice.
                this.AddDiscoveryPort(this.LantronixDiscoveryPort);
            }

            // add the Moxa discovery port, if enabled
            if (this.MoxaDiscoveryEnabled == true)
            {
                this.AddDiscoveryPort(this.MoxaDiscoveryPort);
            }
        }

        /// <summary>
        /// Determine if the data is an echo of the discovery command.
        /// </summary>
        /// <param name="port">dataBuffer comm port.</param>
        /// <param name="dataBuffer">data received from the network.</param>
        /// <param name="dataLength">length of data received.</param>
        /// <returns>true if the data is an echo of the discovery command.</returns>
        protected override Boolean IsEcho(Int32 port, Byte[] dataBuffer, Int32 dataLength)
        {
            String title = TelvotecDeviceDiscovery.className + "::IsEcho";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // The socket is bound to the same port it broadcasts to, so it can receive its own
            // command. A packet counts as an echo only when its length and every byte equal a
            // command sent on that port. Ports are matched against these fixed numbers, not the
            // configured port properties.
            if (port == 30718)
            {
                // The length is checked first, so the loop never reads past the command array.
                // dataBuffer must hold at least dataLength bytes.
                if (dataLength == BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA.Length)
                {
                    Boolean equal = true;

                    for (Int32 i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA[i])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        // echo matches discovery command
                        return true;
                    }
                }
            }

            if (port == 5678)
            {
                if (dataLength == MikroTikDeviceDiscovery.DISCOVERY_COMMAND_DATA.Length)
                {
                    Boolean equal = true;

                    for (Int32 i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != MikroTikDeviceDiscovery.DISCOVERY_COMMAND_DATA[i])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        // echo matches discovery command
                        return true;
                    }
                }
            }

            if (port == 5353)
            {
                if (dataLength == AxisDeviceDiscovery.DISCOVERY_COMMAND_DATA.Length)
                {
                    Boolean equal = true;

                    for (Int32 i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != AxisDeviceDiscovery.DISCOVERY_COMMAND_DATA[i])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        // echo matches discovery command
                        return true;
                    }
                }
            }

            // Port 30718 is checked a second time, against the Lantronix command, because both the
            // Barix and Lantronix commands are broadcast on that port.
            if (port == 30718)
            {
                if (dataLength == LantronixDeviceDiscovery.DISCOVERY_COMMAND_DATA.Length)
                {
                    Boolean equal = true;

                    for (Int32 i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != LantronixDeviceDiscovery.DISCOVERY_COMMAND_DATA[i])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        // echo matches discovery command
                        return true;
                    }
                }
            }

            if (port == 4800)
            {
                if (dataLength == MoxaDeviceDiscovery.DISCOVERY_COMMAND_DATA.Length)
                {
                    Boolean equal = true;

                    for (Int32 i = 0; i < dataLength; i++)
                    {
                        if (dataBuffer[i] != MoxaDeviceDiscovery.DISCOVERY_COMMAND_DATA[i])
                        {
                            equal = false;
                            break;
                        }
                    }

                    if (equal == true)
                    {
                        // echo matches discovery command
                        return true;
                    }
                }
            }

            // Data on any other port is never treated as an echo.
            return false;
        }

        /// <summary>
        /// Send the discovery command to the network.
        /// </summary>
        /// <param name="discoverySocket">socket for sending discovery command.</param>
        protected override void SendDiscoveryCommand(Socket discoverySocket)
        {
            String title = TelvotecDeviceDiscovery.className + "::SendDiscoveryCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            Boolean typeExists = false;

            // The destination is the limited broadcast address on the socket's own local port.
            // Replies are later told apart by that same local port.
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, ((IPEndPoint)discoverySocket.LocalEndPoint).Port);

            // Dispatch uses fixed numbers. The checks are not else-if, so 30718 matches both the
            // Barix and Lantronix branches.
            if (remoteEndPoint.Port == 30718)
            {
                typeExists = true;
                this.sendDiscoveryCommand(discoverySocket, BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA, "Barix", remoteEndPoint);
            }

            if (remoteEndPoint.Port == 5678)
            {
                typeExists = true;
                this.sendDiscoveryCommand(discoverySocket, MikroTikDeviceDiscovery.DISCOVERY_COMMAND_DATA, "MikroTik", remoteEndPoint);
            }

            if (remoteEndPoint.Port == 5353)
            {
                typeExists = true;
                this.sendDiscoveryCommand(discoverySocket, AxisDeviceDiscovery.DISCOVERY_COMMAND_DATA, "Axis", remoteEndPoint);
            }

            // This runs after the Barix send on the same socket, so two different commands go out
            // on 30718, Barix first.
            if (remoteEndPoint.Port == 30718)
            {
                typeExists = true;
                this.sendDiscoveryCommand(discoverySocket, LantronixDeviceDiscovery.DISCOVERY_COMMAND_DATA, "Lantronix", remoteEndPoint);
            }

            if (remoteEndPoint.Port == 4800)
            {
                typeExists = true;
                this.sendDiscoveryCommand(discoverySocket, MoxaDeviceDiscovery.DISCOVERY_COMMAND_DATA, "Moxa", remoteEndPoint);
            }

            // A port outside these five numbers sends nothing and only traces a warning. This
            // includes a vendor port reconfigured away from its default.
            if (typeExists == false)
            {
				Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceEventType.Warning, title + ": Unknown discovery port: " + remoteEndPoint.Port.ToString());
            }
        }

        /// <summary>
        /// Process the discovery response.
        /// </summary>
        /// <param name="localEndPoint">local end point.</param>
        /// <param name="remoteEndPoint">remote end point.</param>
        /// <param name="responseData">discover response data.</param>
        /// <param name="responseLength">length of discovery response.</param>
        protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, Byte[] responseData, Int32 responseLength)
        {
            String title = TelvotecDeviceDiscovery.className + "::ProcessDiscoveryResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // The parsers for the reply's local port are tried in order, and the first result that
            // passes its check is listed and returns. On 30718 the order is TELVOTEC, Barix,
            // Lantronix, so a reply more than one would accept is kept as TELVOTEC.
            IDiscoveryResponse discoveryResponse = null;

            String deviceType = String.Empty;

            // check if this is a TELVOTEC discovery response
            if (localEndPoint.Port == 30718)
            {
                try
                {
                    deviceType = "TELVOTEC";

                    MassNotificationLibrary.Protocol.Telvotec.DiscoveryResponse telvotecDiscoveryResponse = new MassNotificationLibrary.Protocol.Telvotec.DiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    discoveryResponse = telvotecDiscoveryResponse;

                    // a valid response must have an IP address and have a device type that specifies an access device
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (telvotecDiscoveryResponse.DeviceType >= DiscoveryDeviceType.Ixvilix_MNS))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					// Parse failures are traced at Information and swallowed, so the next parser
					// for the same port still runs.
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                // Cleared so that a parsed but rejected reply is never listed and the final check
                // still sees no result.
                discoveryResponse = null;

            }

            // check if this is a Barix discovery response
            if (localEndPoint.Port == 30718)
            {
                try
                {
                    deviceType = "Barix";

                    discoveryResponse = new BarixDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    // a valid response must have an IP address 
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (discoveryResponse.IpAddress != "0.0.0.0"))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                discoveryResponse = null;
            }

            // check if this is a MikroTik discovery response
            if (localEndPoint.Port == 5678)
            {
                try
                {
                    deviceType = "MikroTik";

                    discoveryResponse = new MikroTikDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    // a valid response must have an IP address 
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (discoveryResponse.IpAddress != "0.0.0.0"))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                discoveryResponse = null;

            }

            // check if this is an Axis discovery response
            if (localEndPoint.Port == 5353)
            {
                try
                {
                    deviceType = "Axis";

                    discoveryResponse = new AxisDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    // a valid response must have an IP address 
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (discoveryResponse.IpAddress != "0.0.0.0"))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                discoveryResponse = null;

            }

            // check if this is a Lantronix discovery response
            if (localEndPoint.Port == 30718)
            {
                try
                {
                    deviceType = "Lantronix";

                    discoveryResponse = new IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    // a valid response must have an IP address 
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (discoveryResponse.IpAddress != "0.0.0.0"))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                discoveryResponse = null;

            }

            // check if this is a Moxa discovery response
            if (localEndPoint.Port == 4800)
            {
                try
                {
                    deviceType = "Moxa";

                    discoveryResponse = new MoxaDiscoveryResponse(remoteEndPoint.Address, responseData, responseLength);

                    // a valid response must have an IP address 
                    if ((String.IsNullOrEmpty(discoveryResponse.IpAddress) == false) && (discoveryResponse.IpAddress != "0.0.0.0"))
                    {
                        this.AddDiscoveryResponseToList(discoveryResponse);
                        return;
                    }
                }
                catch (Exception ex)
                {
					Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + ": " + ex.ToString());
                }

                discoveryResponse = null;

            }

            // Reached only when no parser accepted the reply, because every accepted path returns.
            // Every branch resets the value, so it is null here on every path.
            if (discoveryResponse == null)
            {
                String discoveryResponseString = String.Empty;
                for (Int32 i = 0; i < responseLength; i++)
                {
                    // Each byte becomes two uppercase hex digits, e.g. bytes 10, 255 give "0AFF".
                    // Only the first responseLength bytes are dumped, whatever the buffer size.
                    discoveryResponseString += responseData[i].ToString("X02");
                }

				Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceEventType.Warning, title + ": unable to parse discovery response from end point " + localEndPoint.ToString() + ", response: " + discoveryResponseString);
            }
        }

        #region Private Methods

        /// <summary>
        /// Send the discovery command to the broadcast address.
        /// </summary>
        /// <param name="discoverySocket">socket for sending discovery command.</param>
        /// <param name="commandData">discovery command data.</param>
        /// <param name="deviceType">type of discovery command.</param>
        /// <param name="remoteEndPoint">remote end point to send discovery command.</param>
        private void sendDiscoveryCommand(Socket discoverySocket, Byte[] commandData, String deviceType, IPEndPoint remoteEndPoint)
        {
            String title = TelvotecDeviceDiscovery.className + "::sendDiscoveryCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceEventType.Verbose, title);

            // The dump and trace are built before sending, so the log shows the attempt even if
            // SendTo then throws. Socket errors are not caught here and reach the caller.
            String discoveryDataString = String.Empty;
            for (Int32 i = 0; i < commandData.Length; i++)
            {
                // Same hex form as the response dump, e.g. bytes 1, 171 give "01AB".
                discoveryDataString += commandData[i].ToString("X02");
            }

            // Only the time of day is logged, without the date.
            String message = ": " + DateTime.Now.TimeOfDay.ToString() +
                             " Sending " + deviceType +
                             " discovery data " + discoveryDataString +
                             " from local endpoint " + discoverySocket.LocalEndPoint.ToString() +
                             " to remote endpoint " + remoteEndPoint.ToString();

			Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceEventType.Information, title + message);

            // discover network devices
            discoverySocket.SendTo(commandData, remoteEndPoint);
        }

        #endregion
    }
}
