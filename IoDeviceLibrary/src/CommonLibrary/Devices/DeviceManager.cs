/*
 * Keeps an ordered list of communications devices and the index of one selected device, and raises
 * change events whenever the list, the selection or the manager's state changes. Adding a device
 * subscribes handlers to it. Removing the device or disposing the manager removes those handlers.
 * After every removal or move, the selection is pointed back at the same device object if it is
 * still listed. The discovery and automation managers are attached through setters that move the
 * handler subscriptions from the old object to the new one, and their events are passed on to this
 * manager's own subscribers. The device list is saved to and loaded from a file. Loading goes
 * through RemoveDevice and AddDevice, so loaded devices take the same subscription path as devices
 * added by hand.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using CommonLibrary.Automation;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Servers;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// Owns the device list: adds, removes, orders, saves and loads the devices, keeps a selected
	/// device that Connect and Close act on, hands network discovery to the Discovery object and
	/// passes device, automation and discovery events on to its subscribers. Subclasses decide
	/// which device classes a discovery response or a saved entry becomes (AddDevice,
	/// GetDeviceFromJson, GetDeviceFromXml, HandleDiscoveryCompleted).
	/// </summary>
	[ComVisible(false)]
	public class DeviceManager : IDeviceManager
	{
		#region Constants

		/// <summary>
		/// Prefixes every trace message and exception text in this class, so the source shows in
		/// logs.
		/// </summary>
		private const string className = "DeviceManager";

		/// <summary>Trace ids of the device managers.</summary>
		public enum DeviceManagerLogMessage
		{
			/// <summary>
			/// Each id reuses the numeric value of a TraceEventType. Info and ReceivedEvent both
			/// equal Information, so they carry the same id.
			/// </summary>
			Exception = (int)TraceEventType.Error,
			Warning = (int)TraceEventType.Warning,
			Info = (int)TraceEventType.Information,
			ReceivedEvent = (int)TraceEventType.Information,
			Params = (int)TraceEventType.Verbose
		}

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;
		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler ProgressCompleted;
		public event EventHandler DiscoveryPortAccessError;
		public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;
		public event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyChanged;
		public event EventHandler<AutomationEventArgs> AutomationExecuted;
		public event EventHandler AutomationEventsChanged;
		public event EventHandler AutomationActiveStateChanged;
		public event PropertyChangedEventHandler AutomationPropertyChanged;
		public event EventHandler WatchdogTimeout;
		public event EventHandler DeviceListChanged;
		public event EventHandler SelectedDeviceChanged;
		public event EventHandler StateChanged;

		#endregion

		#region Fields

		/// <summary>
		/// The position of a device in this list is the index used by SelectedDeviceIndex and by
		/// DevicePropertyChangedEventArgs. Every change of order therefore ends with
		/// restoreSelection.
		/// </summary>
		private readonly List<ICommunicationsDevice> deviceList = new List<ICommunicationsDevice>();
		/// <summary>
		/// Only AddDiscoveredDevice fills this list. Its devices are kept apart from deviceList and
		/// are never subscribed.
		/// </summary>
		private readonly List<ICommunicationsDevice> discoveredDevices = new List<ICommunicationsDevice>();
		/// <summary>
		/// -1 means nothing is selected. Otherwise the value stays within 0..Count-1, because the
		/// setter, AddDevice, restoreSelection and Dispose all keep it there.
		/// </summary>
		private int selectedDeviceIndex = -1;
		private DeviceManagerStateType state = DeviceManagerStateType.Not_Connected;
		private INetworkDeviceDiscovery discovery;
		private IAutomationManager automationManager;
		private IDeviceEventLogger deviceEventLogger;
		/// <summary>
		/// Null or empty means DeviceListFileName falls back to the default path.
		/// </summary>
		private string deviceListFileName;

		/// <summary>Handler subscribed to every listed device's PropertyChanged.</summary>
		protected PropertyChangedEventHandler EventHandlerDevicePropertyChanged;

		/// <summary>Handler a subclass subscribes to the settings (DataManager) it follows.</summary>
		protected PropertyChangedEventHandler DataManagerPropertyChanged;

		/// <summary>
		/// Created once in the constructor and used by both subscribe and unsubscribe.
		/// </summary>
		private readonly EventHandler<DeviceCommunicationTimeoutEventArgs> eventHandlerDeviceCommunicationTimeout;

		#endregion

		#region Construction

		public DeviceManager()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::DeviceManager");

			// unsubscribe removes whatever delegate EventHandlerDevicePropertyChanged holds at
			// that moment. A subclass that replaces the field should do so before any device is
			// added.
			EventHandlerDevicePropertyChanged = handleDevicePropertyChanged;
			DataManagerPropertyChanged = HandleDataManagerPropertyChanged;
			eventHandlerDeviceCommunicationTimeout = handleDeviceCommunicationTimeout;
		}

		#endregion

		#region Properties

		/// <summary>
		/// AsReadOnly wraps the live list. Callers see later changes but cannot add or remove
		/// devices.
		/// </summary>
		public ReadOnlyCollection<ICommunicationsDevice> DeviceList { get { return deviceList.AsReadOnly(); } }

		public int DeviceCount { get { return deviceList.Count; } }

		public int ConnectedDeviceCount
		{
			// Counts every listed device that is connected, not only the selected one.
			get { return deviceList.FindAll(d => d != null && d.ConnectionState == ConnectionStateType.Connected).Count; }
		}

		public ICommunicationsDevice SelectedDevice
		{
			// Returns null rather than throwing when the index is -1 or out of range.
			get { return (selectedDeviceIndex >= 0 && selectedDeviceIndex < deviceList.Count) ? deviceList[selectedDeviceIndex] : null; }
		}

		public int SelectedDeviceIndex
		{
			get { return selectedDeviceIndex; }
			set
			{
				// -1 is accepted and clears the selection. For example, with 3 devices the valid
				// values are -1, 0, 1 and 2.
				if (value < -1 || value >= deviceList.Count)
				{
					throw new ArgumentOutOfRangeException(nameof(SelectedDeviceIndex), value, className + ": no device at this index");
				}
				// Setting the current value again raises nothing.
				if (selectedDeviceIndex != value)
				{
					selectedDeviceIndex = value;
					// SelectedDeviceChanged fires first, then PropertyChanged for the index and
					// then for the device.
					OnSelectedDeviceChanged(EventArgs.Empty);
					OnPropertyChanged(nameof(SelectedDeviceIndex));
					OnPropertyChanged(nameof(SelectedDevice));
				}
			}
		}

		public DeviceManagerStateType State
		{
			get { return state; }
			protected set
			{
				// StateChanged and PropertyChanged fire only on a real change of state.
				if (state != value)
				{
					state = value;
					OnStateChanged(EventArgs.Empty);
					OnPropertyChanged(nameof(State));
				}
			}
		}

		/// <summary>
		/// The discovery that StartDiscovery runs; a subclass sets the one for its devices.
		/// </summary>
		protected INetworkDeviceDiscovery Discovery
		{
			get { return discovery; }
			set
			{
				// The old discovery is unhooked before the new one is hooked, so a replaced
				// discovery no longer drives State or the relayed events. Assigning the same
				// object again leaves it subscribed exactly once.
				if (discovery != null)
				{
					discovery.DiscoveryProgressChanged -= handleDiscoveryProgressChanged;
					discovery.DiscoveryCompleted -= handleDiscoveryCompleted;
					discovery.PortAccessErrorEvent -= handleDiscoveryPortAccessError;
				}
				discovery = value;
				if (discovery != null)
				{
					discovery.DiscoveryProgressChanged += handleDiscoveryProgressChanged;
					discovery.DiscoveryCompleted += handleDiscoveryCompleted;
					discovery.PortAccessErrorEvent += handleDiscoveryPortAccessError;
				}
			}
		}

		/// <summary>
		/// Gives 0 when no discovery is set.
		/// </summary>
		public int DiscoveryResponseCount { get { return discovery == null ? 0 : discovery.DiscoveryResponseList.Count; } }

		public ReadOnlyCollection<IDiscoveryResponse> DiscoveryResponseList
		{
			// Gives an empty collection instead of null when no discovery is set.
			get { return (discovery == null ? new List<IDiscoveryResponse>() : discovery.DiscoveryResponseList).AsReadOnly(); }
		}

		public ReadOnlyCollection<ICommunicationsDevice> DiscoveredDevices { get { return discoveredDevices.AsReadOnly(); } }

		public bool Connected
		{
			// Looks only at the selected device. Other connected devices do not count.
			get { return SelectedDevice != null && SelectedDevice.ConnectionState == ConnectionStateType.Connected; }
		}

		public bool Reconnecting { get { return SelectedDevice != null && SelectedDevice.Reconnecting; } }

		public bool ExternalClose { get; set; }

		/// <summary>Delay between the connects of the listed devices, in milliseconds (the web information server reports it).</summary>
		public int DelayBetweenDeviceConnects { get; set; }

		public IDeviceEventLogger DeviceEventLogger
		{
			get { return deviceEventLogger; }
			set
			{
				// Assigning the same logger does not subscribe the devices a second time.
				if (deviceEventLogger == value)
				{
					return;
				}
				// Moves each listed device from the old logger to the new one. Devices added later
				// get the logger through subscribe, which reads the field.
				foreach (ICommunicationsDevice device in deviceList)
				{
					if (deviceEventLogger != null) deviceEventLogger.UnsubscribeDeviceEvents(device);
					if (value != null) value.SubscribeDeviceEvents(device);
				}
				deviceEventLogger = value;
				OnPropertyChanged(nameof(DeviceEventLogger));
			}
		}

		/// <summary>Separator of the fields of a device event log line.</summary>
		protected string DeviceEventLoggerDelimiter
		{
			// Falls back to a comma when no logger is set.
			get { return deviceEventLogger == null ? "," : deviceEventLogger.Delimiter.ToString(); }
		}

		public IAutomationManager AutomationManager
		{
			get { return automationManager; }
			protected set
			{
				// Unlike the Discovery setter, assigning the same object returns early, so
				// PropertyChanged is not raised.
				if (automationManager == value)
				{
					return;
				}
				if (automationManager != null)
				{
					automationManager.AutomationExecuted -= handleAutomationExecuted;
					automationManager.EventsChanged -= handleAutomationEventsChanged;
					automationManager.ActiveStateChanged -= handleAutomationActiveStateChanged;
					automationManager.PropertyChanged -= handleAutomationPropertyChanged;
				}
				automationManager = value;
				if (automationManager != null)
				{
					automationManager.AutomationExecuted += handleAutomationExecuted;
					automationManager.EventsChanged += handleAutomationEventsChanged;
					automationManager.ActiveStateChanged += handleAutomationActiveStateChanged;
					automationManager.PropertyChanged += handleAutomationPropertyChanged;
				}
				OnPropertyChanged(nameof(AutomationManager));
			}
		}

		/// <summary>The web information server the manager starts and stops, if any.</summary>
		public IWebInformationServer WebInformationServer { get; protected set; }

		public bool WebInformationServerIsRunning { get { return WebInformationServer != null && WebInformationServer.IsRunning; } }

		/// <summary>
		/// File the device list is saved to and loaded from: JSON, one entry per device as the
		/// device's Stringify writes it. By default in the settings folder, named after the class.
		/// </summary>
		public string DeviceListFileName
		{
			get
			{
				// The default name depends on the runtime type, so each subclass gets its own
				// file. For example, a subclass named Foo uses Foo.devices.json in the default
				// settings folder.
				return string.IsNullOrEmpty(deviceListFileName)
					? Path.Combine(DataManagerBase.GetDefaultDirectory(), GetType().Name + ".devices.json")
					: deviceListFileName;
			}
			set { deviceListFileName = value; }
		}

		/// <summary>File the automation events are kept in (JSON, the automation manager's Stringify).</summary>
		public string AutomationEventsFileName
		{
			// ChangeExtension replaces only the last extension, so Foo.devices.json becomes
			// Foo.devices.automation.json beside it.
			get { return Path.ChangeExtension(DeviceListFileName, ".automation.json"); }
		}

		#endregion

		#region Discovery

		public virtual void StartDiscovery()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::StartDiscovery");

			// Throws rather than ignoring the call, because there is nothing to run.
			if (discovery == null)
			{
				throw new InvalidOperationException(className + "::StartDiscovery: no discovery set");
			}
			// A call made while a run is busy does nothing, and State is left unchanged.
			if (!discovery.IsBusy)
			{
				discovery.StartDiscovery();
				State = DeviceManagerStateType.Searching;
			}
		}

		public virtual void CancelDiscovery()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::CancelDiscovery");

			// Does nothing when no discovery is set or no run is busy, which lets Dispose call it
			// unconditionally.
			if (discovery != null && discovery.IsBusy)
			{
				discovery.CancelDiscovery();
			}
		}

		/// <summary>
		/// Called when a discovery run ends, before subscribers hear of it. The base keeps no
		/// devices of its own: a subclass turns the responses into DiscoveredDevices.
		/// </summary>
		protected virtual void HandleDiscoveryCompleted(RunWorkerCompletedEventArgs e)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::HandleDiscoveryCompleted");
		}

		protected void ClearDiscoveredDevices()
		{
			// Clears only the discovered devices. The managed list is not touched.
			discoveredDevices.Clear();
		}

		protected void AddDiscoveredDevice(ICommunicationsDevice device)
		{
			// Null is rejected so that readers of DiscoveredDevices never see a null entry.
			if (device == null)
			{
				throw new ArgumentNullException(nameof(device));
			}
			discoveredDevices.Add(device);
		}

		private void handleDiscoveryProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			OnProgressChanged(e);
		}

		private void handleDiscoveryCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The subclass turns the responses into devices first. State then leaves Searching
			// according to the selected device, and ProgressCompleted fires last, so its
			// subscribers see both results.
			HandleDiscoveryCompleted(e);
			State = Connected ? DeviceManagerStateType.Connected : DeviceManagerStateType.Not_Connected;
			// The manager, not the discovery, is passed as sender.
			OnProgressCompleted(this, e);
		}

		private void handleDiscoveryPortAccessError(object sender, DiscoveryPortAccessErrorEventArgs e)
		{
			// The port error moves State to Waiting_For_Port. The arguments are passed on
			// unchanged, with the manager as sender.
			State = DeviceManagerStateType.Waiting_For_Port;
			EventHandler handler = DiscoveryPortAccessError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		#region Connection

		/// <summary>Connects the selected device.</summary>
		public void Connect()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::Connect");

			if (SelectedDevice == null)
			{
				throw new InvalidOperationException(className + "::Connect: no device selected");
			}
			// Clearing the flag means a later CloseConnection reports the manager's own close
			// reason unless a caller sets ExternalClose again.
			ExternalClose = false;
			// State is Connecting only while OpenConnection runs.
			State = DeviceManagerStateType.Connecting;
			try
			{
				OpenConnection();
			}
			finally
			{
				// The finally block sets State even when OpenConnection throws. The exception
				// still propagates, and State then matches the selected device: usually
				// Not_Connected after a failed connect.
				State = Connected ? DeviceManagerStateType.Connected : DeviceManagerStateType.Not_Connected;
			}
		}

		/// <summary>Closes the selected device.</summary>
		public void Close()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::Close");

			// Needs no selection, because CloseConnection ignores a missing device. State becomes
			// Not_Connected whatever the device reports.
			CloseConnection();
			State = DeviceManagerStateType.Not_Connected;
		}

		protected virtual void OpenConnection()
		{
			ICommunicationsDevice device = SelectedDevice;
			// An already connected device is not connected again, so repeated Connect calls do not
			// reconnect it.
			if (device != null && device.ConnectionState != ConnectionStateType.Connected)
			{
				device.Connect();
			}
		}

		protected virtual void CloseConnection()
		{
			ICommunicationsDevice device = SelectedDevice;
			if (device != null)
			{
				// The reason passed to the device depends on whether the close was flagged as
				// external.
				device.Close(ExternalClose ? "closed externally" : "closed by device manager");
			}
		}

		#endregion

		#region Device list

		public int IndexOf(ICommunicationsDevice device)
		{
			// Gives -1 when the device is not listed.
			return deviceList.IndexOf(device);
		}

		/// <summary>
		/// Builds a device from a discovery response; which class depends on the devices a
		/// subclass manages, so the base refuses.
		/// </summary>
		public virtual void AddDevice(IDiscoveryResponse discoveryResponse)
		{
			// The message names the response's runtime type, or "null" when no response was given.
			throw new NotSupportedException(className + "::AddDevice: no device type for " + (discoveryResponse == null ? "null" : discoveryResponse.GetType().Name));
		}

		public virtual void AddDevice(ICommunicationsDevice device)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::AddDevice");

			if (device == null)
			{
				throw new ArgumentNullException(nameof(device));
			}
			// There is no duplicate check. Adding a device that is already listed lists it again
			// and subscribes its handlers a second time.
			deviceList.Add(device);
			subscribe(device);
			// The first device added while nothing is selected becomes the selection, and later
			// additions keep the current selection. Only SelectedDeviceIndex is announced here,
			// not SelectedDevice.
			if (selectedDeviceIndex < 0)
			{
				selectedDeviceIndex = 0;
				OnSelectedDeviceChanged(EventArgs.Empty);
				OnPropertyChanged(nameof(SelectedDeviceIndex));
			}
			OnDeviceListChanged(EventArgs.Empty);
			OnPropertyChanged(nameof(DeviceList));
		}

		public void RemoveDevice(int index)
		{
			// A single index takes the same path as a batch.
			RemoveDevice(new List<int> { index });
		}

		/// <summary>Removes the devices at these positions, highest first so the others keep their place.</summary>
		public void RemoveDevice(List<int> deviceIndices)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::RemoveDevice");

			// The selected device object is remembered before the indices shift, so
			// restoreSelection can find it again.
			ICommunicationsDevice selected = SelectedDevice;
			List<int> indices = new List<int>(deviceIndices);
			// Sorting descending means removing a higher index never moves a lower one. For
			// example, [1, 3] becomes [3, 1]: removing 3 first leaves the device at 1 where it
			// was.
			indices.Sort();
			indices.Reverse();
			foreach (int index in indices)
			{
				// Every index is checked before anything is removed, so one bad index leaves the
				// whole list unchanged.
				if (index < 0 || index >= deviceList.Count)
				{
					throw new ArgumentOutOfRangeException(nameof(deviceIndices), index, className + ": no device at this index");
				}
			}
			int last = -1;
			foreach (int index in indices)
			{
				// Duplicate indices sit next to each other after sorting and are skipped. [2, 2]
				// removes one device, not two.
				if (index == last)
				{
					continue;
				}
				last = index;
				ICommunicationsDevice device = deviceList[index];
				unsubscribe(device);
				// Removed devices lose their handlers but are neither closed nor disposed here.
				deviceList.RemoveAt(index);
			}
			restoreSelection(selected);
			OnDeviceListChanged(EventArgs.Empty);
			OnPropertyChanged(nameof(DeviceList));
		}

		/// <summary>
		/// Moves the device one place up the list's numbering (to the next index); the device
		/// list control's Down button uses it.
		/// </summary>
		public void MoveDeviceUp(int deviceIndex)
		{
			MoveDevice(deviceIndex, deviceIndex + 1);
		}

		/// <summary>
		/// Moves the device one place down the numbering (to the previous index), towards the top
		/// of the list as it is shown; the device list control's Up button uses it.
		/// </summary>
		public void MoveDeviceDown(int deviceIndex)
		{
			MoveDevice(deviceIndex, deviceIndex - 1);
		}

		public void MoveDevice(int deviceIndex, int targetIndex)
		{
			if (deviceIndex < 0 || deviceIndex >= deviceList.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(deviceIndex));
			}
			// An out-of-range target, or a target equal to the source, returns without change. For
			// example, MoveDeviceUp on the last device has target Count and does nothing.
			if (targetIndex < 0 || targetIndex >= deviceList.Count || targetIndex == deviceIndex)
			{
				return;
			}
			ICommunicationsDevice selected = SelectedDevice;
			ICommunicationsDevice device = deviceList[deviceIndex];
			// Removing and then inserting at targetIndex puts the device exactly at targetIndex.
			// For example, [A, B, C] with 0 moved to 1 becomes [B, C] and then [B, A, C].
			deviceList.RemoveAt(deviceIndex);
			deviceList.Insert(targetIndex, device);
			restoreSelection(selected);
			OnDeviceListChanged(EventArgs.Empty);
			OnPropertyChanged(nameof(DeviceList));
		}

		private void restoreSelection(ICommunicationsDevice selected)
		{
			// Keeps the same device object selected if it is still listed. Otherwise the old index
			// is clamped to the new list. For example, with 3 devices, removing the selected
			// device at 2 leaves 2 devices and min(max(2, 0), 1) = 1. An empty list gives -1, and
			// a cleared selection (-1) on a non-empty list becomes 0.
			int index = selected == null ? -1 : deviceList.IndexOf(selected);
			if (index < 0 && deviceList.Count > 0)
			{
				index = Math.Min(Math.Max(selectedDeviceIndex, 0), deviceList.Count - 1);
			}
			// SelectedDevice here still uses the old index. The events therefore fire both when
			// the index changes and when a different device now sits at the same index, as when
			// the selected device was removed and a neighbour took its place.
			if (index != selectedDeviceIndex || selected != SelectedDevice)
			{
				selectedDeviceIndex = index;
				OnSelectedDeviceChanged(EventArgs.Empty);
				OnPropertyChanged(nameof(SelectedDeviceIndex));
			}
		}

		/// <summary>Writes the device list, one entry per device in list order.</summary>
		public virtual void SaveDeviceList()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::SaveDeviceList");

			ArrayList entries = new ArrayList();
			foreach (ICommunicationsDevice device in deviceList)
			{
				// Each device's Stringify text is decoded back into an object, so the file holds
				// one JSON array of objects rather than an array of strings.
				entries.Add(Json.JsonDecode(device.Stringify()));
			}
			string fileName = DeviceListFileName;
			// Creates the folder if needed. GetFullPath gives a relative file name a directory to
			// create.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			// Overwrites the whole file.
			File.WriteAllText(fileName, Json.JsonEncode(entries));
		}

		/// <summary>
		/// Replaces the list with the saved devices. Entries the subclass does not recognise are
		/// skipped. A file of XML device elements (an older list) is read through GetDeviceFromXml.
		/// </summary>
		public virtual void LoadDeviceList()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::LoadDeviceList");

			string fileName = DeviceListFileName;
			// A missing file leaves the current list as it is.
			if (!File.Exists(fileName))
			{
				return;
			}
			List<ICommunicationsDevice> loaded = new List<ICommunicationsDevice>();
			// Trimming keeps leading whitespace from hiding the opening '<'.
			string text = File.ReadAllText(fileName).Trim();
			if (text.StartsWith("<"))
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(text)))
				{
					// MoveToContent goes to the root element, and Read steps into its children.
					// ReadOuterXml both returns an element and moves past it, so only non-element
					// nodes need an explicit Read.
					reader.MoveToContent();
					reader.Read();
					while (!reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							ICommunicationsDevice device = GetDeviceFromXml(reader.ReadOuterXml());
							// XML elements that GetDeviceFromXml does not recognise are dropped
							// without a trace message.
							if (device != null) loaded.Add(device);
						}
						else
						{
							reader.Read();
						}
					}
				}
			}
			else
			{
				// The JSON must be an array. Anything else throws FormatException before the
				// current list is touched.
				ArrayList entries = Json.JsonDecode(text) as ArrayList;
				if (entries == null)
				{
					throw new FormatException(className + "::LoadDeviceList: not a device list: " + fileName);
				}
				foreach (object entry in entries)
				{
					// An entry that is not an object becomes a null Hashtable, which
					// GetDeviceFromJson turns into null, so the entry is skipped with a warning.
					ICommunicationsDevice device = GetDeviceFromJson(entry as Hashtable);
					if (device == null)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DeviceManagerLogMessage.Warning, className + "::LoadDeviceList: entry skipped");
						continue;
					}
					loaded.Add(device);
				}
			}

			// The old devices are removed only after the whole file has been parsed, so a parse
			// failure keeps them. Afterwards the selection is -1 until the first AddDevice selects
			// index 0.
			if (deviceList.Count > 0)
			{
				List<int> all = new List<int>();
				for (int i = 0; i < deviceList.Count; i++) all.Add(i);
				RemoveDevice(all);
			}
			foreach (ICommunicationsDevice device in loaded)
			{
				AddDevice(device);
			}
		}

		/// <summary>Device for one saved XML element; the base knows no device classes.</summary>
		protected virtual ICommunicationsDevice GetDeviceFromXml(string data)
		{
			// Returning null makes every XML element be skipped unless a subclass overrides this.
			return null;
		}

		/// <summary>
		/// Device for one saved entry ({"ClassName":{...}}): a device class of this library with that
		/// name is created and reads the entry; null when there is none.
		/// </summary>
		protected virtual ICommunicationsDevice GetDeviceFromJson(Hashtable hashtable)
		{
			if (hashtable == null)
			{
				return null;
			}
			foreach (DictionaryEntry entry in hashtable)
			{
				// Matches on the simple class name within this library's assembly only. The type
				// must be concrete, implement ICommunicationsDevice and have a public
				// parameterless constructor. The assembly's types are scanned again for each key.
				Type type = typeof(DeviceManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == (string)entry.Key
					&& typeof(ICommunicationsDevice).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
				// The value must itself be an object. If it is not, the next key is tried, and the
				// first key that yields a device wins.
				if (type != null && entry.Value is Hashtable)
				{
					ICommunicationsDevice device = (ICommunicationsDevice)Activator.CreateInstance(type);
					device.FromHashtable((Hashtable)entry.Value);
					return device;
				}
			}
			return null;
		}

		#endregion

		#region Settings, automation and web server

		public virtual void LoadOptionSettings()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::LoadOptionSettings");

			// Each part that is present reloads its own settings, and absent parts are skipped.
			if (discovery != null)
			{
				discovery.LoadOptionSettings();
			}
			if (WebInformationServer != null)
			{
				WebInformationServer.LoadOptionSettings();
			}
		}

		/// <summary>Reads the automation events saved for this manager into its automation manager.</summary>
		public virtual void LoadAutomationEvents()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::LoadAutomationEvents");

			// With no automation manager or no saved file, nothing changes and the current events
			// are kept.
			if (automationManager != null && File.Exists(AutomationEventsFileName))
			{
				automationManager.ParseJson(File.ReadAllText(AutomationEventsFileName));
			}
		}

		public virtual void SaveAutomationEvents()
		{
			if (automationManager != null)
			{
				// The folder is created the same way as in SaveDeviceList.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(AutomationEventsFileName)));
				File.WriteAllText(AutomationEventsFileName, automationManager.Stringify());
			}
		}

		public void StartWebInformationServer()
		{
			if (WebInformationServer == null)
			{
				// Starting requires a server, whereas stopping tolerates having none.
				throw new InvalidOperationException(className + "::StartWebInformationServer: no web information server");
			}
			WebInformationServer.Start();
			// IsRunning is read from the server, so the change has to be announced here by hand.
			OnPropertyChanged(nameof(WebInformationServerIsRunning));
		}

		public void StopWebInfomationServer()
		{
			if (WebInformationServer != null)
			{
				WebInformationServer.Stop();
				OnPropertyChanged(nameof(WebInformationServerIsRunning));
			}
		}

		/// <summary>Writes a line to the device event log (when one is set) and the trace.</summary>
		protected void WriteLine(string line, string source)
		{
			// The source appears only in the trace. The event logger receives the bare line.
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)DeviceManagerLogMessage.Info, source + ": " + line);
			if (deviceEventLogger != null)
			{
				deviceEventLogger.WriteLine(line);
			}
		}

		/// <summary>Writes a line to the device event log (when one is set) and traces it with this type and id.</summary>
		protected void WriteLine(TraceEventType traceEventType, int id, string line, string source)
		{
			// Like the overload above, but the caller chooses the trace level and id.
			Debugging.TRACE_EVENT(traceEventType, id, source + ": " + line);
			if (deviceEventLogger != null)
			{
				deviceEventLogger.WriteLine(line);
			}
		}

		#endregion

		#region Event raisers

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The delegate is copied to a local before the null check, so a subscriber leaving
			// between the check and the call cannot cause a null call. The other raisers follow
			// the same pattern.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler handler = ProgressChanged;
			if (handler != null) handler(this, e);
		}

		protected virtual void OnProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			RunWorkerCompletedEventHandler handler = ProgressCompleted;
			// The caller's sender is passed through. The discovery handler passes the manager.
			if (handler != null) handler(sender, e);
		}

		protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
		{
			EventHandler<DeviceCommunicationTimeoutEventArgs> handler = DeviceCommunicationTimeout;
			if (handler != null) handler(this, e);
		}

		/// <summary>Raised with the device whose property changed as the sender.</summary>
		protected virtual void OnDevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
		{
			EventHandler<DevicePropertyChangedEventArgs> handler = DevicePropertyChanged;
			if (handler != null) handler(sender, e);
		}

		protected virtual void OnDeviceListChanged(EventArgs e)
		{
			EventHandler handler = DeviceListChanged;
			if (handler != null) handler(this, e);
		}

		protected virtual void OnSelectedDeviceChanged(EventArgs e)
		{
			EventHandler handler = SelectedDeviceChanged;
			if (handler != null) handler(this, e);
		}

		protected virtual void OnStateChanged(EventArgs e)
		{
			EventHandler handler = StateChanged;
			if (handler != null) handler(this, e);
		}

		protected virtual void OnWatchdogTimeout(object sender, EventArgs e)
		{
			EventHandler handler = WatchdogTimeout;
			// Passes the given sender on instead of the manager.
			if (handler != null) handler(sender, e);
		}

		/// <summary>Called when a followed settings object changes; the base follows none.</summary>
		protected virtual void HandleDataManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		private void handleDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A unit passes on the changes of its parts with the part as sender.
			ICommunicationsDevice device = sender as ICommunicationsDevice;
			int index = deviceList.IndexOf(device);
			// Walks up the parent chain until a listed ancestor is found. The walk stops at a null
			// parent, or at a device that is its own parent, which would otherwise loop forever.
			while ((index < 0) && (device != null) && (device.Parent != null) && !ReferenceEquals(device.Parent, device))
			{
				device = device.Parent;
				index = deviceList.IndexOf(device);
			}
			// Changes from devices that are not listed, or have no listed ancestor, are ignored.
			if (index < 0)
			{
				return;
			}
			// The index is that of the listed ancestor, while the sender stays the original part.
			// For example, a change in a part of the device at index 2 arrives with index 2 and
			// the part as sender.
			OnDevicePropertyChanged(sender, new DevicePropertyChangedEventArgs(index, e.PropertyName));
			// Only a ConnectionState change of the selected device, or of one of its parts,
			// recomputes State and announces Connected.
			if (index == selectedDeviceIndex && e.PropertyName == "ConnectionState")
			{
				State = Connected ? DeviceManagerStateType.Connected : DeviceManagerStateType.Not_Connected;
				OnPropertyChanged(nameof(Connected));
			}
		}

		private void handleDeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
		{
			// The timeout is re-raised with the manager as sender instead of the device.
			OnDeviceCommunicationTimeout(e);
		}

		private void handleAutomationExecuted(object sender, AutomationEventArgs e)
		{
			EventHandler<AutomationEventArgs> handler = AutomationExecuted;
			// The automation relays keep the automation manager as sender.
			if (handler != null) handler(sender, e);
		}

		private void handleAutomationEventsChanged(object sender, EventArgs e)
		{
			EventHandler handler = AutomationEventsChanged;
			if (handler != null) handler(sender, e);
		}

		private void handleAutomationActiveStateChanged(object sender, EventArgs e)
		{
			EventHandler handler = AutomationActiveStateChanged;
			if (handler != null) handler(sender, e);
		}

		private void handleAutomationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = AutomationPropertyChanged;
			if (handler != null) handler(sender, e);
		}

		private void subscribe(ICommunicationsDevice device)
		{
			device.PropertyChanged += EventHandlerDevicePropertyChanged;
			IControlDevice controlDevice = device as IControlDevice;
			if (controlDevice != null)
			{
				// Only devices that implement IControlDevice report communication timeouts.
				controlDevice.DeviceCommunicationTimeout += eventHandlerDeviceCommunicationTimeout;
			}
			if (deviceEventLogger != null)
			{
				// The logger is subscribed only if one is set now. The DeviceEventLogger setter
				// covers loggers assigned later.
				deviceEventLogger.SubscribeDeviceEvents(device);
			}
		}

		private void unsubscribe(ICommunicationsDevice device)
		{
			// Mirrors subscribe, so the same handlers and logger subscription are removed.
			device.PropertyChanged -= EventHandlerDevicePropertyChanged;
			IControlDevice controlDevice = device as IControlDevice;
			if (controlDevice != null)
			{
				controlDevice.DeviceCommunicationTimeout -= eventHandlerDeviceCommunicationTimeout;
			}
			if (deviceEventLogger != null)
			{
				deviceEventLogger.UnsubscribeDeviceEvents(device);
			}
		}

		#endregion

		#region IDisposable

		public virtual void Dispose()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, className + "::Dispose");

			// Any running discovery is cancelled before the devices are torn down.
			CancelDiscovery();
			foreach (ICommunicationsDevice device in deviceList)
			{
				unsubscribe(device);
				// The manager disposes every listed device, so disposing it ends their use. The
				// selection is reset to -1 without raising events.
				device.Dispose();
			}
			deviceList.Clear();
			selectedDeviceIndex = -1;
			// Going through the setters unhooks the discovery and automation handlers. The
			// AutomationManager setter also raises PropertyChanged.
			Discovery = null;
			AutomationManager = null;
			if (WebInformationServer != null)
			{
				WebInformationServer.Dispose();
				// Clearing the reference makes WebInformationServerIsRunning false, and
				// StartWebInformationServer throws after this.
				WebInformationServer = null;
			}
		}

		#endregion
	}
}
