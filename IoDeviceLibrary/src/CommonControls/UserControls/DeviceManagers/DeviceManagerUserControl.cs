/*
 * Base WinForms control that shows the devices of an IDeviceManager and reacts to its events.
 * Assigning DeviceManager detaches the old manager and every device in the current snapshot,
 * attaches the new manager, then rebuilds the view through HandleDeviceListChanged. Manager and
 * device events may arrive on any thread; each private handler reposts itself to the UI thread
 * with BeginInvoke, then passes the event to protected virtual hooks. The base hooks mostly just
 * trace, so subclasses supply the actual display. initializeProperties must run before a manager
 * is assigned, because subscribing uses the delegates it creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

namespace CommonControls.UserControls.DeviceManagers
{
	[ComVisible(false)]
	public partial class DeviceManagerUserControl : UserControlBase, IDeviceManagerUserControl
	{
		#region "Fields"

		private const String className = "DeviceManagerUserControl";

		/// <summary>
		/// Snapshot of the manager's device list taken at the last rebuild; it holds exactly the
		/// devices that carry the device handler, and it maps an event sender to an index. It is
		/// empty at construction and becomes null once the manager's devices are detached.
		/// </summary>
		protected ReadOnlyCollection<ICommunicationsDevice> deviceList;
		private IDeviceManager deviceManager;
		/// <summary>
		/// Delegates are created once and reused for +=, -= and for reposting through BeginInvoke.
		/// </summary>
		private RunWorkerCompletedEventHandler eventHandlerDiscoveryCompleted;
		private ProgressChangedEventHandler eventHandlerDiscoveryProgressChanged;
		protected PropertyChangedEventHandler EventHandlerPropertyChanged;
		private PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
		#endregion

		#region "Constructors"

		public DeviceManagerUserControl()
		{
			String methodName = "::DeviceManagerUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			// initializeProperties runs after the designer setup, so PanelMain exists before any
			// rebuild can touch it.
			InitializeComponent();

			initializeProperties();
		}

		#endregion

		#region "Properties"

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public IDeviceManager DeviceManager
		{
			get
			{
				return this.deviceManager;
			}
			set
			{
				// Reference comparison, so assigning the current manager again triggers no
				// rebuild; assigning null detaches everything and clears the view.
				if (this.deviceManager != value)
				{
					setDeviceManager(value);
				}
			}
		}

		#endregion

		#region "Methods"

		#region Virtual methods
		/// <summary>
		/// Turns a discovery response into a NetworkStreamInterfaceDevice for display only; the
		/// device is not added to the manager here, and the base overload it forwards to only
		/// traces.
		/// </summary>
		protected virtual void AddDeviceToControl(IDiscoveryResponse discoveryResponse)
		{
			String methodName = "::AddDeviceToControl(IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
			device.RemoteIpAddress = discoveryResponse.IpAddress;
			device.MacAddress = discoveryResponse.MacAddress;
			device.RemotePort = discoveryResponse.ControlPort;
			device.DeviceName = discoveryResponse.DeviceName;
			device.DeviceDescription = discoveryResponse.DeviceDescription;

			AddDeviceToControl(device);
		}
		/// <summary>
		/// Hook for subclasses to create the visual for one device; called once per device during
		/// each rebuild.
		/// </summary>
		protected virtual void AddDeviceToControl(ICommunicationsDevice device)
		{
			String methodName = "::AddDeviceToControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}

		/// <summary>
		/// Searches the manager's live list, not the snapshot, and removes by index; it returns
		/// silently when there is no manager, the device is null, or IndexOf gives -1.
		/// </summary>
		protected virtual void RemoveDevice(ICommunicationsDevice device)
		{
			String methodName = "::RemoveDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
			if ((this.DeviceManager == null) ||
				(device == null))
			{
				return;
			}

			Int32 index = this.DeviceManager.DeviceList.IndexOf(device);

			if (index < 0)
			{
				return;
			}

			this.DeviceManager.RemoveDevice(index);
		}

		/// <summary>
		/// The index is passed to the manager unchecked; any range handling is the manager's.
		/// </summary>
		protected virtual void SelectDevice(Int32 index)
		{
			String methodName = "::SelectDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (this.DeviceManager == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.METHODNAMEOUT, className + methodName + ": DeviceManager == null");
				return;
			}
			this.DeviceManager.SelectedDeviceIndex = index;
		}

		/// <summary>
		/// e carries the device's index in the snapshot (-1 when not found) and the changed
		/// property name.
		/// </summary>
		protected virtual void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
		{
			String methodName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}
		protected virtual void HandleDiscoveryCompleted()
		{
			String methodName = "::HandleDiscoveryCompleted";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}
		protected virtual void HandleDiscoveryProgressChanged()
		{
			String methodName = "::HandleDiscoveryProgressChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}
		/// <summary>
		/// A new manager is treated exactly like a new device list.
		/// </summary>
		protected virtual void HandleDeviceManagerChanged()
		{
			String methodName = "::HandleDeviceManagerChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			HandleDeviceListChanged();
		}
		protected virtual void HandleDeviceManagerPropertyChanged(String propertyName)
		{
			String methodName = "::HandleDeviceManagerPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			// A null sender is passed on; the dispatch below does not use it.
			HandleDeviceManagerPropertyChanged(null, propertyName);
		}
		/// <summary>
		/// Dispatch is by exact, case-sensitive name: "DeviceList" rebuilds, "SelectedDevice" and
		/// "State" call their hooks, and any other name, including an empty one, is ignored.
		/// </summary>
		protected virtual void HandleDeviceManagerPropertyChanged(Object sender, String propertyName)
		{
			String methodName = "::HandleDeviceManagerPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (propertyName == "DeviceList")
			{
				HandleDeviceListChanged();
				return;
			}
			if (propertyName == "SelectedDevice")
			{
				HandleSelectedDeviceChanged();
				return;
			}
			if (propertyName == "State")
			{
				HandleStateChanged();
				return;
			}
		}
		/// <summary>
		/// Both PanelMain and this control suspend layout so adding child controls does not
		/// relayout each time; each return path resumes both.
		/// </summary>
		protected virtual void HandleDeviceListChanged()
		{
			String methodName = "::HandleDeviceListChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			this.PanelMain.SuspendLayout();
			this.SuspendLayout();

			ClearControls();

			if (this.DeviceManager == null)
			{
				this.deviceList = null;
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.METHODNAMEOUT, className + methodName + ":DeviceManager == null");
				this.PanelMain.ResumeLayout();
				this.ResumeLayout();
				return;
			}

			// Unsubscribing the old snapshot first keeps each device at one subscription. Example:
			// old [A, B], new [B, C]; A and B are detached, B and C attached, so B fires the
			// handler once, not twice.
			if (this.deviceList != null)
			{
				foreach (ICommunicationsDevice oldDevice in this.deviceList)
				{
					UnsubscribeDeviceEvents(oldDevice);
				}
			}

			this.deviceList = this.DeviceManager.DeviceList;

			// Each listed device is subscribed again here. Devices from the previous snapshot
			// are unsubscribed above before the snapshot is replaced.
			foreach (ICommunicationsDevice device in this.deviceList)
			{
				AddDeviceToControl(device);
				SubscribeDeviceEvents(device);
			}

			// Selection is refreshed after the new device controls exist, so a subclass can mark
			// the selected one among them.
			HandleSelectedDeviceChanged();

			this.PanelMain.ResumeLayout();
			this.ResumeLayout();
		}
		protected virtual void HandleSelectedDeviceChanged()
		{
			String methodName = "::HandleSelectedDeviceChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}
		protected virtual void HandleStateChanged()
		{
			String methodName = "::HandleStateChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			// Searching and Waiting_For_Port show the wait cursor; every other state restores the
			// default. Each case compares first, so an unchanged cursor is not reassigned.
			switch (this.DeviceManager.State)
			{
				case DeviceManagerStateType.Searching:
					if (this.Cursor != Cursors.WaitCursor)
					{
						this.Cursor = Cursors.WaitCursor;
					}
					break;

				case DeviceManagerStateType.Waiting_For_Port:
					if (this.Cursor != Cursors.WaitCursor)
					{
						this.Cursor = Cursors.WaitCursor;
					}
					break;

				default:
					if (this.Cursor != Cursors.Default)
					{
						this.Cursor = Cursors.Default;
					}
					break;
			}
		}
		/// <summary>
		/// Hook for subclasses to remove per-device visuals; called at the start of every rebuild,
		/// even when the manager is null.
		/// </summary>
		protected virtual void ClearControls()
		{
			String methodName = "::ClearControls";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);
		}

		protected virtual void SubscribeDeviceManagerEvents(IDeviceManager value)
		{
			String methodName = "::SubscribeDeviceManagerEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (value != null)
			{
				value.ProgressCompleted += this.eventHandlerDiscoveryCompleted;
				value.ProgressChanged += this.eventHandlerDiscoveryProgressChanged;
				value.PropertyChanged += this.EventHandlerPropertyChanged;
			}
		}
		/// <summary>
		/// Devices in the snapshot are detached even when value is null, last to first, and the
		/// snapshot is set to null so the next rebuild does not detach them again.
		/// </summary>
		protected virtual void UnsubscribeDeviceManagerEvents(IDeviceManager value)
		{
			String methodName = "::UnsubscribeDeviceManagerEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (this.deviceList != null)
			{
				for (Int32 i = this.deviceList.Count - 1; i >= 0; i--)
				{
					UnsubscribeDeviceEvents(this.deviceList[i]);
				}
				this.deviceList = null;
			}

			if (value != null)
			{
				value.ProgressCompleted -= this.eventHandlerDiscoveryCompleted;
				value.ProgressChanged -= this.eventHandlerDiscoveryProgressChanged;
				value.PropertyChanged -= this.EventHandlerPropertyChanged;
			}
		}

		/// <summary>
		/// Null devices are skipped both here and when unsubscribing.
		/// </summary>
		protected virtual void SubscribeDeviceEvents(ICommunicationsDevice value)
		{
			String methodName = "::SubscribeDeviceEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (value != null)
			{
				value.PropertyChanged += this.eventHandlerDevicePropertyChanged;
			}
		}
		protected virtual void UnsubscribeDeviceEvents(ICommunicationsDevice value)
		{
			String methodName = "::UnsubscribeDeviceEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (value != null)
			{
				value.PropertyChanged -= this.eventHandlerDevicePropertyChanged;
			}
		}

		#endregion

		private void initializeProperties()
		{
			String methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			// An empty snapshot lets a rebuild or a sender lookup work before any manager is set.
			this.deviceList = new ReadOnlyCollection<ICommunicationsDevice>(
				new List<ICommunicationsDevice>());

			this.eventHandlerDiscoveryCompleted = new RunWorkerCompletedEventHandler(deviceManager_DiscoveryCompleted);
			this.eventHandlerDiscoveryProgressChanged = new ProgressChangedEventHandler(deviceManager_DiscoveryProgressChanged);
			this.eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_DevicePropertyChanged);

			this.EventHandlerPropertyChanged = new PropertyChangedEventHandler(deviceManager_PropertyChanged);
		}

		/// <summary>
		/// Detaches the current manager and its devices; the manager reference itself is kept.
		/// </summary>
		private void dispose()
		{
			String methodName = "::dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			UnsubscribeDeviceManagerEvents(this.DeviceManager);
		}

		/// <summary>
		/// The old manager is detached while the field still refers to it, the new one is attached,
		/// and only then is the view rebuilt from it.
		/// </summary>
		private void setDeviceManager(IDeviceManager value)
		{
			String methodName = "::setDeviceManager";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			UnsubscribeDeviceManagerEvents(this.deviceManager);

			this.deviceManager = value;

			SubscribeDeviceManagerEvents(this.deviceManager);

			HandleDeviceManagerChanged();
		}

		private void device_DevicePropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			String methodName = "::device_DevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			// On a non-UI thread the handler reposts itself with the same arguments and returns;
			// the posted call runs on the UI thread, where InvokeRequired is false. If BeginInvoke
			// throws, the error is traced and the event is dropped.
			if (this.InvokeRequired)
			{
				try
				{
					BeginInvoke(this.eventHandlerDevicePropertyChanged, sender, e);
				}
				catch (Exception ex)
				{
					String error = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, className + methodName + error);
				}
				return;
			}

			// Stays -1 when the snapshot is null, the sender is not an ICommunicationsDevice (the
			// as cast gives null), or the sender is not in the snapshot.
			Int32 index = -1;
			if (this.deviceList != null)
			{
				index = this.deviceList.IndexOf(sender as ICommunicationsDevice);
			}

			// Null event args are reported with an empty property name.
			String propertyName = String.Empty;
			if (e != null)
			{
				propertyName = e.PropertyName;
			}
			DevicePropertyChangedEventArgs args = new DevicePropertyChangedEventArgs(index, propertyName);

			HandleDevicePropertyChanged(args);
		}
		private void deviceManager_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			String methodName = "::deviceManager_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (this.InvokeRequired)
			{
				try
				{
					// Capture the arguements and pass them in.
					BeginInvoke(this.EventHandlerPropertyChanged, sender, e);
				}
				catch (Exception ex)
				{
					String error = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, className + methodName + error);
				}
				return;
			}

			// Null event args become an empty name, which the dispatch ignores.
			String propertyName = String.Empty;
			if (e != null)
			{
				propertyName = e.PropertyName;
			}

			HandleDeviceManagerPropertyChanged(sender, propertyName);
		}
		/// <summary>
		/// Runs on the UI thread after marshaling; the completion args are not passed to the hook.
		/// </summary>
		private void deviceManager_DiscoveryCompleted(Object sender, RunWorkerCompletedEventArgs e)
		{
			String methodName = "::deviceManager_DiscoveryCompleted";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (this.InvokeRequired)
			{
				try
				{
					// Capture the arguements and pass them in.
					BeginInvoke(this.eventHandlerDiscoveryCompleted, sender, e);
				}
				catch (Exception ex)
				{
					String error = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, className + methodName + error);
				}
				return;
			}

			HandleDiscoveryCompleted();
		}
		/// <summary>
		/// Same marshaling; the progress percentage and user state are not passed to the hook.
		/// </summary>
		private void deviceManager_DiscoveryProgressChanged(Object sender, ProgressChangedEventArgs e)
		{
			String methodName = "::deviceManager_DiscoveryProgressChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHODNAMEIN, className + methodName);

			if (this.InvokeRequired)
			{
				try
				{
					// Capture the arguements and pass them in.
					BeginInvoke(this.eventHandlerDiscoveryProgressChanged, sender, e);
				}
				catch (Exception ex)
				{
					String error = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, className + methodName + error);
				}
				return;
			}

			HandleDiscoveryProgressChanged();
		}

		#endregion

		#region Disposable pattern

		/// <summary>
		/// Designer components and the base control are disposed first, then dispose() detaches the
		/// manager and device handlers.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);

			dispose();
		}

		#endregion
	}
}
