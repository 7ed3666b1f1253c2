/*
 * Exposes a servo drive device over a network socket. Every network property reads and writes
 * through InterfacePort viewed as IInterfaceSocketControl; when that view is null, reads return a
 * fixed fallback and writes are ignored. InitializeProperties creates a socket port if none is
 * usable, assigns defaults and then calls LoadOptionSettings, whose configured values replace
 * those defaults. Connect moves ConnectionState through Connecting to Connected or Cannot_Connect.
 * HandleInterfacePortPropertyChanged re-raises the port's change notifications under this device's
 * property names, so listeners bound to the device see them.
 */
using System;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.IO;
using System.Diagnostics;
using System.IO.Ports;
using System.ComponentModel;
using System.Net;

namespace PanTiltLibrary.Devices.ServoDrives
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AmcNetworkDevice : AmcDevice, INetworkDevice
	{
		public const string className = "AmcServoDriveNetworkDevice";

		#region Constants
		public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
		public const string DEFAULT_IP_ADDRESS_PAN = "172.25.25.10";
		public const string DEFAULT_IP_ADDRESS_TILT = "172.25.25.20";
		/// <summary>
		/// Initial RemotePort: InitializeProperties assigns it, then the LoadOptionSettings call at
		/// its end replaces it with the configured servo drive port.
		/// </summary>
		public const int DEFAULT_CONTROL_PORT = 52428;
		/// <summary>
		/// Initial WebPagePort, replaced the same way by the configured web page port in
		/// LoadOptionSettings.
		/// </summary>
		public const int DEFAULT_WEB_SERVER_PORT = 8063;
		private const int DEFAULT_SOCKET_TIMEOUT = 3000;
		private const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;
		#endregion

		#region Properties that call InterfacePort

		/// <summary>
		/// Null both when no port exists and when InterfacePort does not implement
		/// IInterfaceSocketControl, because of the as cast; every property below checks for that
		/// null.
		/// </summary>
		protected IInterfaceSocketControl ControlSocket
		{
			get { return InterfacePort as IInterfaceSocketControl; }
		}

		/// <summary>
		/// Kept on the device itself rather than on the socket, so it holds its value with no port;
		/// InitializeProperties sets it to empty and ToString appends it.
		/// </summary>
		public string MacAddress { get; set; }

		public int WebPagePort { get; set; }

		public virtual NetworkDeviceEndPoint RemoteEndPoint
		{
			get
			{
				if (ControlSocket == null)
				{
					return null;
				}

				return ControlSocket.RemoteEndPoint;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.RemoteEndPoint = value;
			}
		}

		/// <summary>
		/// Empty string with no socket, which leaves an empty address field in ToString.
		/// </summary>
		public string RemoteIpAddress
		{
			get
			{
				if (ControlSocket == null)
				{
					return string.Empty;
				}

				return ControlSocket.RemoteIpAddress;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.RemoteIpAddress = value;
			}
		}

		/// <summary>
		/// Returns 0 with no socket. Writes are dropped silently then, so a port assigned before
		/// InterfacePort exists is lost.
		/// </summary>
		public int RemotePort
		{
			get
			{
				if (ControlSocket == null)
				{
					return 0;
				}

				return ControlSocket.RemotePort;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.RemotePort = value;
			}
		}

		protected bool Loopback
		{
			get
			{
				if (ControlSocket == null)
				{
					return false;
				}

				return ControlSocket.Loopback;
			}
		}

		/// <summary>
		/// Returns unknown with no socket. LoadOptionSettings never writes unknown or RTP here,
		/// because it maps both to TCP.
		/// </summary>
		public virtual NetworkProtocolType NetworkProtocol
		{
			get
			{
				if (ControlSocket == null)
				{
					return NetworkProtocolType.unknown;
				}

				return ControlSocket.NetworkProtocol;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.NetworkProtocol = value;
			}
		}

		/// <summary>
		/// Returns -1 with no socket, the same fallback SendBufferSize uses.
		/// </summary>
		public int SocketTimeOut
		{
			get
			{
				if (ControlSocket == null)
				{
					return -1;
				}

				return ControlSocket.SocketTimeOut;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.SocketTimeOut = value;
			}
		}

		public int SendBufferSize
		{
			get
			{
				if (ControlSocket == null)
				{
					return -1;
				}

				return ControlSocket.SendBufferSize;
			}
			set
			{
				if (ControlSocket == null)
				{
					return;
				}

				ControlSocket.SendBufferSize = value;
			}
		}

		/// <summary>
		/// Excluded from XML serialization; it has no setter and is null with no socket.
		/// </summary>
		[XmlIgnore]
		public EndPoint LocalEndPoint
		{
			get
			{
				if (ControlSocket == null)
				{
					return null;
				}

				return ControlSocket.LocalEndPoint;
			}
		}

		#endregion

		#region Constructor and destructor

		public AmcNetworkDevice()
		{
			string mn = "::AmcServoDriveNetworkDevice";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);
		}
		#endregion

		#region Public methods update property values

		public virtual void Connect(string ipAddress, int port)
		{
			string mn = "::Connect(String, int)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// A missing socket or one that is already connected is rejected before ConnectionState
			// changes, so a failed precondition leaves the state as it was.
			if (ControlSocket == null)
			{
				throw new NullReferenceException(className + mn + ": ControlSocket == null");
			}
			else if (ControlSocket.Connected)
			{
				throw new InvalidOperationException(className + mn + ": ControlSocket.Connected == true");
			}

			// Assume the worst, and set ConnectionState to Connecting here
			ConnectionState = ConnectionStateType.Connecting;

			// Trigger PropertyChanged event
			OnPropertyChanged((string)null);

			// If the port's Connect returns without throwing but Connected is still false,
			// ConnectionState stays Connecting. Only an exception sets Cannot_Connect, and that
			// exception is rethrown to the caller.
			try
			{
				// Connect the port
				((IInterfaceSocket)ControlSocket).Connect(ipAddress, port);

				// If the port successfully connected, make sure ConnectionState updates to Connected
				if (ControlSocket.Connected)
				{
					ConnectionState = ConnectionStateType.Connected;
				}
			}
			catch (Exception e)
			{
				ConnectionState = ConnectionStateType.Cannot_Connect;

				throw e;
			}
		}

		/// <summary>
		/// For loading settings that are the same for every new Communications instance.
		/// </summary>
		public override void LoadOptionSettings()
		{
			string mn = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + mn);

			try
			{
				// Base settings are applied first and the network values below go on top of them.
				// An exception anywhere is logged, and the settings already assigned stay in
				// place.
				base.LoadOptionSettings();

				RemotePort = DataManager.Instance.SettingDefaultServoDrivePort;
				SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
				SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
				WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

				// Read the network protocol value from ODM.config
				string value = DataManager.Instance.SettingDefaultServoDriveNetworkProtocol;

				// Define the default protocol as unknown
				NetworkProtocolType protocol = NetworkProtocolType.unknown;

				// Try to convert the data from the ODM.config to an enum
				if (!Enum.TryParse(value, true, out protocol))
				{
					// Parsing ignores case, so "tcp" and "TCP" match the same member; a failed
					// parse is only logged.
					Debugging.TRACE_EVENT(TraceEventType.Warning,
						4, className + mn + ": unknown network protocol.");
				}

				// Reset unknown or RTP network protocol to TCP
				if (NetworkProtocolType.unknown == protocol ||
					NetworkProtocolType.RTP == protocol)
				{
					// Example: the setting "rtp" parses case-insensitively to RTP and is replaced
					// with TCP here.
					protocol = NetworkProtocolType.TCP;
				}

				// Update the network protocol value
				NetworkProtocol = protocol;
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error,
					2, className + mn + ": Error loading option settings: " + e.ToString());
			}
		}

		public override string ToString()
		{
			string mn = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// Example with no socket and an empty MacAddress: the base text followed by ",,0,".
			return base.ToString() + "," + 
				RemoteIpAddress + "," +
				RemotePort.ToString() + "," +
				MacAddress;
		}

		public bool Equals(IDiscoveryResponse value)
		{
			string mn = "::Equals(IDiscoveryResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			throw new NotImplementedException(className + mn);
		}

		public bool Equals(INetworkDevice value)
		{
			string mn = "::Equals(INetworkDevice)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			throw new NotImplementedException(className + mn);
		}

		#endregion

		protected override void InitializeProperties()
		{
			string mn = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// The socket port must exist before the assignments below, since each socket-backed
			// setter drops its value while ControlSocket is null; an existing, undisposed port is
			// reused.
			base.InitializeProperties();

			// Instantiate the network port during the next messaging cycle to prepare for communication with the device
			if (null == InterfacePort || InterfacePort.Disposed)
			{
				InterfacePort = new InterfaceSocketControl();
			}

			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			RemotePort = DEFAULT_CONTROL_PORT;
			NetworkProtocol = NetworkProtocolType.TCP;
			WebPagePort = DEFAULT_WEB_SERVER_PORT;
			MacAddress = string.Empty;

			// Called last so that configured values override the defaults just assigned; for
			// example, RemotePort goes from DEFAULT_CONTROL_PORT to the configured servo drive
			// port.
			LoadOptionSettings();
		}

		/// <summary>
		/// Raise the event from derived class containing values that the derived class should not have access.
		/// </summary>
		/// <param name="message"></param>
		protected override void OnDeviceMessageReceived(IDeviceMessage message)
		{
			string mn = "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			base.OnDeviceMessageReceived(message);
		}

		/// <summary>
		/// Raise the event from derived class containing values that the derived class should not have access.
		/// </summary>
		/// <param name="message"></param>
		protected override void OnDeviceMessageSent(IDeviceMessage message)
		{
			string mn = "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			base.OnDeviceMessageSent(message);
		}

		/// <summary>
		/// Raise the event from derived class containing values that the derived class should not have access.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string mn = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// Null arguments and null or empty property names stop here and never reach the base
			// handler.
			if (null == e)
			{
				return;
			}
			else if (string.IsNullOrEmpty(e.PropertyName))
			{
				return;
			}
			else
			{
				// Socket property names are re-raised under this device's matching properties; any
				// other name is passed to the base handler.
				switch (e.PropertyName)
				{
					case "RemoteEndPoint":
						OnPropertyChanged(nameof(RemoteEndPoint));
						break;
					case "RemoteIpAddress":
						OnPropertyChanged(nameof(RemoteIpAddress));
						break;
					case "RemotePort":
						OnPropertyChanged(nameof(RemotePort));
						break;
					case "NetworkProtocol":
						OnPropertyChanged(nameof(NetworkProtocol));
						break;
					case "SocketTimeOut":
						OnPropertyChanged(nameof(SocketTimeOut));
						break;
					case "SendBufferSize":
						OnPropertyChanged(nameof(SendBufferSize));
						break;
					default:
						base.HandleInterfacePortPropertyChanged(sender, e);
						break;

				}   // END switch (e.PropertyName)

			}   // END else

		}

	}

}
