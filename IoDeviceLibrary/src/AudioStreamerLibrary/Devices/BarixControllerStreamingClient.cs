/*
 * Drives a Barix streaming-client audio device: commands go out through the inherited transmit
 * queue, and device replies come back through ProcessReceivedMessage, which updates volume,
 * firmware type, discovery, extensions, device info and network configuration. StartupQuery resets
 * the detail state and picks which queries to send, based on the detected firmware, FastStart and
 * whether the link is TCP or UDP. StartupComplete is set by whichever reply finishes that path:
 * the first volume reply (FastStart), the config reply (TCP), or the HTTP client's property change
 * or a device-info reply with a known web port (UDP). Volume is held locally in steps of 0 to 20,
 * shown to callers as 0 to 100 percent in 5 % steps. Mute is applied by sending a volume of zero.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using AudioStreamerLibrary;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Commands;
using AudioStreamerLibrary.Protocol.Barix.Responses;
using AudioStreamerLibrary.Protocol.Barix.Standard.Commands;
using AudioStreamerLibrary.Protocol.Barix.StreamingClient.Commands;
using AudioStreamerLibrary.Protocol.Barix.StreamingClient.Responses;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

namespace AudioStreamerLibrary.Devices
{
   /// <summary>
   /// Serialized under this element name; every device-state property below is marked XmlIgnore, so
   /// only inherited settings take part in XML serialization.
   /// </summary>
   [XmlRoot("BarixControllerStreamingClient")]
   internal sealed class BarixControllerStreamingClient : BarixControlDevice, IBarixControllerStreamingClient
   {
      #region --- members ---

      /// <summary>
      /// Used as the prefix of every trace message and as the XML end-element name that
      /// InitializeProperties hands to the reader.
      /// </summary>
      internal const String className                        = "BarixControllerStreamingClient";
      public   const String DEFAULT_DEVICE_DESCRIPTION       = "Barix Streaming Client Audio Control Device";
      private  const int    DEFAULT_VOLUME_LIMIT             = 100;
      /// <summary>
      /// Base delay in milliseconds; 13000 ms is added to it where a reset timer is set, giving
      /// 23000 ms.
      /// </summary>
      private  const int    BARIX_BOOT_TIME                  = 10000;
      /// <summary>
      /// Status timer period in milliseconds, assigned in InitializeProperties before the base
      /// initialization runs.
      /// </summary>
      private  const double DEFAULT_STATUS_TIMER_INTERVAL    = 5000.0;

      #endregion --- members ---
      #region --- Properties ---

      #region --- DetailsSupported ---

      /// <summary>
      /// Only ever reset to false by InitializeProperties and StartupQuery, which write the field
      /// directly and so raise no change notification.
      /// </summary>
      private Boolean detailsSupported;
      [XmlIgnore]
      public  Boolean DetailsSupported
      {
         get { return this.detailsSupported; }
         private set
         {
            // Notifies only on a real change, so assigning the same value twice raises one event
            // at most.
            if (this.detailsSupported != value)
            {
               this.detailsSupported = value;
               OnPropertyChanged("DetailsSupported");
            }
         }
      }

      #endregion --- DetailsSupported

      #region --- Config ---

      private ConfigType config;
      [XmlIgnore]
      public  ConfigType Config
      {
         get { return this.config; }
         private set
         {
            // Routes a changed value through setConfig, so ConfigureData, the address properties
            // and the stream source list are refreshed before "Config" is announced.
            if (this.config.Equals(value) == false)
            {
               this.setConfig(value);
               OnPropertyChanged("Config");
            }
         }
      }

      #endregion --- Config ---

      #region --- Extensions ---

      private TelvotecExtensionsType extensions;
      [XmlIgnore]
      public TelvotecExtensionsType Extensions
      {
         get { return this.extensions; }
         private set
         {
            // Value comparison through Equals; StartupQuery and InitializeProperties replace the
            // field directly, so those resets send no notification.
            if (this.extensions.Equals(value) == false)
            {
               this.extensions = value;
               OnPropertyChanged("Extensions");
            }
         }
      }

      #endregion --- Extensions ---

      #region --- DeviceInfo ---

      private DeviceInfoType deviceInfo;
      [XmlIgnore]
      public DeviceInfoType DeviceInfo
      {
         get { return this.deviceInfo; }
         private set
         {
            // Same change-only pattern as Extensions; set from the deviceinfo.ack reply.
            if (this.deviceInfo.Equals(value) == false)
            {
               this.deviceInfo = value;
               OnPropertyChanged("DeviceInfo");
            }
         }
      }

      #endregion --- DeviceInfo ---

      #region --- Mute ---

      [XmlIgnore]
      public override Boolean Mute
      {
         get { return base.Mute; }
         set
         {
            // setMute stores the new flag in base.Mute right away and then queues the volume
            // command that applies it on the device.
            if (base.Mute != value)
            {
               setMute(value);
            }
         }
      }

      #endregion --- Mute

      #region --- Volume ---

      [XmlIgnore]
      internal override int Volume
      {
         get { return base.Volume; }
         set
         {
            // Queues the command only; base.Volume keeps its old value until the device's volume
            // reply is handled in processReceivedMessage, so the getter lags behind the setter.
            if (base.Volume != value)
            {
               setVolume(value);
            }
         }
      }

      #endregion --- Volume

      #region --- VolumePercentage ---

      [XmlIgnore]
      public override double VolumePercentage
      {
         get { return base.VolumePercentage; }
         set
         {
            // The limit is applied before the step rounding in setVolumePercentage; for example,
            // with a limit of 80, a request of 95 becomes 80, which is volume step 16.
            if (value > this.VolumePercentageLimit)
            {
               value = this.VolumePercentageLimit;
            }
            // setVolumePercentage throws for values outside 0 to 100, so a negative request
            // reaches it unchanged and throws.
            if (base.VolumePercentage != value)
            {
               this.setVolumePercentage(value);
            }
         }
      }

      #endregion --- VolumePercentage
      #endregion --- Properties ---
      #region --- Construction ---

      public BarixControllerStreamingClient()
      {
         var methodName = "::BarixControllerStreamingClient()";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);
      }
      public BarixControllerStreamingClient(IAudioControllerDevice audioController)
         : base (audioController)
      {
         var methodName = "::BarixControllerStreamingClient(IAudioControllerDevice)";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // allocate the stream sources
         while (this.StreamSourceList.Count < this.StreamSourceList.Capacity)
         {
            this.StreamSourceList.Add(String.Empty);
         }
      }

      #endregion --- Construction ---

      #region --- Operations ---

      public override void DeviceReset()
      {
         var methodName = "::DeviceReset";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Suspend, DEFAULT_SOCKET_SEND_BUFFER_SIZE, BarixControllerStreamingClient.className + methodName);
         // DeviceResetInProgress stays true until ProcessReceivedMessage handles the next non-user
         // reply while connected.
         BarixCommand command = new Protocol.Barix.Standard.Commands.DeviceReset();
         this.AddCommandToTransmitQueue(command);
         this.DeviceResetInProgress = true;
      }

      public override void QueryVolume()
      {
         var methodName = "::QueryVolume";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // Unlike the other queries, the volume query is not limited to TELVOTEC firmware, which
         // is why StartupQuery can always send it.
         BarixCommand command = new Protocol.Barix.StreamingClient.Commands.GetDynFile("volume.ack");
         this.AddCommandToTransmitQueue(command);
      }
      public void QueryBuffer()
      {
         var methodName = "::QueryBuffer";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);
         // Until discovery sets the firmware to the TELVOTEC type (for example, while it is still
         // Unknown at startup), this and the other detail queries return without queueing
         // anything.
         if (this.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": Command not supported by the following firmware: " + this.ExstreamerFirmware.ToString());
            return;
         }

         BarixCommand command = new Protocol.Barix.StreamingClient.Commands.GetDynFile("buffer.ack");
         this.AddCommandToTransmitQueue(command);
      }
      public void QueryConfig()
      {
         var methodName = "::QueryConfig";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);
         if (this.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": Command not supported by the following firmware: " + this.ExstreamerFirmware.ToString());
            return;
         }
         // Over UDP, StartupQuery gets the same network settings from the HTTP status page
         // instead, and they arrive through BarixHttpClient_PropertyChanged.
         if (this.NetworkProtocol == CommonLibrary.IO.NetworkProtocolType.UDP)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": Command not supported by the over UDP connection (response exceeds 512 bytes (the maximum Barix UDP command length)).");
            return;
         }

         BarixCommand command = new Protocol.Barix.StreamingClient.Commands.GetDynFile("config.ack");
         this.AddCommandToTransmitQueue(command);
      }
      public void QueryDeviceInfo()
      {
         var methodName = "::QueryDeviceInfo";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);
         if (this.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": Command not supported by the following firmware: " + this.ExstreamerFirmware.ToString());
            return;
         }

         BarixCommand command = new Protocol.Barix.StreamingClient.Commands.GetDynFile("deviceinfo.ack");
         this.AddCommandToTransmitQueue(command);
      }
      public void QueryTelvotecExtensions()
      {
         var methodName = "::QueryTelvotecExtensions";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);
         if (this.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": Command not supported by the following firmware: " + this.ExstreamerFirmware.ToString());
            return;
         }

         // The reply is parsed as a TelvotecExtensions response and stored through the Extensions
         // property.
         BarixCommand command = new Protocol.Barix.StreamingClient.Commands.GetDynFile("lradextensions.ack");
         this.AddCommandToTransmitQueue(command);
      }

      #endregion --- Operations ---
      #region --- Overrides ---

      protected override void InitializeProperties()
      {
         var methodName = "::InitializeProperties";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // Set before base.InitializeProperties so the base initialization runs with this device's
         // status period already assigned.
         this.StatusTimerInterval  = BarixControllerStreamingClient.DEFAULT_STATUS_TIMER_INTERVAL;
         base.InitializeProperties();
         this.DeviceDescription    = DEFAULT_DEVICE_DESCRIPTION;
         // Starts as Unknown, so every TELVOTEC-only query is refused until a Discover reply is
         // handled in processReceivedMessage.
         this.ExstreamerFirmware   = ExstreamerFirmwareType.Unknown;
         this.extensions           = new TelvotecExtensionsType();
         this.deviceInfo           = new DeviceInfoType();
         this.detailsSupported     = false;
         this.config               = new ConfigType();
         
         this.ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
         // This device's HTTP client type; setConfig writes the web port and stream URLs into it,
         // and its property changes feed BarixHttpClient_PropertyChanged.
         this.BarixHttpClient = new BarixHttpClientStreamingClient();


         // allocate the stream sources
         while (this.StreamSourceList.Count < this.StreamSourceList.Capacity)
         {
            this.StreamSourceList.Add(String.Empty);
         }

         // Tells the XML reader which end element closes this device's data, matching the XmlRoot
         // name.
         this.ReadXmlEndElementName = className;
      }
      protected override void StartupQuery()
      {
         var methodName = "::StartupQuery";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // Runs the inherited startup steps before this class queues its own queries.
         base.StartupQuery(); // required!

         // prepare for new queries
         this.extensions         = new TelvotecExtensionsType();
         this.deviceInfo         = new DeviceInfoType();
         this.detailsSupported   = false;
         this.config             = new ConfigType();

         // Without TELVOTEC firmware, or with FastStart, only volume is queried. With FastStart,
         // the first volume reply marks startup complete.
         if (this.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware && this.FastStart == false)
         {
            // Queued in this order on the transmit queue; the config reply (TCP) or the HTTP
            // status data (UDP) is what finally marks startup complete.
            this.QueryVolume();
            this.QueryTelvotecExtensions();
            this.QueryBuffer();
            this.QueryDeviceInfo();
            if (this.NetworkProtocol == CommonLibrary.IO.NetworkProtocolType.TCP)
            {
               this.QueryConfig();
            }
            else if (this.BarixHttpClient != null)
            {
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, EndpointDescription + ": " + BarixControllerStreamingClient.className + methodName + ": BarixHttpClient.GetStatusPage()");
               // The response timeout is held at 0.0 only for the duration of the GetStatusPage
               // call and restored straight after, so queued device commands keep their normal
               // timeout.
               var holdResponseTimeoutTimerInterval = this.ResponseTimeoutTimerInterval;
               this.ResponseTimeoutTimerInterval = 0.0;
               this.BarixHttpClient.GetStatusPage();
               this.ResponseTimeoutTimerInterval = holdResponseTimeoutTimerInterval;
            }
         }
         else
         {
            // With FastStart, the handling of this volume reply sets StartupComplete; without
            // TELVOTEC firmware, no further details are asked for.
            this.QueryVolume();
         }
      }
      protected override void ProcessReceivedMessage(IDeviceCommand command)
      {
         var methodName = "::ProcessReceivedMessage";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // validate parameters
         var barixCommand = command as BarixCommand;
         // Anything that is not a BarixCommand is traced and dropped before statistics are
         // counted.
         if (barixCommand == null)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": barixCommand == null");
            return;
         }

         // handle device statistics
         base.OnDeviceMessageReceived(barixCommand.Response);

         // don't handle the ones from the user
         if (barixCommand.IsUserCommand)
         {
            // User command replies are counted in the statistics above but never change this
            // device's state.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, BarixControllerStreamingClient.className + methodName + ": custom user command response received.");
            return;
         }

         // handle the rest...
         if (this.NotConnected == true)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": response received while NotConnected == true");
            return;
         }

         // Any handled reply from the device counts as proof that a reset requested by DeviceReset
         // has finished.
         this.DeviceResetInProgress = false;
         // The streaming-client type is tested first, so its replies reach the more specific
         // overload; any other BarixCommand goes to the general overload, chosen by the static
         // type of the cast.
         if (barixCommand is Protocol.Barix.StreamingClient.Commands.BarixStreamingClientCommand)
         {
            this.processReceivedMessage(barixCommand as Protocol.Barix.StreamingClient.Commands.BarixStreamingClientCommand);
         }
         else if (barixCommand is BarixCommand)
         {
            this.processReceivedMessage(barixCommand as BarixCommand);
         }
         else
         {
            var message = ": Response not handled: " + barixCommand.Message;
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + message);
         }
         return;
      }
      protected override void BarixHttpClient_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         var methodName = "::BarixHttpClient_PropertyChanged";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // validate parameters
         if (this.BarixHttpClient == null || this.NotConnected == true)
         {
            return;
         }

         if (this.NetworkProtocol == CommonLibrary.IO.NetworkProtocolType.UDP)
         {
            // Over UDP, network settings come from the HTTP client instead of config.ack, so
            // ConfigureData and the address properties are rebuilt from its values on every
            // property change while connected.
            this.ConfigureData = new ConfigureDataType(this.BarixHttpClient.DhcpHostName,
                                                     this.BarixHttpClient.OwnIpAddress,
                                                     this.BarixHttpClient.IpGatewayAddress,
                                                     this.BarixHttpClient.Netmask,
                                                     this.BarixHttpClient.WebServerPort,
                                                     this.BarixHttpClient.Url1,
                                                     this.BarixHttpClient.Url2,
                                                     this.BarixHttpClient.Url3);
            this.InternalIpAddress     = this.ConfigureData.IpAddress;
            this.SubnetMask            = this.ConfigureData.Netmask;
            this.DeviceName            = this.ConfigureData.DhcpHostName;
            this.IpGatewayAddress      = this.ConfigureData.IpGatewayAddress;

            // KLUDGE: BarixControllerStreamingClient could be missing HTTP Port number on startup!!! (see method: BarixHttpClientStreamingClient.WriteForConfiguration())
            if (this.StartupComplete == false)
            {
               this.StartupComplete = true;
            }

            if (this.BarixHttpClient.DhcpConfiguration == AddressConfigurationType.DHCP)
            {
               // Under DHCP the reset timer becomes 10000 + 13000 = 23000 ms.
               this.DeviceResetTimerInterval = BarixControllerStreamingClient.BARIX_BOOT_TIME + 13000;
            }
         }

         // The base handler runs last, after this class has applied its UDP-specific values.
         base.BarixHttpClient_PropertyChanged(sender, e);
      }

      #endregion --- Overrides ---

      #region --- internals ---

      private void processReceivedMessage(BarixCommand command)
      {
         var methodName = "::processReceivedMessage(BarixCommand)";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // validate parameters
         if (command == null)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": command == null");
            return;
         }

         // An error reply is not handled as data; the device is reconnected instead, and the reply
         // is dropped.
         if (command.Error == true)
         {
            var message = ": Error received in response to " + command.Message + " command... Reconnecting.";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + message);
            this.Reconnect();
            return;
         }
         var baseResponse = command.Response;
         var messageString = ": Response = " + baseResponse.Message;
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, BarixControllerStreamingClient.className + methodName + messageString);

         // Discover is the only plain Barix command this overload handles; it decides
         // ExstreamerFirmware and so whether the detail queries may run.
         if (command is Protocol.Barix.Commands.Discover)
         {
            var discovery = baseResponse as AudioStreamerLibrary.Protocol.Barix.Responses.Discover;
            if (discovery != null)
            {
               // If the reply is not a Discover response, Discovery keeps its earlier value, and
               // the checks below are applied to that earlier discovery.
               this.Discovery = discovery.Discovery;
            }
            else
            {
               messageString = ": discover == null";
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + messageString);
            }

            if (this.Discovery == null || String.IsNullOrEmpty(this.Discovery.FirmwareVersion))
            {
               // NOTE: however unlikely, this could happen: if the discovery is for a TELVOTEC device on the network, but a previous user command was pending response
               messageString = ": Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion) == true: response = " + baseResponse.Message;
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + messageString);
               // Dropping back to Unknown stops the TELVOTEC-only queries until a valid discovery
               // arrives.
               this.ExstreamerFirmware = ExstreamerFirmwareType.Unknown;

               // clear the queue, hopefully, this will filter out any user commands that may have been on the queue
               this.ClearTransmitBuffer();
            }
            else if (this.Discovery.FirmwareType == "Streaming Client")
            {
               if (this.ExstreamerFirmware != ExstreamerFirmwareType.Streaming_Client_Firmware)
               {
                  this.ExstreamerFirmware = ExstreamerFirmwareType.Streaming_Client_Firmware;
               }
            }
            else if (this.Discovery.FirmwareType == "TELVOTEC Custom Firmware")
            {
               messageString = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_CUSTOM";
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + messageString);
            }
            else if (this.Discovery.FirmwareType == "TELVOTEC Streaming Client Firmware")
            {
               if (this.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
               {
                  this.ExstreamerFirmware = ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware;
               }
            }
            else
            {
               messageString = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_BARIX_STANDARD";
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + messageString);
            }
         }
         else
         {
            messageString = ": Response not handled: " + command.Message;
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + messageString);
         }
      }
      private void processReceivedMessage(Protocol.Barix.StreamingClient.Commands.BarixStreamingClientCommand command)
      {
         var methodName = "::processReceivedMessage(BarixStreamingClientCommand)";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // validate parameters
         if (command == null)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": command == null");
            return;
         }

         if (command is Protocol.Barix.StreamingClient.Commands.GetDynFile)
         {
            // The reply kind is chosen by the parsed response type, not by the requested file
            // name; the file name is read only for the trace in the final branch.
            if (command.Response is Protocol.Barix.StreamingClient.Responses.VolumeResponse)
            {
               // Skipped while muted, so a reply reporting the zero level sent by setMute does not
               // replace the level that unmuting restores.
               if (this.Mute == false)
               {
                  base.Volume           = (command.Response as Protocol.Barix.StreamingClient.Responses.VolumeResponse).Volume;
                  // One volume step is 5 %: for example, a reported volume of 12 gives 60 %.
                  base.VolumePercentage = this.Volume * 5;
               }

               // With FastStart this volume reply is the only startup query, so its arrival
               // completes startup.
               if (this.FastStart == true && this.StartupComplete == false)
               {
                  this.StartupComplete = true;
               }
            }
            else if (command.Response is Protocol.Barix.StreamingClient.Responses.TelvotecExtensions)
            {
               var telvotecExtensions = command.Response as Protocol.Barix.StreamingClient.Responses.TelvotecExtensions;
               this.Extensions = telvotecExtensions.Extensions;
            }
            else if (command.Response is Protocol.Barix.StreamingClient.Responses.BufferResponse)
            {
               // buffer responses are accepted but not used
            }
            else if (command.Response is Protocol.Barix.StreamingClient.Responses.DeviceInfoResponse)
            {
               var deviceInfoResponse = command.Response as Protocol.Barix.StreamingClient.Responses.DeviceInfoResponse;
               this.DeviceInfo = deviceInfoResponse.DeviceInfo;

               // KLUDGE: BarixControllerStreamingClient could be missing HTTP Port number on startup!!! (see method: BarixHttpClientStreamingClient.WriteForConfiguration())
               if (this.NetworkProtocol == CommonLibrary.IO.NetworkProtocolType.UDP && 
                   this.BarixHttpClient.WebServerPort != 0)
               {
                  this.StartupComplete = true;
               }
            }
            else if (command.Response is Protocol.Barix.StreamingClient.Responses.ConfigResponse)
            {
               var configResponse = command.Response as Protocol.Barix.StreamingClient.Responses.ConfigResponse;
               if (configResponse != null)
               {
                  // Goes through the Config property, so setConfig runs whenever the reported
                  // configuration differs from the current one; StartupComplete is then set for
                  // every config reply.
                  this.Config = configResponse.Config;
                  this.StartupComplete = true;
               }
            }
            else if (command.Response is Protocol.Barix.Responses.Discover)
            {
               var discover = command.Response as Protocol.Barix.Responses.Discover;
               this.Discovery = discover.Discovery;
            }
            else
            {
               var getDynFileCommand = ((command as Protocol.Barix.StreamingClient.Commands.GetDynFile));
               var message = ": Response not handled for file: " + getDynFileCommand.FileName;
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + message);
            }
         }
         else if (command is Protocol.Barix.StreamingClient.Commands.StreamingClientFirmwareVolume)
         {
            // The reply to a volume command sent by setVolume or setMute is handled like a volume
            // file reply, and it is likewise ignored while muted.
            if (this.Mute == false)
            {
               base.Volume           = (command.Response as Protocol.Barix.StreamingClient.Responses.VolumeResponse).Volume;
               base.VolumePercentage = this.Volume * 5;
            }
         }
         else
         {
            var message = ": Response not handled: " + command.Response.Message;
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + message);
         }
      }

      private void setVolume(int value)
      {
         var methodName = "::setVolume";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         BarixCommand command = null;

         // The value goes to the device as a step count, not a percentage.
         command = new Protocol.Barix.StreamingClient.Commands.StreamingClientFirmwareVolume(value);

         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, BarixControllerStreamingClient.className + methodName + ": barix volume = " + value.ToString());
         this.AddCommandToTransmitQueue(command);
      }
      private void setVolumePercentage(double value)
      {
         var methodName = "::SetVolumePercentage";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // Values are checked after the setter has applied VolumePercentageLimit, so only values
         // outside 0 to 100 fail here.
         if (value < 0.0 || value > 100.0)
         {
            throw new ArgumentOutOfRangeException(BarixControllerStreamingClient.className + methodName + ": volumePercentage=" + value.ToString());
         }

         // Truncates to a 5 % step: 47 % gives (int)(47 / 5.0) = 9, which is stored back as 45 %.
         // A value that lands on the current step (for example, 46 % when the volume is 9) changes
         // nothing and sends nothing.
         int volumeValue = (int)(value / 5.0);

         if (volumeValue == this.Volume)
         {
            return;
         }

         value = volumeValue * 5;

         // While muted, the new level is stored locally without being sent, so the device stays
         // silent; setMute sends it when mute is cleared. A null property name reports that all
         // properties may have changed.
         if (this.Mute == true)
         {
            base.VolumePercentage = value;
            base.Volume = volumeValue;
            this.OnPropertyChanged(null);
         }
         else
         {
            this.setVolume(volumeValue);
         }
      }
      private void setMute(Boolean value)
      {
         var methodName = "::setMute";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // The flag is stored before the command is built, so the branch below and later volume
         // replies already see the new mute state.
         base.Mute = value;

         BarixCommand command = null;
         if (base.Mute == false)
         {
            // Unmuting sends the stored step count, which holds any level set while muted.
            command = new Protocol.Barix.StreamingClient.Commands.StreamingClientFirmwareVolume(Volume);
         }
         else
         {
            // Muting sends volume 0 instead of a separate mute command; the stored Volume keeps
            // the level.
            command = new Protocol.Barix.StreamingClient.Commands.StreamingClientFirmwareVolume(0);
         }
         this.AddCommandToTransmitQueue(command);
      }
      private void setConfig(ConfigType value)
      {
         var methodName = "::setConfig";
         Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, BarixControllerStreamingClient.className + methodName);

         // The field is assigned before validation, so an incomplete configuration is still kept,
         // but nothing derived from it is updated.
         this.config = value;

         if (this.config == null || this.config.Network == null || this.config.Streaming == null)
         {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, BarixControllerStreamingClient.className + methodName + ": config == null || config.Network == null || config.Streaming == null");
            return;
         }

         var webServerPort = 0;
         // A port that does not parse leaves the HTTP client's port unchanged, and TryParse leaves
         // webServerPort at 0, which goes into ConfigureData.
         if (Int32.TryParse(config.Network.WebServerPort, out webServerPort))
         {
            this.BarixHttpClient.WebServerPort = webServerPort;
         }

         this.ConfigureData = new ConfigureDataType(config.Network.DeviceName,
                                                  config.Network.IpAddress,
                                                  config.Network.Gateway,
                                                  config.Network.Netmask,
                                                  webServerPort,
                                                  this.config.Streaming.Url1,
                                                  this.config.Streaming.Url2,
                                                  this.config.Streaming.Url3);
         this.InternalIpAddress     = this.ConfigureData.IpAddress;
         this.SubnetMask            = this.ConfigureData.Netmask;
         this.DeviceName            = this.ConfigureData.DhcpHostName;
         this.IpGatewayAddress      = this.ConfigureData.IpGatewayAddress;
         this.BarixHttpClient.Url1  = this.ConfigureData.Url1;
         this.BarixHttpClient.Url2  = ConfigureData.Url2;
         this.BarixHttpClient.Url3  = this.ConfigureData.Url3;

         // The list is rebuilt from the non-empty URLs only, in order 1 to 3, so it can end up
         // shorter than the slots filled at construction.
         this.StreamSourceList.Clear();
         if (String.IsNullOrEmpty(this.ConfigureData.Url1) == false)
         {
            this.StreamSourceList.Add(this.ConfigureData.Url1);
         }
         if (String.IsNullOrEmpty(this.ConfigureData.Url2) == false)
         {
            this.StreamSourceList.Add(this.ConfigureData.Url2);
         }
         if (String.IsNullOrEmpty(this.ConfigureData.Url3) == false)
         {
            this.StreamSourceList.Add(this.ConfigureData.Url3);
         }

         // An all-zero address sets the reset timer to 10000 + 13000 = 23000 ms, the same value
         // the UDP handler uses under DHCP.
         if (this.InternalIpAddress == "0.0.0.0")
         {
            this.DeviceResetTimerInterval = BarixControllerStreamingClient.BARIX_BOOT_TIME + 13000;
         }
      }


      #endregion --- internals ---
   }
}
