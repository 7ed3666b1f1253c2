using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// A device manager that also routes a stream to its devices through a multicaster (unicast
	/// groups, multicast or broadcast, see RoutingScheme). The multicaster's end point list is
	/// reached through the IMulticaster members. All listed devices are connected together; the
	/// multicaster is opened and closed by the subclass as devices come and go. A watchdog timer
	/// watches the traffic of the devices (messages sent and received, property changes).
	/// </summary>
	[ComVisible(false)]
	public class RoutingSchemeManager : DeviceManager, IRoutingSchemeManager
	{
		#region Constants

		private const string className = "RoutingSchemeManager";

		/// <summary>Default interval of the watchdog timer, milliseconds.</summary>
		public const double DEFAULT_WATCHDOG_INTERVAL = 5000;

		#endregion

		#region Events and fields

		public event PropertyChangedEventHandler MulticasterPropertyChanged;
		public event EventHandler RoutingSchemeChanged;

		private IMulticastStreamDevice multicaster;
		private RoutingSchemeType routingScheme = RoutingSchemeType.Unicast;
		private NetworkDeviceEndPoint broadcastEndPoint = new NetworkDeviceEndPoint(IPAddress.Broadcast, 0);
		private bool startupComplete;
		private bool unicastGroupsEnabled;
		private readonly Stopwatch sendStopwatch = Stopwatch.StartNew();
		private readonly Stopwatch receiveStopwatch = Stopwatch.StartNew();
		private readonly Stopwatch propertyChangedStopwatch = Stopwatch.StartNew();
		private long sendCount;
		private long receiveCount;
		private long propertyChangedCount;
		private readonly PropertyChangedEventHandler eventHandlerMulticasterPropertyChanged;
		private readonly EventHandler<DeviceMessageEventArgs> eventHandlerMessageSent;
		private readonly EventHandler<DeviceMessageEventArgs> eventHandlerMessageReceived;

		#endregion

		#region Construction

		public RoutingSchemeManager()
			: base()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::RoutingSchemeManager");

			eventHandlerMulticasterPropertyChanged = OnMulticasterPropertyChanged;
			eventHandlerMessageSent = (sender, e) => { sendStopwatch.Restart(); sendCount++; };
			eventHandlerMessageReceived = (sender, e) => { receiveStopwatch.Restart(); receiveCount++; };
			DevicePropertyChanged += (sender, e) => { propertyChangedStopwatch.Restart(); propertyChangedCount++; };

			WatchdogTimer = new System.Timers.Timer(DEFAULT_WATCHDOG_INTERVAL);
			WatchdogTimer.AutoReset = false;
			WatchdogTimer.Elapsed += (sender, e) => HandleWatchdogTimerElapsed();
		}

		#endregion

		#region Properties

		public RoutingSchemeType RoutingScheme
		{
			get { return routingScheme; }
			set
			{
				if (routingScheme != value)
				{
					routingScheme = value;
					OnRoutingSchemeChanged(EventArgs.Empty);
					OnPropertyChanged(nameof(RoutingScheme));
				}
			}
		}

		/// <summary>The stream device that sends for the chosen routing scheme; set by the subclass.</summary>
		public IMulticastStreamDevice Multicaster
		{
			get { return multicaster; }
			protected set
			{
				if (multicaster == value)
				{
					return;
				}
				if (multicaster != null)
				{
					multicaster.PropertyChanged -= eventHandlerMulticasterPropertyChanged;
				}
				multicaster = value;
				if (multicaster != null)
				{
					multicaster.PropertyChanged += eventHandlerMulticasterPropertyChanged;
				}
				OnPropertyChanged(nameof(Multicaster));
			}
		}

		public NetworkDeviceEndPoint BroadcastEndPoint
		{
			get { return broadcastEndPoint; }
			set
			{
				broadcastEndPoint = value ?? new NetworkDeviceEndPoint(IPAddress.Broadcast, 0);
				OnPropertyChanged(nameof(BroadcastEndPoint));
			}
		}

		public string BroadcastEndPointIpAddress
		{
			get { return broadcastEndPoint.AddressString; }
			set { BroadcastEndPoint = new NetworkDeviceEndPoint(value, broadcastEndPoint.Port); }
		}

		public int BroadcastEndPointPort
		{
			get { return broadcastEndPoint.Port; }
			set { BroadcastEndPoint = new NetworkDeviceEndPoint(broadcastEndPoint.AddressString, value); }
		}

		/// <summary>True once the devices have been connected the first time.</summary>
		public bool StartupComplete
		{
			get { return startupComplete; }
			protected set
			{
				if (startupComplete != value)
				{
					startupComplete = value;
					OnPropertyChanged(nameof(StartupComplete));
				}
			}
		}

		/// <summary>Whether devices are reached through unicast groups of the multicaster.</summary>
		public bool UnicastGroupsEnabled
		{
			get { return unicastGroupsEnabled; }
			set
			{
				if (unicastGroupsEnabled != value)
				{
					unicastGroupsEnabled = value;
					OnPropertyChanged(nameof(UnicastGroupsEnabled));
				}
			}
		}

		public bool StreamListenerEnabled { get; set; }
		public int StreamListenerPort { get; set; }
		public int StreamListenerTimeout { get; set; }

		/// <summary>Restarted after every watchdog check; HandleWatchdogTimerElapsed runs when it fires.</summary>
		protected System.Timers.Timer WatchdogTimer { get; private set; }

		public long SendElapsedMilliseconds { get { return sendStopwatch.ElapsedMilliseconds; } }
		public long ReceiveElapsedMilliseconds { get { return receiveStopwatch.ElapsedMilliseconds; } }
		protected long PropertyChangedElapsedMilliseconds { get { return propertyChangedStopwatch.ElapsedMilliseconds; } }
		public long SendCount { get { return sendCount; } }
		public long ReceiveCount { get { return receiveCount; } }
		protected long PropertyChangedCount { get { return propertyChangedCount; } }

		#endregion

		#region IMulticaster (the multicaster's end point list)

		public object EndPointLock { get { return requireMulticaster().EndPointLock; } }

		public ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints
		{
			get { return multicaster == null ? new List<MulticastEndPoint>().AsReadOnly() : multicaster.MulticastEndPoints; }
		}

		public int EndPointCount { get { return multicaster == null ? 0 : multicaster.EndPointCount; } }

		/// <summary>Sets the end points to the remote end points of the listed network devices.</summary>
		public virtual void UpdateMulticastList()
		{
			List<NetworkDeviceEndPoint> list = new List<NetworkDeviceEndPoint>();
			foreach (ICommunicationsDevice device in DeviceList)
			{
				INetworkStreamInterfaceDevice networkDevice = device as INetworkStreamInterfaceDevice;
				if (networkDevice != null && networkDevice.RemoteEndPoint != null && !list.Contains(networkDevice.RemoteEndPoint))
				{
					list.Add(networkDevice.RemoteEndPoint);
				}
			}
			UpdateMulticastList(list);
		}

		public void UpdateMulticastList(List<NetworkDeviceEndPoint> mulicastList)
		{
			requireMulticaster().UpdateMulticastList(mulicastList);
		}

		public virtual void ClearMulticastList() { requireMulticaster().ClearMulticastList(); }
		public virtual int AddEndPoint(MulticastEndPoint endPoint) { return requireMulticaster().AddEndPoint(endPoint); }
		public int AddEndPoint(NetworkDeviceEndPoint endPoint) { return requireMulticaster().AddEndPoint(endPoint); }
		public virtual void InsertEndPoint(int index, MulticastEndPoint endPoint) { requireMulticaster().InsertEndPoint(index, endPoint); }
		public void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint) { requireMulticaster().InsertEndPoint(index, endPoint); }
		public void RemoveEndPoint(int index) { requireMulticaster().RemoveEndPoint(index); }
		public bool GetEndPointEnableState(int index) { return requireMulticaster().GetEndPointEnableState(index); }
		public void SetEndPointEnableState(int index, bool value) { requireMulticaster().SetEndPointEnableState(index, value); }
		public string GetEndPointGroupName(int index) { return requireMulticaster().GetEndPointGroupName(index); }
		public void SetEndPointGroupName(int index, string value) { requireMulticaster().SetEndPointGroupName(index, value); }
		public string GetEndPointIpAddress(int index) { return requireMulticaster().GetEndPointIpAddress(index); }
		public void SetEndPointIpAddress(int index, string value) { requireMulticaster().SetEndPointIpAddress(index, value); }
		public int GetEndPointPort(int index) { return requireMulticaster().GetEndPointPort(index); }
		public void SetEndPointPort(int index, int value) { requireMulticaster().SetEndPointPort(index, value); }
		public bool ContainsEndPoint(NetworkDeviceEndPoint endPoint) { return multicaster != null && multicaster.ContainsEndPoint(endPoint); }
		public void LoadMulticastList() { requireMulticaster().LoadMulticastList(); }
		public void SaveMulticastList() { requireMulticaster().SaveMulticastList(); }

		/// <summary>
		/// The option settings, then the multicaster's saved list (its own end point and the
		/// group end points), which the group editor otherwise reads only after a change.
		/// </summary>
		public override void LoadOptionSettings()
		{
			base.LoadOptionSettings();
			if (multicaster == null)
			{
				return;
			}
			try
			{
				multicaster.LoadMulticastList();
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception, className + "::LoadOptionSettings: saved multicast list not read: " + ex.Message);
			}
		}

		/// <summary>
		/// Indices of the multicaster end points that reach the device at this index of the device
		/// list (end points with the device's address).
		/// </summary>
		public ReadOnlyCollection<int> GetDeviceGroups(int index)
		{
			if (index < 0 || index >= DeviceCount)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			List<int> groups = new List<int>();
			INetworkDevice device = DeviceList[index] as INetworkDevice;
			if (device != null && multicaster != null)
			{
				ReadOnlyCollection<MulticastEndPoint> endPoints = multicaster.MulticastEndPoints;
				for (int i = 0; i < endPoints.Count; i++)
				{
					if (endPoints[i].AddressString == device.RemoteIpAddress)
					{
						groups.Add(i);
					}
				}
			}
			return groups.AsReadOnly();
		}

		private IMulticastStreamDevice requireMulticaster()
		{
			if (multicaster == null)
			{
				throw new InvalidOperationException(className + ": no multicaster");
			}
			return multicaster;
		}

		#endregion

		#region Connection

		/// <summary>Connects every listed device; the first time completes the startup.</summary>
		protected override void OpenConnection()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::OpenConnection");

			foreach (ICommunicationsDevice device in DeviceList)
			{
				if (device.ConnectionState == ConnectionStateType.Connected)
				{
					continue;
				}
				try
				{
					device.Connect();
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DeviceManagerLogMessage.Exception, className + "::OpenConnection: " + device.DeviceDescription + ": " + ex.Message);
				}
			}
			WatchdogTimer.Start();
			StartupComplete = true;
		}

		/// <summary>Closes every listed device and the multicaster.</summary>
		protected override void CloseConnection()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::CloseConnection");

			WatchdogTimer.Stop();
			// A close ends the startup, so the devices going down do not reopen the multicaster.
			StartupComplete = false;
			string reason = ExternalClose ? "closed externally" : "closed by device manager";
			foreach (ICommunicationsDevice device in DeviceList)
			{
				device.Close(reason);
			}
			if (multicaster != null && !multicaster.NotConnected)
			{
				CloseMulticasterConnection(reason);
			}
		}

		protected bool IsDeviceConnected()
		{
			return DeviceList.Any(d => d.ConnectionState == ConnectionStateType.Connected);
		}

		protected bool IsDeviceReconnecting()
		{
			return DeviceList.Any(d => d.Reconnecting);
		}

		protected void OpenMulticasterConnection(string reason)
		{
			WriteLine("Multicaster" + DeviceEventLoggerDelimiter + "open" + DeviceEventLoggerDelimiter + reason, className);
			try
			{
				requireMulticaster().Connect();
			}
			catch (Exception ex)
			{
				// A multicaster that cannot open (on a new profile no multicast list has given it
				// an address) shows it in its own state; the devices' connection goes on.
				WriteLine(TraceEventType.Warning, (int)DeviceManagerLogMessage.Exception, "Multicaster" + DeviceEventLoggerDelimiter + "open failed" + DeviceEventLoggerDelimiter + ex.Message, className);
			}
		}

		protected void CloseMulticasterConnection(string reason)
		{
			WriteLine("Multicaster" + DeviceEventLoggerDelimiter + "close" + DeviceEventLoggerDelimiter + reason, className);
			requireMulticaster().Close(reason);
		}

		/// <summary>
		/// Points the multicaster at the network interface that reaches the connected devices (the
		/// local address the system routes to the first connected device).
		/// </summary>
		protected void UpdatePreferredNic()
		{
			if (multicaster == null)
			{
				return;
			}
			INetworkDevice device = DeviceList.Where(d => d.ConnectionState == ConnectionStateType.Connected).OfType<INetworkDevice>().FirstOrDefault();
			IPAddress remote;
			if (device == null || !IPAddress.TryParse(device.RemoteIpAddress, out remote) || remote.AddressFamily != AddressFamily.InterNetwork)
			{
				return;
			}
			IPAddress local;
			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
			{
				// A datagram socket's connect only picks the route; nothing is sent.
				socket.Connect(remote, 9);
				local = ((IPEndPoint)socket.LocalEndPoint).Address;
			}
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				IPInterfaceProperties properties = nic.GetIPProperties();
				if (properties.UnicastAddresses.Any(a => a.Address.Equals(local)) && nic.Supports(NetworkInterfaceComponent.IPv4))
				{
					multicaster.MulticastAdapterIndex = properties.GetIPv4Properties().Index;
					WriteLine("Multicaster" + DeviceEventLoggerDelimiter + "preferred nic" + DeviceEventLoggerDelimiter + nic.Name, className);
					return;
				}
			}
		}

		/// <summary>"address:port", "address" (port 0) or a URL such as "rtp://239.1.1.1:5004".</summary>
		protected NetworkDeviceEndPoint GetNetworkDeviceEndPoint(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			Uri uri;
			if (value.Contains("://") && Uri.TryCreate(value, UriKind.Absolute, out uri))
			{
				return new NetworkDeviceEndPoint(uri.Host, uri.Port < 0 ? 0 : uri.Port);
			}
			int colon = value.LastIndexOf(':');
			int port;
			if (colon > 0 && int.TryParse(value.Substring(colon + 1), out port))
			{
				return new NetworkDeviceEndPoint(value.Substring(0, colon), port);
			}
			IPAddress address;
			return IPAddress.TryParse(value, out address) ? new NetworkDeviceEndPoint(address, 0) : null;
		}

		#endregion

		#region Device list

		public override void AddDevice(ICommunicationsDevice device)
		{
			base.AddDevice(device);
			IControlDevice controlDevice = device as IControlDevice;
			if (controlDevice != null)
			{
				controlDevice.MessageSent += eventHandlerMessageSent;
				controlDevice.MessageReceived += eventHandlerMessageReceived;
			}
		}

		#endregion

		#region Event raisers and handlers

		protected virtual void OnMulticasterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = MulticasterPropertyChanged;
			if (handler != null) handler(sender, e);
		}

		protected virtual void OnRoutingSchemeChanged(EventArgs e)
		{
			EventHandler handler = RoutingSchemeChanged;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Watchdog check: while devices are connected, a quiet period longer than the watchdog
		/// interval (nothing sent, received or changed) raises WatchdogTimeout. The timer is then
		/// started again.
		/// </summary>
		protected virtual void HandleWatchdogTimerElapsed()
		{
			if (IsDeviceConnected())
			{
				long quiet = Math.Min(Math.Min(SendElapsedMilliseconds, ReceiveElapsedMilliseconds), PropertyChangedElapsedMilliseconds);
				if (quiet > WatchdogTimer.Interval)
				{
					OnWatchdogTimeout(this, EventArgs.Empty);
				}
			}
			WatchdogTimer.Start();
		}

		public override void Dispose()
		{
			WatchdogTimer.Stop();
			WatchdogTimer.Dispose();
			foreach (ICommunicationsDevice device in DeviceList)
			{
				IControlDevice controlDevice = device as IControlDevice;
				if (controlDevice != null)
				{
					controlDevice.MessageSent -= eventHandlerMessageSent;
					controlDevice.MessageReceived -= eventHandlerMessageReceived;
				}
			}
			base.Dispose();
			if (multicaster != null)
			{
				multicaster.Dispose();
				Multicaster = null;
			}
		}

		#endregion
	}
}
