/*
 * Streams audio like the multicast device it extends, but when unicast groups are enabled each
 * packet goes out over per-device RTP sockets instead of through the base send. Group 0 of the
 * group list holds the endpoints used in broadcast mode, and group i+1 holds the endpoints tied to
 * multicast endpoint i. One socket exists for each distinct device endpoint and is shared by every
 * group that lists it; a socket is disposed only when no group lists that endpoint any more. Most
 * endpoint edits pause a playing stream and resume it afterwards. A full group replacement
 * requested while the stream is not stopped is stored and replayed when AudioStreamState next
 * changes. EndPointLock guards the groups, the sockets and ArbitraryGroup.
 */
namespace AudioStreamerLibrary.Devices {
	using CommonLibrary;
	using DataManager = AudioStreamerLibrary.DataManager;
	using CommonLibrary.BaseTypes;
	using CommonLibrary.Devices;
	using CommonLibrary.IO;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Linq;
	using System.Net.Sockets;
	using System.Xml.Serialization;
	using AudioStreamerLibrary.AudioIo;
	using CommonLibrary.Protocol.JSON;
	using NAudio.Telvotec.Devices;
	using NAudio.Wave;
	using NAudio.Wave.SampleProviders;
	using System.Collections.Concurrent;
	using System.Reactive.Linq;

	/// <summary>
	/// The XML root element is named after the class; InitializeProperties sets
	/// ReadXmlEndElementName to the same name.
	/// </summary>
	[XmlRoot(UnicastGroupStreamDevice.className)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class UnicastGroupStreamDevice : MulticastAudioStreamDevice, IUnicastGroupStreamDevice {
		public new const string className = nameof(UnicastGroupStreamDevice);

		/// <summary>
		/// Applied by InitializeProperties only when DeviceDescription is null or empty.
		/// </summary>
		public const string DEFAULT_DEVICE_DESCRIPTION = "Unicast Group Streamer";

		/// <summary>
		/// Trace and change notification fire only on a real change, so setting the same value
		/// again is silent. Send and OpenConnection read this flag to choose between unicast and
		/// base behaviour.
		/// </summary>
		public bool UnicastGroupsEnabled {
			get {
				return unicastGroupsEnabled;
			}
			set {
				if (unicastGroupsEnabled != value) {
					unicastGroupsEnabled = value;
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.STARTUP_TRACE_FILTER, EndpointDescription + ": UnicastGroupsEnabled: " + unicastGroupsEnabled.ToString());
					OnPropertyChanged(nameof(UnicastGroupsEnabled));
				}
			}
		}
		/// <summary>
		/// Recreates an empty list when the field is null (for example after Dispose), so after
		/// Dispose this reads 0 instead of throwing. Most group methods rely on this count being
		/// EndPointCount + 1.
		/// </summary>
		[XmlIgnore]
		public int UnicastGroupCount {
			get {
				if (unicastGroups is null) {
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, $"{className}::{nameof(UnicastGroupCount)}.get unicastGroups == null");
					unicastGroups = new List<List<NetworkDeviceEndPoint>>();
				}
				return unicastGroups.Count;
			}
		}
		/// <summary>
		/// Returns the live internal list, not a copy, so edits made through it skip EndPointLock
		/// and the socket bookkeeping.
		/// </summary>
		[XmlIgnore]
		public List<List<NetworkDeviceEndPoint>> UnicastGroups {
			get {
				if (unicastGroups is null) {
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, $"{className}::{nameof(UnicastGroupCount)}.get unicastGroups == null");
					unicastGroups = new List<List<NetworkDeviceEndPoint>>();
				}
				return unicastGroups;
			}
		}
		/// <summary>
		/// When non-empty in broadcast mode, send uses this list in place of group 0. The getter
		/// returns the internal list itself.
		/// </summary>
		[XmlIgnore]
		public List<NetworkDeviceEndPoint> ArbitraryGroup {
			get {
				lock (EndPointLock) {
					return arbitraryGroup;
				}
			}
			// Copies value into the internal list instead of keeping the caller's list, so later
			// edits to value have no effect. Only a change of null-ness, of count or of any
			// element's reference counts as a change.
			set {
				string endpoints = string.Empty;
				bool changed = false;
				lock (EndPointLock) {
					// Setting null clears the group. A non-null group is later replaced by
					// clearing and refilling the same list instance, so anyone holding the old
					// reference sees the new contents.
					if (arbitraryGroup != null && value == null) {
						changed = true;
						arbitraryGroup = value;
					} else if (arbitraryGroup == null && value != null) {
						changed = true;
						arbitraryGroup = new List<NetworkDeviceEndPoint>();
						arbitraryGroup.AddRange(value.ToArray());
					} else if (arbitraryGroup == null && value == null) {
						return;
					} else if (arbitraryGroup.Count != value.Count) {
						changed = true;
						arbitraryGroup.Clear();
						arbitraryGroup.AddRange(value.ToArray());
					} else {
						// Compares by reference, not by address, so an equal but newly built
						// endpoint at the same position still counts as a change.
						for (int iEndpoint = 0; iEndpoint < arbitraryGroup.Count; iEndpoint++) {
							if (!ReferenceEquals(arbitraryGroup[iEndpoint], value[iEndpoint])) {
								changed = true;
								arbitraryGroup.Clear();
								arbitraryGroup.AddRange(value.ToArray());
								break;
							}
						}
					}



					// Builds a comma-joined endpoint list for the trace while still under the
					// lock.
					if (changed) {
						if (arbitraryGroup != null) {
							foreach (NetworkDeviceEndPoint ep in arbitraryGroup) {
								endpoints += ep.ToString() + ",";
							}

							if (!string.IsNullOrEmpty(endpoints)) {
								// Drops the trailing comma, e.g. "A,B," becomes "A,B".
								endpoints = endpoints.Substring(0, endpoints.Length - 1);
							}
						}
					}
				}

				// Tracing and notification run outside the lock. An empty list is logged as
				// disabled, the same as null.
				if (changed) {
					if (this.arbitraryGroup != null &&
						this.arbitraryGroup.Count > 0) {
						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Unicast_TRACE_FILTER, $"{className}::{nameof(ArbitraryGroup)}.set: enabled: {endpoints}");
					} else {
						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.Unicast_TRACE_FILTER, $"{className}::{nameof(ArbitraryGroup)}.set: disabled: <empty>");
					}
					OnPropertyChanged(nameof(ArbitraryGroup));
				}
			}
		}

		/// <summary>
		/// Null and empty both mean that broadcast sends fall back to group 0.
		/// </summary>
		private List<NetworkDeviceEndPoint> arbitraryGroup = null;

		/// <summary>
		/// Used only inside send under EndPointLock, so one instance times every broadcast socket
		/// write.
		/// </summary>
		private Stopwatch stopwatch = null;

		/// <summary>
		/// Set when UpdateUnicastGroups is called while the stream is not stopped.
		/// OnPropertyChanged clears it and replays the stored copy.
		/// </summary>
		private bool updatePending;
		/// <summary>
		/// Deep copy of the requested groups, so later edits to the caller's dictionary do not
		/// affect the replayed update.
		/// </summary>
		private Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>> unicastGroupCopy;

		/// <summary>
		/// Limits the "no bytes sent" warning to one trace. OpenConnection and changes to
		/// MulticastEndPoints or BroadcastEnabled re-arm it.
		/// </summary>
		private bool suppressNoBytesSentWarning;

		private bool unicastGroupsEnabled;
		/// <summary>
		/// Slot 0 is the broadcast group and slot i+1 belongs to multicast endpoint i.
		/// </summary>
		private List<List<NetworkDeviceEndPoint>> unicastGroups;
		/// <summary>
		/// Holds at most one socket per endpoint string across all groups, so a device in several
		/// groups shares a socket.
		/// </summary>
		private List<INetworkStreamInterfaceDevice> unicastSockets;

		public UnicastGroupStreamDevice() {
			var innerClassName = @"::UnicastGroupStreamDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
		}

		/// <summary>
		/// With groups disabled, this defers to the base. Otherwise it reconnects only the matching
		/// unicast socket, and only while the device itself is connected.
		/// </summary>
		public override void OpenEndPointConnection(NetworkDeviceEndPoint endPoint) {
			var innerClassName = @"::OpenEndPointConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (!UnicastGroupsEnabled) {
				base.OpenEndPointConnection(endPoint);
				return;
			}

			if (NotConnected) {
				return;
			}

			lock (EndPointLock) {
				foreach (INetworkStreamInterfaceDevice socket in unicastSockets) {
					try {
						// Endpoints are matched by their string form, not by reference. The loop
						// stops at the first match.
						if (socket.RemoteEndPoint.ToString() == endPoint.ToString()) {
							if (socket.NotConnected) {
								Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName + @": " + endPoint.ToString());
								((ICommunicationsDevice)socket).Connect();
							}
							break;
						}
					} catch (Exception ex) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": " + ex.Message);
						socket.Close(ex.Message);
					}
				}
			}
		}
		/// <summary>
		/// Mirror of OpenEndPointConnection: it closes the matching unicast socket if that socket
		/// is connected. Here errors are only traced and do not close anything.
		/// </summary>
		public override void CloseEndPointConnection(NetworkDeviceEndPoint endPoint, string reason) {
			var innerClassName = @"::CloseEndPointConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (!UnicastGroupsEnabled) {
				base.CloseEndPointConnection(endPoint, reason);
				return;
			}

			if (NotConnected) {
				return;
			}
			lock (EndPointLock) {
				foreach (INetworkStreamInterfaceDevice socket in unicastSockets) {
					try {
						if (socket.RemoteEndPoint.ToString() == endPoint.ToString()) {
							if (!socket.NotConnected) {
								Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName + @": " + endPoint.ToString());
								socket.Close(reason);
							}
							break;
						}
					} catch (Exception ex) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": " + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Pauses a playing stream around the base add so that send never sees the endpoint list
		/// and the group list out of step.
		/// </summary>
		public override int AddEndPoint(MulticastEndPoint endPoint) {
			var innerClassName = @"::AddEndPoint";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			bool resume = false;
			// Paused and Stopped streams are left as they are, and resume is called only if this
			// method paused the stream.
			if (AudioStreamState != AudioStateType.Stopped && AudioStreamState != AudioStateType.Paused) {
				resume = true;
				Pause();
			}
			#region base.AddEndPoint(endPoint)
			// If the base add throws, the exception is traced and this preset value is returned in
			// place of an index.
			int index = 11;
			try {
				index = base.AddEndPoint(endPoint);
				// Pads the list to EndPointCount + 1 groups, e.g. 3 endpoints give 4 groups: slot
				// 0 plus one per endpoint.
				while (unicastGroups.Count <= EndPointCount) {
					unicastGroups.Add(new List<NetworkDeviceEndPoint>());
				}
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.SETTINGS_TRACE_FILTER, className + innerClassName + @": " + ex.Message);
			}
			#endregion
			if (resume) { Resume(); }
			return index;
		}
		/// <summary>
		/// Finds the multicast endpoint by address and port and adds the device to its group. If it
		/// is missing, it appends the endpoint first.
		/// </summary>
		public void AddEndPoint(MulticastEndPoint endPoint, NetworkDeviceEndPoint deviceEndPoint) {
			var innerClassName = @"::AddDeviceToUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			int index = 0;

			foreach (MulticastEndPoint ep in this.MulticastEndPoints) {
				if (ep.AddressString == endPoint.AddressString && ep.Port == endPoint.Port) {
					this.AddDeviceToUnicastGroup(index, deviceEndPoint);
					return;
				}
				index++;
			}
			// After the loop, index equals the number of existing endpoints, so this targets the
			// right group only if the new endpoint lands last.
			this.AddEndPoint(endPoint);
			this.AddDeviceToUnicastGroup(index, deviceEndPoint);
		}
		/// <summary>
		/// Calls the single-device overload for each device, so each one may look up or add the
		/// multicast endpoint again.
		/// </summary>
		public void AddEndPoint(MulticastEndPoint endPoint, List<NetworkDeviceEndPoint> deviceEndPoints) {
			var innerClassName = @"::AddDeviceToUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			foreach (NetworkDeviceEndPoint deviceEndPoint in deviceEndPoints) {
				this.AddEndPoint(endPoint, deviceEndPoint);
			}
		}

		/// <summary>
		/// Adds to group 0, the broadcast group. Duplicates are detected by string form and
		/// skipped, and a copy of the endpoint is stored.
		/// </summary>
		public void AddDeviceToUnicastGroup(NetworkDeviceEndPoint deviceEndPoint) {
			var innerClassName = @"::AddDeviceToUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			int startIndex = 0;
			bool add = true;
			// The duplicate scan runs outside EndPointLock; only the add takes the lock.
			foreach (NetworkDeviceEndPoint endPoint in unicastGroups[startIndex]) {
				if (deviceEndPoint.ToString() == endPoint.ToString()) {
					add = false;
					break;
				}
			}
			if (add) {
				lock (EndPointLock) {
					this.unicastGroups[startIndex].Add(new NetworkDeviceEndPoint(deviceEndPoint.Address, deviceEndPoint.Port));
				}
				// Creates a socket for any endpoint in group 0 that does not already have one.
				updateUnicastSockets(startIndex);
			}
		}
		/// <summary>
		/// groupIndex counts multicast endpoints from zero and is shifted by one to skip the
		/// broadcast slot.
		/// </summary>
		public void AddDeviceToUnicastGroup(int groupIndex, NetworkDeviceEndPoint deviceEndPoint) {
			var innerClassName = @"::AddDeviceToUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			// With 4 groups (3 endpoints), valid indexes are 0–2, and index 3 throws because 3 >=
			// 4 - 1.
			if (groupIndex >= (this.UnicastGroupCount - 1)) {
				throw new IndexOutOfRangeException("groupIndex >= UnicastGroupCount - 1");
			} else if (groupIndex < 0) {
				throw new IndexOutOfRangeException("groupIndex < 0");
			}
			groupIndex++;
			bool add = true;
			lock (EndPointLock) {
				foreach (NetworkDeviceEndPoint endPoint in unicastGroups[groupIndex]) {
					if (deviceEndPoint.ToString() == endPoint.ToString()) {
						add = false;
						break;
					}
				}
				if (add) {
					this.unicastGroups[groupIndex].Add(new NetworkDeviceEndPoint(deviceEndPoint.Address, deviceEndPoint.Port));
					// Runs while EndPointLock is still held; the lock is re-entrant, so
					// updateUnicastSockets can take it again.
					updateUnicastSockets(groupIndex);
				}
			}
		}
		/// <summary>
		/// Calls the single-device overload for each device, so each one is range-checked and
		/// de-duplicated on its own.
		/// </summary>
		public void AddDeviceToUnicastGroup(int groupIndex, List<NetworkDeviceEndPoint> deviceEndPoints) {
			var innerClassName = @"::AddDeviceToUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			foreach (NetworkDeviceEndPoint deviceEndPoint in deviceEndPoints) {
				this.AddDeviceToUnicastGroup(groupIndex, deviceEndPoint);
			}
		}

		/// <summary>
		/// Keeps slot i+1 aligned with endpoint i by inserting an empty group after the base
		/// insert.
		/// </summary>
		public override void InsertEndPoint(int index, MulticastEndPoint endPoint) {
			var innerClassName = @"::InsertEndPoint";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			bool resume = false;
			if (AudioStreamState != AudioStateType.Stopped && AudioStreamState != AudioStateType.Paused) {
				resume = true;
				this.Pause();
			}

			base.InsertEndPoint(index, endPoint);
			lock (EndPointLock) {
				// For example, groups [g0,gA,gB] with an insert at 1 become [g0,gA,new,gB]. An
				// index past the end skips the insert, and padding adds the group instead.
				if (index + 1 <= this.UnicastGroupCount) {
					unicastGroups.Insert(index + 1, new List<NetworkDeviceEndPoint>());
				}
				while (unicastGroups.Count <= EndPointCount) {
					unicastGroups.Add(new List<NetworkDeviceEndPoint>());
				}
			}
			if (resume) { this.Resume(); }
		}
		/// <summary>
		/// Empties the endpoint's group before removing it, so sockets whose endpoints then appear
		/// in no group are disposed. Out-of-range indexes return early, before any pause.
		/// </summary>
		public override void RemoveEndPoint(int index) {
			var innerClassName = @"::RemoveEndPoint";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (this.EndPointCount <= 0) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": EndPointCount <= 0");
				return;
			}
			if (index >= this.EndPointCount) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": index >= EndPointCount");
				return;
			}
			bool resume = false;
			if (AudioStreamState != AudioStateType.Stopped && AudioStreamState != AudioStateType.Paused) {
				resume = true;
				this.Pause();
			}
			// If no group slot exists for the index, the group cleanup is skipped, but the base
			// removal still runs.
			if (index >= (this.UnicastGroupCount - 1)) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": index (" + index.ToString() + ") >= this.UnicastGroupCount (" + this.UnicastGroupCount.ToString() + ")");
			} else {
				// Each endpoint of every group is passed in, but only endpoints present in group
				// index+1 are removed. ToArray snapshots each list because the call can change it.
				foreach (List<NetworkDeviceEndPoint> endpoints in this.unicastGroups) {
					foreach (NetworkDeviceEndPoint endpoint in endpoints.ToArray()) {
						this.RemoveDeviceFromUnicastGroup(index, endpoint);
					}
				}
				lock (EndPointLock) {
					// Removes the now-empty group so later groups shift down with their endpoints.
					this.unicastGroups.RemoveAt(index + 1);
				}
			}
			// The base removal runs after the group removal, so both lists shrink at the same
			// position.
			base.RemoveEndPoint(index);
			if (resume) { this.Resume(); }
		}
		/// <summary>
		/// Finds the endpoint's position by address and port and removes it through the index
		/// overload.
		/// </summary>
		public override void RemoveEndPoint(NetworkDeviceEndPoint endPoint) {
			var innerClassName = @"::RemoveEndPoint";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (this.EndPointCount <= 0) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": EndPointCount <= 0");
				return;
			}
			int index = 0;
			foreach (MulticastEndPoint ep in MulticastEndPoints) {
				if (ep.AddressString == endPoint.AddressString && ep.Port == endPoint.Port) {
					this.RemoveEndPoint(index);
					return;
				}
				index++;
			}

			// Reached only when nothing matched; index then equals the number of multicast
			// endpoints.
			if (index >= this.EndPointCount) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": index >= EndPointCount");
				return;
			}

			this.RemoveEndPoint(index);
		}

		/// <summary>
		/// Removes a device from group 0. If no group lists the device any more, its socket is
		/// disposed and dropped.
		/// </summary>
		public void RemoveDeviceFromUnicastGroup(NetworkDeviceEndPoint deviceEndPoint) {
			var innerClassName = @"::RemoveDeviceFromUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			int startIndex = 0;
			bool remove = false;
			foreach (NetworkDeviceEndPoint endPoint in unicastGroups[startIndex]) {
				if (deviceEndPoint.ToString() == endPoint.ToString()) {
					remove = true;
					break;
				}
			}
			if (remove) {
				for (int iEndpoint = 0; iEndpoint < unicastGroups[startIndex].Count; iEndpoint++) {
					if (unicastGroups[startIndex][iEndpoint].AddressString == deviceEndPoint.AddressString &&
						unicastGroups[startIndex][iEndpoint].Port == deviceEndPoint.Port) {
						lock (EndPointLock) {
							unicastGroups[startIndex].RemoveAt(iEndpoint);
						}
						break;
					}
				}
				// Reuses the flag to mean "listed in no group". The inner break leaves only the
				// inner loop, and any hit keeps the flag false.
				remove = true;
				foreach (List<NetworkDeviceEndPoint> endpoints in unicastGroups) {
					foreach (NetworkDeviceEndPoint endpoint in endpoints) {
						if (endpoint.AddressString == deviceEndPoint.AddressString &&
							endpoint.Port == deviceEndPoint.Port) {
							remove = false;
							break;
						}
					}
				}
				// The shared socket is disposed only when this was the device's last group
				// membership.
				if (remove) {
					lock (this.EndPointLock) {
						for (int iSocket = 0; iSocket < unicastSockets.Count; iSocket++) {
							if (unicastSockets[iSocket].RemoteEndPoint.ToString() == deviceEndPoint.ToString()) {
								unicastSockets[iSocket].Dispose();
								unicastSockets.RemoveAt(iSocket);
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// With broadcastGroup false, groupIndex is a multicast endpoint index shifted past slot 0.
		/// With true, it addresses the group list directly, so 0 means the broadcast group.
		/// </summary>
		public void RemoveDeviceFromUnicastGroup(int groupIndex, NetworkDeviceEndPoint deviceEndPoint, bool broadcastGroup = false) {
			var innerClassName = @"::RemoveDeviceFromUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			// The range check runs before the shift, so in broadcast mode the last slot cannot be
			// reached.
			if (groupIndex >= (this.UnicastGroupCount - 1)) {
				throw new IndexOutOfRangeException("groupIndex >= UnicastGroupCount - 1");
			} else if (groupIndex < 0) {
				throw new IndexOutOfRangeException("groupIndex < 0");
			}
			// Removal and socket cleanup below follow the same steps as the group-0 overload.
			if (broadcastGroup == false) {
				groupIndex++;
			}
			bool remove = false;
			foreach (NetworkDeviceEndPoint endPoint in unicastGroups[groupIndex]) {
				if (deviceEndPoint.ToString() == endPoint.ToString()) {
					remove = true;
					break;
				}
			}
			if (remove) {
				for (int iEndpoint = 0; iEndpoint < unicastGroups[groupIndex].Count; iEndpoint++) {
					if (unicastGroups[groupIndex][iEndpoint].AddressString == deviceEndPoint.AddressString &&
						unicastGroups[groupIndex][iEndpoint].Port == deviceEndPoint.Port) {
						lock (EndPointLock) {
							unicastGroups[groupIndex].RemoveAt(iEndpoint);
						}
						break;
					}
				}
				remove = true;
				foreach (List<NetworkDeviceEndPoint> endpoints in unicastGroups) {
					foreach (NetworkDeviceEndPoint endpoint in endpoints) {
						if (endpoint.AddressString == deviceEndPoint.AddressString &&
							endpoint.Port == deviceEndPoint.Port) {
							remove = false;
							break;
						}
					}
				}
				if (remove) {
					lock (EndPointLock) {
						for (int iSocket = 0; iSocket < unicastSockets.Count; iSocket++) {
							if (unicastSockets[iSocket].RemoteEndPoint.ToString() == deviceEndPoint.ToString()) {
								unicastSockets[iSocket].Dispose();
								unicastSockets.RemoveAt(iSocket);
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Finds the multicast endpoint's position by address and port. If none matches, it only
		/// traces a warning.
		/// </summary>
		public void RemoveDeviceFromUnicastGroup(MulticastEndPoint groupEndPoint, NetworkDeviceEndPoint deviceEndPoint) {
			var methodClassName = @"::RemoveDeviceFromUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);
			int startIndex = 0;
			foreach (MulticastEndPoint ep in MulticastEndPoints) {
				if (ep.AddressString == groupEndPoint.AddressString && ep.Port == groupEndPoint.Port) {
					RemoveDeviceFromUnicastGroup(startIndex, deviceEndPoint);
					return;
				}
				startIndex++;
			}
			Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Unicast_TRACE_FILTER, className + methodClassName + @": group does not exist");
		}

		/// <summary>
		/// Pauses a playing stream around the base change and resumes it afterwards. The unicast
		/// groups are left as they are.
		/// </summary>
		public override void SetEndPointIpAddress(int index, string value) {
			var methodClassName = @"::SetEndPointIpAddress";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			bool resume = false;
			if (AudioStreamState != AudioStateType.Stopped && AudioStreamState != AudioStateType.Paused) {
				resume = true;
				this.Pause();
			}

			base.SetEndPointIpAddress(index, value);

			if (resume) { this.Resume(); }
		}
		/// <summary>
		/// Same pause and resume wrapper as SetEndPointIpAddress.
		/// </summary>
		public override void SetEndPointPort(int index, int value) {
			var methodClassName = @"::SetEndPointPort";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			bool resume = false;
			if (AudioStreamState != AudioStateType.Stopped && AudioStreamState != AudioStateType.Paused) {
				resume = true;
				this.Pause();
			}

			base.SetEndPointPort(index, value);
			if (resume) { this.Resume(); }
		}

		/// <summary>
		/// Replaces every group and socket. Keys must arrive as the remote endpoint first, then
		/// each multicast endpoint in list order, because addUnicastGroup checks each key against
		/// the next expected slot.
		/// </summary>
		public void UpdateUnicastGroups(Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>> unicastGroupList) {
			var methodClassName = @"::UpdateUnicastGroups";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			// Any state other than Stopped, Paused included, defers the update until
			// AudioStreamState next changes.
			if (this.AudioStreamState != AudioIo.AudioStateType.Stopped) {
				updatePending = true;
				// Copies keys and endpoints into new objects, so the stored request does not
				// depend on the caller's objects.
				unicastGroupCopy = new Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>>();
				foreach (var unicastGroup in unicastGroupList) {
					NetworkDeviceEndPoint multicastEndpoint = new NetworkDeviceEndPoint(unicastGroup.Key.Address, unicastGroup.Key.Port);
					List<NetworkDeviceEndPoint> unicastGroupEndpoints = new List<NetworkDeviceEndPoint>();
					foreach (var endpoint in unicastGroup.Value) {
						var ep = new NetworkDeviceEndPoint(endpoint.Address, endpoint.Port);
						unicastGroupEndpoints.Add(ep);
					}
					this.unicastGroupCopy.Add(multicastEndpoint, unicastGroupEndpoints);
				}
			} else {
				// Captured before Close, so the connection can be restored afterwards.
				bool connected = !this.NotConnected;
				if (this.UnicastGroupsEnabled) {
					this.Close("update multicast list");
				}

				// Disposes all sockets before the groups are rebuilt, so each endpoint gets a new
				// socket.
				this.clearUnicastGroups();

				foreach (var unicastGroup in unicastGroupList) {
					addUnicastGroup(unicastGroup.Key, unicastGroup.Value);
				}
				// Reconnecting goes through OpenConnection, which connects the new unicast
				// sockets.
				if (connected && this.UnicastGroupsEnabled) {
					this.Connect();
				}
			}
		}
		/// <summary>
		/// Clears the groups and sockets together with the multicast list, so no group is left
		/// without its endpoint.
		/// </summary>
		public override void ClearMulticastList() {
			var methodClassName = @"::ClearMulticastList";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);
			base.ClearMulticastList();
			this.clearUnicastGroups();
		}

		/// <summary>
		/// Runs once. After the base dispose, the groups are cleared and the fields set to null;
		/// UnicastGroupCount and UnicastGroups later recreate an empty list.
		/// </summary>
		public override void Dispose() {
			var methodClassName = @"::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			if (this.Disposed) {
				return;
			}

			base.Dispose();

			this.clearUnicastGroups();
			this.unicastGroups = null;
			this.unicastSockets = null;
		}

		/// <summary>
		/// Chooses per-device unicast sends or the base send by the current value of
		/// UnicastGroupsEnabled.
		/// </summary>
		public override int Send(byte[] dataToSend, int dataLength) {
			var methodClassName = @"::Send";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);
			if (this.UnicastGroupsEnabled) {
				return send(dataToSend, dataLength);
			} else {
				return base.Send(dataToSend, dataLength);
			}

		}

		/// <summary>
		/// Reads the unicast flag before the base load. If either step throws, the error is traced
		/// and the rest of the load is skipped.
		/// </summary>
		public override void LoadOptionSettings() {
			var methodClassName = @"::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			try {
				this.UnicastGroupsEnabled = DataManager.Instance.SettingUnicastGroupsEnabled;
				base.LoadOptionSettings();
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.SETTINGS_TRACE_FILTER, className + methodClassName + ": Error loading option settings: " + ex.ToString());
				return;
			}
		}
		/// <summary>
		/// Writes the unicast flag before the base save. Errors are traced and not rethrown.
		/// </summary>
		public override void SaveOptionSettings() {
			var methodClassName = @"::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			try {
				DataManager.Instance.SettingUnicastGroupsEnabled = this.UnicastGroupsEnabled;
				base.SaveOptionSettings();
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.SETTINGS_TRACE_FILTER, className + methodClassName + ": Error loading option settings: " + ex.ToString());
				return;
			}
		}

		/// <summary>
		/// Builds a new device and calls only LoadMulticastList on it; none of this instance's
		/// groups, sockets or ArbitraryGroup are passed to it.
		/// </summary>
		public override IMulticastStreamDevice Clone() {
			var methodClassName = @"::Clone";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			UnicastGroupStreamDevice device = new UnicastGroupStreamDevice();
			device.LoadMulticastList();

			return device;
		}

		/// <summary>
		/// Resets all unicast state to empty and disabled before the base initialisation runs.
		/// </summary>
		protected override void InitializeProperties() {
			var innerClassName = @"::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			// unicast groups
			this.unicastGroupCopy = new Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>>();
			this.updatePending = false;
			// The setter fires trace and change notification only if the flag was true before.
			this.UnicastGroupsEnabled = false;
			this.unicastGroups = new List<List<NetworkDeviceEndPoint>>();
			this.unicastSockets = new List<INetworkStreamInterfaceDevice>();
			this.suppressNoBytesSentWarning = false;

			this.stopwatch = new Stopwatch();

			if (string.IsNullOrEmpty(this.DeviceDescription)) {
				this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

			base.InitializeProperties();
			// Set after the base call, so this value is the one left in place when the method
			// returns.
			ReadXmlEndElementName = className;
		}

		/// <summary>
		/// Rejects None and unknown protocols, re-arms the zero-byte warning, then connects the
		/// unicast sockets once the base connection is open.
		/// </summary>
		protected override void OpenConnection() {
			var innerClassName = @"::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (this.NetworkProtocol == NetworkProtocolType.None || this.NetworkProtocol == NetworkProtocolType.unknown) {
				throw new ArgumentException(@"Invalid NetworkProtocol: " + NetworkProtocol.ToString());
			}

			this.suppressNoBytesSentWarning = false;
			base.OpenConnection();
			updateUnicastGroupConnections();
		}
		/// <summary>
		/// Closes the unicast sockets before the base connection. Once disposed, it does nothing.
		/// </summary>
		protected override void CloseConnection(string reason) {
			var methodClassName = @"::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodClassName);

			if (Disposed) {
				return;
			}
			// socket
			closeUnicastGroupConnections();
			base.CloseConnection(reason);
		}

		/// <summary>
		/// Builds, for example, "Multicast,UnicastGroups,&lt;endpoint list&gt;" or
		/// "Broadcast,&lt;remote endpoint&gt;" when groups are disabled.
		/// </summary>
		protected override string GetAudioStreamProcessEndpointDescription() {
			var methodName = @"::GetAudioStreamProcessEndpointDescription";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + methodName);

			string unicastGroups = string.Empty;
			if (this.UnicastGroupsEnabled) {
				unicastGroups = @"UnicastGroups,";
			}
			if (this.BroadcastEnabled) {
				return @"Broadcast," + unicastGroups + RemoteEndPoint.ToString();
			} else {
				return @"Multicast," + unicastGroups + GetMulticastEndpointList();
			}
		}
		/// <summary>
		/// Re-arms the zero-byte warning when the targets change, then forwards the event to the
		/// base.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName) {
			var innerClassName = @"::OnPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			if (propertyName == @"MulticastEndPoints") {
				this.suppressNoBytesSentWarning = false;
			} else if (propertyName == @"BroadcastEnabled") {
				this.suppressNoBytesSentWarning = false;
			}
			base.OnPropertyChanged(propertyName);
			// Replays a deferred UpdateUnicastGroups. If the stream is still not stopped, the
			// replay just stores the request again and leaves it pending.
			if (propertyName == @"AudioStreamState") {
				if (updatePending) {
					updatePending = false;
					this.UpdateUnicastGroups(unicastGroupCopy);
				}
			}
		}

		/// <summary>
		/// Connects every unicast socket when groups are enabled, and closes them all otherwise. A
		/// socket that fails to connect is closed with the error message.
		/// </summary>
		private void updateUnicastGroupConnections() {
			var innerClassName = @"::updateUnicastGroupConnections";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			if (!this.UnicastGroupsEnabled) {
				// is connected, then disconnect
				closeUnicastGroupConnections();
				return;
			}

			lock (EndPointLock) {
				foreach (ICommunicationsDevice socket in this.unicastSockets) {
					try {
						socket.Connect();
					} catch (Exception ex) {
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": " + ex.Message);
						socket.Close(ex.Message);
					}
				}
			}
		}
		/// <summary>
		/// Closes every socket but keeps it in the list, so a later OpenConnection can connect it
		/// again. Errors are traced, and the loop goes on.
		/// </summary>
		private void closeUnicastGroupConnections() {
			var innerClassName = @"::closeUnicastGroupConnections";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);

			if (this.unicastSockets == null ||
				this.unicastSockets.Count <= 0) {
				return;
			}

			lock (this.EndPointLock) {
				foreach (ICommunicationsDevice unicastSocket in this.unicastSockets) {
					try {
						unicastSocket?.Close(@"Closing multicast stream.");
					} catch (Exception ex) {
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": " + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Accepts a group only if its key matches the next expected slot: the device's remote
		/// endpoint for slot 0, then EndPointList[n-1] for slot n. A mismatch is traced and
		/// skipped, and the next key is checked against the same slot.
		/// </summary>
		private void addUnicastGroup(NetworkDeviceEndPoint multicastEndpoint, List<NetworkDeviceEndPoint> unicastGroupEndpoints) {
			var innerClassName = @"::addUnicastGroup";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			lock (EndPointLock) {
				if (unicastGroups == null) {
					unicastGroups = new List<List<NetworkDeviceEndPoint>>();
				}

				if (unicastGroups.Count == 0) {
					if (RemoteIpAddress != multicastEndpoint.AddressString ||
						RemotePort != multicastEndpoint.Port) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": multicastEndpoint != " + RemoteEndPoint.ToString());
						return;
					}
				} else if (EndPointList[unicastGroups.Count - 1].AddressString != multicastEndpoint.AddressString ||
					EndPointList[unicastGroups.Count - 1].Port != multicastEndpoint.Port) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": multicastEndpoint != " + RemoteEndPoint.ToString());
					return;
				}

				// Stores a copy of the caller's list and creates sockets for its new endpoints.
				unicastGroups.Add(new List<NetworkDeviceEndPoint>(unicastGroupEndpoints));
				updateUnicastSockets(unicastGroups.Count - 1);
			}
		}

		/// <summary>
		/// Adds an RTP socket for each endpoint of the group that has no socket yet, matched by
		/// string form. The sockets are created here but not connected.
		/// </summary>
		private void updateUnicastSockets(int groupIndex) {
			var innerClassName = @"::updateUnicastSockets";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			lock (EndPointLock) {

				if (unicastSockets == null) {
					unicastSockets = new List<INetworkStreamInterfaceDevice>();
				}

				foreach (NetworkDeviceEndPoint unicastEndPoint in unicastGroups[groupIndex]) {
					bool create = true;
					foreach (var socket in unicastSockets) {
						if (socket.RemoteEndPoint.ToString() == unicastEndPoint.ToString()) {
							create = false;
							break;
						}
					}
					if (create) {
						// Each socket uses the device's MulticastAdapterIndex at the time it is
						// created.
						NetworkStreamInterfaceDevice socket = new NetworkStreamInterfaceDevice {
							RemoteIpAddress = unicastEndPoint.AddressString,
							RemotePort = unicastEndPoint.Port,
							NetworkProtocol = NetworkProtocolType.RTP,
							MulticastAdapterIndex = MulticastAdapterIndex
						};
						this.unicastSockets.Add(socket);
					}
				}
			}
		}
		/// <summary>
		/// Disposes sockets from the end so that RemoveAt does not shift the ones still to be
		/// visited, then empties the groups.
		/// </summary>
		private void clearUnicastGroups() {
			var innerClassName = @"::clearUnicastGroups";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			lock (EndPointLock) {
				if (unicastSockets != null &&
					unicastSockets.Count > 0) {
					for (int iSocket = this.unicastSockets.Count - 1; iSocket >= 0; iSocket--) {
						unicastSockets[iSocket].Dispose();
						unicastSockets.RemoveAt(iSocket);
					}
				}
				if (this.UnicastGroupCount > 0) {
					unicastGroups.Clear();
				}
			}
		}

		/// <summary>
		/// Returns the average bytes per successful socket write, or 0 when nothing was written. It
		/// throws if groups are disabled, and the whole send holds EndPointLock.
		/// </summary>
		private int send(byte[] dataToSend, int dataLength) {
			var innerClassName = @"::send";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_TRACE_FILTER, className + innerClassName);
			lock (EndPointLock) {
				if (!this.UnicastGroupsEnabled) {
					throw new System.InvalidOperationException(className + innerClassName + @": UnicastGroupsEnabled == false");
				}

				int sent = 0;
				int socketCount = 0;


				// In broadcast mode, the targets are ArbitraryGroup if it is non-empty, and group
				// 0 otherwise. With no groups at all, nothing is sent.
				if (this.BroadcastEnabled) {
					List<NetworkDeviceEndPoint> endpointList = null;
					if (this.ArbitraryGroup != null && this.ArbitraryGroup.Count > 0) {
						endpointList = ArbitraryGroup;
					} else if (unicastGroups != null && unicastGroups.Count > 0) {
						endpointList = unicastGroups[0];
					} else {
						return 0;
					}
					if (unicastGroups is null || unicastGroups.Count <= 0) {
						return 0;
					}
					// For each socket, the first matching target endpoint decides whether and how
					// it is written; a disconnected socket is skipped.
					foreach (INetworkStreamInterfaceDevice socket in unicastSockets) {

						foreach (NetworkDeviceEndPoint unicastEp in endpointList) {
							if (unicastEp.AddressString == socket.RemoteIpAddress &&
								unicastEp.Port == socket.RemotePort) {
								if (socket.NotConnected) {
									break;
								}
								try {
									stopwatch.Restart();
									sent += socket.Send(dataToSend, dataLength);
									var elapsed = stopwatch.ElapsedMilliseconds;
									// A write that takes over one second is traced and its socket
									// closed, but its bytes and count still add to the totals.
									if (elapsed > 1000) {
										Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + @": ep: " + unicastEp.ToString() + @" elapsed: " + elapsed.ToString());
										socket.Close("send elapsed: " + elapsed.ToString());
									}
									socketCount++;
								} catch (Exception ex) {
									socket.Close(@"send exception: " + ex.Message);
								}
								break;
							}
						}
					}
				} else {
					// In multicast mode, a socket is written once for each enabled endpoint whose
					// group lists it, so a device in two enabled groups receives the packet twice.
					foreach (INetworkStreamInterfaceDevice socket in unicastSockets) {
						for (int iEpList = 0; iEpList < this.EndPointCount; iEpList++) {
							if (this.EndPointList[iEpList].Enabled) {
								// Stops scanning endpoints for this socket once the index passes
								// the last group slot.
								if (unicastGroups is null || iEpList + 1 >= unicastGroups.Count) {
									break;
								}
								foreach (NetworkDeviceEndPoint unicastEp in unicastGroups[iEpList + 1]) {
									if (unicastEp.AddressString == socket.RemoteIpAddress &&
										unicastEp.Port == socket.RemotePort) {
										try {
											sent += socket.Send(dataToSend, dataLength);
											socketCount++;
										} catch (Exception ex) {
											socket.Close(@"send exception: " + ex.Message);
										}
										break;
									}
								}
							}
						}
					}
				}

				// Averages over the writes, e.g. three 1200-byte writes give 3600 / 3 = 1200.
				if (socketCount != 0) {
					sent /= socketCount;
				}

				// Traces the first zero-byte result only; the flag stays set until OpenConnection
				// or a target change re-arms it.
				if (sent <= 0 && !suppressNoBytesSentWarning) {
					this.suppressNoBytesSentWarning = true;
					var msg = @": No bytes sent during socket write";
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EXCEPTION_TRACE_FILTER, className + innerClassName + msg);
				}
				return sent;
			}
		}
	}
}
