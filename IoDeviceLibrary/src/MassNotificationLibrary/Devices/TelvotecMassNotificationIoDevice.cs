/*
 * Combines the TELVOTEC mass-notification handling inherited from the base class with a
 * Barionet-style I/O module on the same connection, and keeps a local copy of each port group's
 * values. Startup runs as a chain. A configuration reply, or a cleared data-acquisition fault,
 * queues an Iolist request. Its reply sizes the port arrays and queues either one IoValues query
 * or per-port get commands, and the replies fill the arrays before StartupComplete may become
 * true. Incoming bytes are split between TELVOTEC event reports, which go to the base parser, and
 * carriage-return terminated Barionet lines, whose state and io messages update the same arrays.
 * Outputs and relays are written by queuing set commands, with a pending-state array per group
 * that suppresses repeat requests.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol.Barix.Commands;
using IoDeviceLibrary.Protocol.Barix.Responses;
using Iolist = IoDeviceLibrary.Protocol.Barix.Commands.Iolist;
using IoValues = IoDeviceLibrary.Protocol.Barix.Commands.IoValues;

namespace MassNotificationLibrary.Devices {
	/// <summary>
	/// TelvotecMassNotificationIoDevice is a IoDevice that also has TELVOTEC based Mass Notification
	/// capabilities.  It is implemented in terms of a IoDevice and a
	/// TelvotecMassNotificationDevice.
    /// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TelvotecMassNotificationIoDevice : TelvotecMassNotificationDevice, ITelvotecMassNotificationIoDevice {
		/// <summary>
		/// Prefixes every trace message here, and InitializeProperties assigns it to
		/// ReadXmlEndElementName.
		/// </summary>
		public const string className = "TelvotecMassNotificationIoDevice";

		#region Fields and Properties
		/// <summary>
		/// Local gate for StartupComplete: the overriding setter drops any attempt to set true
		/// while this field is false, so every completion site assigns this field first and the
		/// property second. The Status setter clears it so that the I/O values must be read again.
		/// </summary>
		private bool startupComplete;
		/// <summary>
		/// Port group whose get reply ends a per-port startup read; processReceivedMessage records
		/// the last group it queued. NONE means no reply is awaited, and the Status setter only
		/// re-requests the I/O list while it is NONE.
		/// </summary>
		private BarionetIoDevice.IoTypes startupCompleteIoType;

		#region Read/Write Properties
		/// <summary>
		/// Filled from the version reply in processReceivedMessage; InitializeProperties sets it to
		/// an empty string.
		/// </summary>
		private string hardwareType;

		/// <summary>
		/// The hardware type reported by the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string HardwareType {
			get {
				return this.hardwareType;
			}
			set {
				// Raises PropertyChanged only on a real change, so repeated version replies with
				// the same hardware type raise no event.
				if(this.hardwareType != value) {
					this.hardwareType = value;
					this.OnPropertyChanged("HardwareType");
				}
			}
		}
		#endregion

		#region Read-only Properties
		#region Analog Inputs
		/// <summary>
		/// Reported analog input values, indexed by port number minus one; UpdateIo(int, int)
		/// writes entry io-501 for addresses from 501 up to 500 plus the count.
		/// </summary>
		private int[] analogInputs;

		/// <summary>
		/// The analog input port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<int> AnalogInputs {
			get {
				if(this.analogInputs == null) {
					return null;
				}

				// Array.AsReadOnly wraps the live array without copying it. A held collection
				// therefore sees later UpdateIo writes, but it no longer tracks the device once an
				// Initialize method replaces the array after a port count change.
				return Array.AsReadOnly(this.analogInputs);
			}
		}

		/// <summary>
		/// The number of analog input ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int AnalogInputCount {
			get {
				// Reports 0 instead of failing when the array is absent; after
				// InitializeProperties the arrays exist with length 0 until an io list reply
				// resizes them.
				if(this.analogInputs == null) {
					return 0;
				}

				return this.analogInputs.Length;
			}
		}
		#endregion		/* Analog Inputs */

		#region Digital Inputs
		/// <summary>
		/// Reported digital input states; UpdateIo(int, bool) maps addresses 201 to 200 plus the
		/// count onto indices 0 upward.
		/// </summary>
		private bool[] digitalInputs;

		/// <summary>
		/// The digital input port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<bool> DigitalInputs {
			get {
				if(this.digitalInputs == null) {
					return null;
				}

				return Array.AsReadOnly(this.digitalInputs);
			}
		}

		/// <summary>
		/// The number of digital input ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int DigitalInputCount {
			get {
				if(this.digitalInputs == null) {
					return 0;
				}

				return this.digitalInputs.Length;
			}
		}
		#endregion		/* Digital Inputs */

		#region Analog Outputs
		/// <summary>
		/// Sized by InitializeAnalogOutputs. Its length is reported as AnalogOutputCount, and it
		/// also decides whether UpdateIo(int, int) logs addresses between the analog inputs and
		/// 600.
		/// </summary>
		private int[] analogOutputs;

		/// <summary>
		/// The analog output port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<int> AnalogOutputs {
			get {
				if(this.analogOutputs == null) {
					return null;
				}

				return Array.AsReadOnly(this.analogOutputs);
			}
		}

		/// <summary>
		/// The number of analog output ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int AnalogOutputCount {
			get {
				if(this.analogOutputs == null) {
					return 0;
				}

				return this.analogOutputs.Length;
			}
		}
		#endregion		/* Analog Outputs */

		#region Digital Outputs
		/// <summary>
		/// Last states reported by the device, written by UpdateIo for addresses 101 upward at
		/// index io-101.
		/// </summary>
		private bool[] digitalOutputs;
		/// <summary>
		/// Last state queued by SetDigitalOutput for each output, before any reply confirms it. A
		/// repeated request is dropped only when both the reported state and this pending state
		/// already match it; CloseConnection resets every entry to false.
		/// </summary>
		private bool[] digitalOutputsPendingState;
		
		/// <summary>
		/// The digital output port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<bool> DigitalOutputs {
			get {
				if(this.digitalOutputs == null) {
					return null;
				}

				return Array.AsReadOnly(this.digitalOutputs);
			}
		}

		/// <summary>
		/// The number of digital output ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int DigitalOutputCount {
			get {
				if(this.digitalOutputs == null) {
					return 0;
				}

				return this.digitalOutputs.Length;
			}
		}
		#endregion		/* Digital Outputs */
		
		#region IR Outputs
		/// <summary>
		/// IR output values sized from the io list; its length feeds IrOutputCount and the count
		/// check on iovalues replies.
		/// </summary>
		private int[] irOutputs;

		/// <summary>
		/// The IR output port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<int> IrOutputs {
			get {
				if(this.irOutputs == null) {
					return null;
				}

				return Array.AsReadOnly(this.irOutputs);
			}
		}

		/// <summary>
		/// The number of IR output ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int IrOutputCount {
			get {
				if(this.irOutputs == null) {
					return 0;
				}

				return this.irOutputs.Length;
			}
		}
		#endregion		/* IR Outputs */

		#region Relays
		/// <summary>
		/// Reported relay states. Unlike the other groups, relays use addresses 1 to RelayCount
		/// directly, so UpdateIo stores address n at index n-1.
		/// </summary>
		private bool[] relays;
		/// <summary>
		/// Relay counterpart of digitalOutputsPendingState, used by SetRelay and cleared by
		/// CloseConnection.
		/// </summary>
		private bool[] relaysPendingState;
		
		/// <summary>
		/// The relay port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<bool> Relays {
			get {
				if(this.relays == null) {
					return null;
				}

				return Array.AsReadOnly(this.relays);
			}
		}

		/// <summary>
		/// The number of relay ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int RelayCount {
			get {
				if(this.relays == null) {
					return 0;
				}

				return this.relays.Length;
			}
		}
		#endregion		/* Relays */

		#region Temperature Sensors
		/// <summary>
		/// Temperature readings, written by UpdateIo(int, int) for addresses 601 to 600 plus the
		/// count, at index io-601.
		/// </summary>
		private int[] temperatureSensors;

		/// <summary>
		/// The temperature sensor port values of the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public ReadOnlyCollection<int> TemperatureSensors {
			get {
				if(this.temperatureSensors == null) {
					return null;
				}

				return Array.AsReadOnly(this.temperatureSensors);
			}
		}

		/// <summary>
		/// The number of temperature sensor ports on the I/O device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int TemperatureSensorCount {
			get {
				if(this.temperatureSensors == null) {
					return 0;
				}

				return this.temperatureSensors.Length;
			}
		}
		#endregion		/* Temperature Sensors */
		#endregion		/* Read-only Properties */

		#region Original Properties
		/// <summary>
		/// This property is true if the device is running.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool StartupComplete {
			get { 
				return base.StartupComplete;
			}
			protected set {
				// While the I/O startup is still pending, a transition to true is ignored.
				if(value && !this.startupComplete) {
					// ignore value
				}
				else {
					// Reached for false, or for true once the field is already true. The field is
					// rewritten as well, so that a false value re-arms the gate.
					this.startupComplete = value;
					base.StartupComplete = value;
				}
			}
		}
		
		/// <summary>
		/// This is the status of the Telvotec device.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override MassNotificationLibrary.Protocol.Telvotec.StatusType Status {
			get {
				return base.Status;
			}
			protected set {
				// A null status clears the base value without the fault-recovery check, because
				// that check reads DeviceFaults from both the old and the new status.
				if(value == null) {
					base.Status = value;
				}
				else {
					// Compares the previous status with the incoming one. The branch below fires
					// only on the edge where the data-acquisition module fault was set and is now
					// clear.
					bool startupFaulted = false;
					if(base.Status != null) {
						startupFaulted = base.Status.DeviceFaults.DataAcquisitionModule;
					}
					if(startupFaulted && !value.DeviceFaults.DataAcquisitionModule && this.startupCompleteIoType == BarionetIoDevice.IoTypes.NONE) {
						// Get the I/O device information
						if(	
							((this.Major >= 1 && this.Minor >= 5 && this.Build >= 1) || 
								(this.Major >= 1 && this.Minor >= 6) || 
								(this.Major > 1)) && 
							this.InterfacePortConnected) {
							// The version gate passes, for example, 1.5.1, 1.6.0 and 2.0.0, but
							// not 1.5.0 or 1.4.9, and the interface port must also be connected.
							// Clearing the gate first makes later true assignments to
							// StartupComplete wait for the fresh I/O read that this Iolist starts.
							this.startupComplete = false;
							Debugging.TRACE_EVENT(TraceEventType.Information, 8, "TelvotecMassNotificationIoDevice::Status.set: requesting IoList");
							Iolist iolist = new Iolist();
							this.AddCommandToTransmitQueue(iolist);
						}
					}

					// Stored only after the check, so that base.Status still holds the previous
					// value while the two are compared.
					base.Status = value;
				}
			}
		}
		#endregion


		#endregion

		#region Constructors
		/// <summary>
		/// This is the default constructor for the TelvotecMassNotificationIoDevice.
		/// </summary>
		public TelvotecMassNotificationIoDevice() {
			// Only traces; all defaults come from the InitializeProperties override.
			string headerMsg = "::TelvotecMassNotificationIoDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
		}
		#endregion

		#region Methods
		/// <summary>
		/// This method writes a discrete value to a Barionet digital output port.	
		/// </summary>
		/// <param name="outputNumber">The Barionet digital output port number to be written.</param>
		/// <param name="value">The discrete value to write to the specified Barionet digital output port.</param>
		public virtual void SetDigitalOutput(int outputNumber, bool value) {
			string headerMsg = "::SetDigitalOutput";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg);
			// Port numbers are 1-based, so valid values run from 1 to DigitalOutputCount; while no
			// outputs are known every call throws.
			if(outputNumber <= 0 || outputNumber > this.DigitalOutputCount) {
				throw new System.IndexOutOfRangeException(TelvotecMassNotificationIoDevice.className + headerMsg + ": " + outputNumber.ToString());
			}
			// Skips only when both the reported and the pending state already equal the request.
			// Example: output 2 is reported false and pending false, and true is requested, so a
			// command is queued and pending becomes true. Asking for true again still queues while
			// the report says false, and asking for false queues because pending is true.
			if(this.DigitalOutputs[outputNumber-1] == value && this.digitalOutputsPendingState[outputNumber-1] == value) {
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + this.EndpointDescription + ": ignoring");
				return;
			}

            AddCommandToTransmitQueue(new SetDigitalOutput(outputNumber, value));
			// Recorded after queuing, so the pending state reflects the last request rather than
			// the device.
			this.digitalOutputsPendingState[outputNumber-1] = value;
		}
			
		/// <summary>
		/// This method writes a discrete value to a Barionet relay port.	
		/// </summary>
		/// <param name="relayNumber">The Barionet relay port number to be written.</param>
		/// <param name="value">The discrete value to write to the specified Barionet relay port.</param>
		public virtual void SetRelay(int relayNumber, bool value) {
			string headerMsg = "::SetRelay";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + relayNumber.ToString() + ": " + value.ToString());
			if(relayNumber <= 0 || relayNumber > this.RelayCount) {
				throw new System.IndexOutOfRangeException(TelvotecMassNotificationIoDevice.className + headerMsg + ": " + relayNumber.ToString());
			}
			// Same duplicate rule as SetDigitalOutput, applied to the relay's reported and pending
			// states.
			if(this.Relays[relayNumber-1] == value && this.relaysPendingState[relayNumber-1] == value) {
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + this.EndpointDescription + ": ignoring");
				return;
			}

			AddCommandToTransmitQueue(new SetRelay(relayNumber, value));

			this.relaysPendingState[relayNumber - 1] = value;
		}

		/// <summary>
		/// This method processes the TELVOTEC and BarionetIo device settings that are saved in the config file.
		/// </summary>
		public override void LoadOptionSettings() {
			string headerMsg = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg);
			try {
				// Any exception from the base settings is logged and swallowed. In that case the
				// next line is skipped, and the rapid status interval keeps its previous value.
				base.LoadOptionSettings();
				// Makes the rapid status polling interval equal to the normal status interval.
				this.RapidStatusTimerInterval = this.StatusTimerInterval;
			}
			catch(Exception tle) {
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, TelvotecMassNotificationIoDevice.className + headerMsg + ": Error loading option settings: " + tle.ToString());
			}
		}

		/// <summary>
		/// This method sets instance variables to their default values.
		/// </summary>
		protected override void InitializeProperties() {
			string headerMsg = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			// Base defaults are applied first so that the assignments below override them.
			base.InitializeProperties();
			this.DeviceDescription = TelvotecMassNotificationIoDevice.DEFAULT_DEVICE_DESCRIPTION;
			this.ReadXmlEndElementName = TelvotecMassNotificationIoDevice.className;
			// Startup begins gated and with no awaited port group, so StartupComplete cannot
			// become true until an I/O read completes.
			this.startupComplete = false;
			this.startupCompleteIoType = BarionetIoDevice.IoTypes.NONE;
			this.ResponseTimeoutRetriesDuringStartup = 3;
			this.ResponseTimeoutRetries = 3;

			#region Read/Write Variables
			this.hardwareType = String.Empty;
			#endregion

			#region Read-only Variables
			// Every port group starts as a zero-length array rather than null. The collection
			// properties therefore return empty collections, and every count is 0 until an io list
			// arrives; CloseConnection also relies on the pending arrays existing.
			this.InitializeAnalogInputs(0);
			this.InitializeDigitalInputs(0);
			this.InitializeAnalogOutputs(0);
			this.InitializeDigitalOutputs(0);
			this.InitializeIrOutputs(0);
			this.InitializeRelays(0);
			this.InitializeTemperatureSensors(0);
			#endregion

		}


		/// <summary>
		/// This method cleanly closes the port.
		/// </summary>
		/// <param name="reason">The reason the port is closed.</param>
		protected override void CloseConnection(String reason) {
			string headerMsg = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			// After the base close, pending output and relay states are reset to false while
			// reported states are kept. The next set request is then compared against the last
			// report and a false pending state.
			base.CloseConnection(reason);
			for(int i=0; i<this.digitalOutputsPendingState.Length; i++) {
				this.digitalOutputsPendingState[i] = false;
			}
			for(int i=0; i<this.relaysPendingState.Length; i++) {
				this.relaysPendingState[i] = false;
			}
		}

		/// <summary>
		/// Accepts 0 to 100 inclusive, so 100 passes and 101 or -1 fail. Both io-list paths drop
		/// the whole message when any count fails this check, so the arrays keep their previous
		/// sizes.
		/// </summary>
		private static bool IsPortCountInRange(int count) {
			// Each port type occupies a block of 100 I/O addresses.
			return count >= 0 && count <= 100;
		}

		/// <summary>
		/// Replaces the array with a zero-filled one of the new size, discarding earlier readings.
		/// Callers check the range first, because a negative count makes the allocation throw.
		/// </summary>
		protected void InitializeAnalogInputs(int count) {
			string headerMsg = "::InitializeAnalogInputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.analogInputs = new int[count];
		}

		protected void InitializeDigitalInputs(int count) {
			string headerMsg = "::InitializeDigitalInputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.digitalInputs = new bool[count];
		}

		protected void InitializeAnalogOutputs(int count) {
			string headerMsg = "::InitializeAnalogOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.analogOutputs = new int[count];
		}

		/// <summary>
		/// Reallocates the reported and pending arrays together so they keep the same length, which
		/// SetDigitalOutput relies on when it indexes both with one number.
		/// </summary>
		protected void InitializeDigitalOutputs(int count) {
			string headerMsg = "::InitializeDigitalOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.digitalOutputs = new bool[count];
			this.digitalOutputsPendingState = new bool[count];
			for(int i=0; i<count; i++) {
				this.digitalOutputs[i] = false;
				this.digitalOutputsPendingState[i] = false;
			}
		}

		protected void InitializeIrOutputs(int count) {
			string headerMsg = "::InitializeIrOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.irOutputs = new int[count];
		}

		/// <summary>
		/// Keeps relays and relaysPendingState the same length, as SetRelay indexes both with one
		/// relay number.
		/// </summary>
		protected void InitializeRelays(int count) {
			string headerMsg = "::InitializeRelays";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.relays = new bool[count];
			this.relaysPendingState = new bool[count];
			for(int i=0; i<count; i++) {
				this.relays[i] = false;
				this.relaysPendingState[i] = false;
			}
		}

		protected void InitializeTemperatureSensors(int count) {
			string headerMsg = "::InitializeTemperatureSensors";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			this.temperatureSensors = new int[count];
		}
		
		/// <summary>
		/// Maps a Barionet-style address to a boolean port, tested in this order: 1 to RelayCount
		/// are relays, 101 to 100 plus DigitalOutputCount are digital outputs, and 201 to 200 plus
		/// DigitalInputCount are digital inputs. Example with 4 relays, 2 outputs and 8 inputs: 3
		/// sets relays[2], 102 sets digitalOutputs[1], 205 sets digitalInputs[4], and 250 is logged
		/// as out of range.
		/// </summary>
		protected void UpdateIo(int io, bool value) {
			string headerMsg = "::UpdateIo(int, Boolean)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			// Any exception is logged and not rethrown, so a bad address never stops the parsing
			// loop in ProcessUnsolicitedResponse or the reply handler.
			try {
				if(this.RelayCount > 0 && io <= this.RelayCount) {
					int index = io-1;
					if(!(this.relays != null && this.relays.Length > index)) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": relays == null || relays.Length <= index");
						return;
					}
					// Notifications name the collection property and fire only when the stored
					// value actually changes.
					if(this.relays[index] != value) {
						this.relays[index] = value;
						this.OnPropertyChanged("Relays");
					}
				}
				else if(this.DigitalOutputCount > 0 && io <= 100+this.DigitalOutputCount) {
					int index = io-101;
					if(!(this.digitalOutputs != null && this.digitalOutputs.Length > index)) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": digitalOutputs == null || digitalOutputs.Length <= index");
						return;
					}
					if(this.digitalOutputs[index] != value) {
						this.digitalOutputs[index] = value;
						this.OnPropertyChanged("DigitalOutputs");
					}
				}
				else if(this.DigitalInputCount > 0 && io <= 200+this.DigitalInputCount) {
					int index = io-201;
					if(!(this.digitalInputs != null && this.digitalInputs.Length > index)) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": digitalInputs == null || digitalInputs.Length <= index");
						return;
					}
					if(this.digitalInputs[index] != value) {
						this.digitalInputs[index] = value;
						this.OnPropertyChanged("DigitalInputs");
					}
				}
				else {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address out of range: " + io.ToString());
				}
			}
			catch(Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Integer counterpart of the boolean UpdateIo. It stores only analog inputs (501 to 500
		/// plus AnalogInputCount, index io-501) and temperature sensors (601 to 600 plus
		/// TemperatureSensorCount, index io-601). Every other address is logged, or in two ranges
		/// dropped silently. Example with 4 analog inputs: 503 sets analogInputs[2], while 505
		/// falls into the branch for addresses up to 600.
		/// </summary>
		protected void UpdateIo(int io, int value) {
			string headerMsg = "::UpdateIo(int, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			try {
				if(io <= 200) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else if(io <= 400) {
					// Addresses 201 to 400 are logged only when digital inputs exist; otherwise
					// they are dropped without a trace.
					if(this.DigitalInputCount > 0) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
					}
				}
				else if(io <= 400+16) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else if(io <= 500) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else if(io <= 500+this.AnalogInputCount) {
					// Raises AnalogInputs only when the stored value changes.
					if(this.analogInputs[io-501] != value) {
						this.analogInputs[io-501] = value;
						this.OnPropertyChanged("AnalogInputs");
					}
				}
				else if(io <= 600) {
					// Addresses past the analog inputs up to 600 are logged only when analog
					// outputs exist.
					if(this.AnalogOutputCount > 0) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
					}
				}
				else if(io <= 600+this.TemperatureSensorCount) {
                    if (this.temperatureSensors[io-601] != value) {
                        this.temperatureSensors[io-601] = value;
                        OnPropertyChanged("TemperatureSensors");
                    }
				}
				else if(io <= 700) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else if(io <= 1000) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else if(io <= 1200) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
				else {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": i/o address not supported: " + io.ToString());
				}
			}
            catch (Exception ex) {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + ex.Message);
            }
		}
				
		/// <summary>	
		/// This method processes unsolicited responses received by the serial port.
		/// </summary>
		/// <param name="dataBuffer">The buffer of data that contains the data to be processed.</param>
		/// <param name="startIndex">The index of the starting data to be processed within the read buffer.</param>
		/// <param name="stopIndex">The index of the ending data to be processed within the read buffer.</param>
		/// <returns>The number of characters parsed from the read buffer.</returns>
		protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex) {
			// Consumes as many complete messages as the span from startIndex to stopIndex holds.
			// It returns how many bytes were used, so a partial trailing line stays for a later
			// call.
			string headerMsg = "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			string extraInfo = string.Empty;

			/*
			 * Traverse the entire buffer while there are
			 * characters left to be parsed.
			 */
			int startIndexSav = startIndex;
			// Each pass first lets the TELVOTEC parser take event reports, then treats the bytes
			// up to the next carriage return as one Barionet line.
			while(startIndex < stopIndex) {
				bool messageFound = false;
				int responseLength = 0;

				// Get rid of any left over event reports from the TELVOTEC
				do {
					// The base parser returns the length it consumed, or 0 when the bytes are not
					// a report it takes; looping drains several consecutive reports.
					responseLength = base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
					if(responseLength > 0) {
						messageFound = true;
					}
					startIndex += responseLength;
				} while(responseLength > 0);

				/*
				 * Parse the \r (ASCII 0x0D) character from the buffer.
				 */
				responseLength = 0;
				for(int index=startIndex; index<stopIndex; index++) {
					if(dataBuffer[index] == '\r') {
						// The length includes the carriage return itself, so it is at least 1; for
						// example, a carriage return at startIndex+11 gives 12 bytes.
						responseLength = index-startIndex+1;
						if(responseLength > 0) {
							messageFound = true;
						}
						break;
					}
				}

				// Exit the loop when \r not found in buffer.
				if(!messageFound) {
					// Returning the count so far leaves unterminated bytes for the next call, and
					// the clamp keeps the result within the span the caller passed in.
					int retVal = startIndex-startIndexSav;
					if(retVal > stopIndex-startIndexSav) {
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": len > stopIndex - start");
						retVal = stopIndex-startIndexSav;
					}

					if(!String.IsNullOrEmpty(extraInfo)) {
						Debugging.TRACE_EVENT(TraceEventType.Critical, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + extraInfo);
					}

					return retVal;
				}

				/*
				 * Make sure there is a valid message contained
				 * within the read buffer that we found.
				 */
				if(responseLength > 0) {

					/*
					 * Create a Barionet response object.  If this
					 * results in an exception, it is the caller's
					 * responsibility to catch and throw it again
					 * in form more applicable to said caller/
					 */
					BarionetResponse barionetResponse = new BarionetResponse(dataBuffer, startIndex, responseLength);
					// Advanced before the message is examined, so the continue statements below
					// move on to the next line instead of re-reading this one.
					startIndex += responseLength;

					// Handle received device messsage
					if(barionetResponse != null && !String.IsNullOrEmpty(barionetResponse.Message)) {
						// Listeners see every Barionet line, including ones that the parsing below
						// rejects.
						this.OnDeviceMessageReceived(barionetResponse);

						// The message is split on commas, and the first field names its type. The
						// type is matched with Contains, so any first field containing state or io
						// is accepted.
						string[] splut = barionetResponse.Message.Split(',');
						if(splut != null && splut.Length > 0) {
							if(!String.IsNullOrEmpty(splut[0])) {
								// A state message carries exactly three fields: name, address and
								// value. Example: state, 201, 1 with at least one digital input
								// gives address 201, which lies within 200 plus DigitalInputCount.
								// Value 1 then becomes UpdateIo(201, true) and sets
								// digitalInputs[0].
								if(splut[0].Contains("state")) {
                                    if (splut.Length != 3) {
                                        continue;
                                    }
                                    int io;
                                    int value;
                                    if (!int.TryParse(splut[1], out io) || !int.TryParse(splut[2], out value)) {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": malformed state message");
                                        continue;
                                    }
                                    // Addresses up to the end of the digital inputs are boolean
                                    // ports and accept only 0 or 1; higher addresses such as 501
                                    // go to the integer overload unchanged.
                                    if (io <= 200 + this.DigitalInputCount) {
                                        // Boolean cast
                                        if (value == 0) {
                                            this.UpdateIo(io, false);
                                        }
                                        else if (value == 1) {
                                            this.UpdateIo(io, true);
                                        }
                                        else {
                                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": value out of range: " + value.ToString() + " for i/o: " + io.ToString());
                                        }
                                    }
                                    else {
                                        // No need for a Boolean cast
                                        this.UpdateIo(io, value);
                                    }
								}
								try {
                                    // An io message lists the seven port counts in this order:
                                    // analog inputs, digital inputs, analog outputs, digital
                                    // outputs, IR outputs, relays, temperature sensors. An
                                    // int.Parse failure lands in the catch below and is logged.
                                    // The arrays stay untouched, because all parsing finishes
                                    // before any array changes.
                                    if (splut[0].Contains("io")) {
                                        if (splut.Length == 8) {
                                            int analogInputCount = int.Parse(splut[1]);
                                            int digitalInputCount = int.Parse(splut[2]);
                                            int analogOutputCount = int.Parse(splut[3]);
                                            int digitalOutputCount = int.Parse(splut[4]);
                                            int irOutputCount = int.Parse(splut[5]);
                                            int relayCount = int.Parse(splut[6]);
                                            int temperatureSensorCount = int.Parse(splut[7]);

                                            // Any count outside 0 to 100 drops the message before
                                            // any array is resized.
                                            if (!IsPortCountInRange(analogInputCount) || !IsPortCountInRange(digitalInputCount) ||
                                                !IsPortCountInRange(analogOutputCount) || !IsPortCountInRange(digitalOutputCount) ||
                                                !IsPortCountInRange(irOutputCount) || !IsPortCountInRange(relayCount) ||
                                                !IsPortCountInRange(temperatureSensorCount)) {
                                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": port count out of range");
                                                continue;
                                            }

                                            // A group is reallocated only when its count differs,
                                            // so an unchanged io message keeps existing readings.
                                            // A group whose count changed loses its values, which
                                            // restart at zero or false.
                                            if (analogInputCount != this.AnalogInputCount) {
                                                this.InitializeAnalogInputs(analogInputCount);
                                                OnPropertyChanged("AnalogInputCount");
                                            }
                                            if (analogOutputCount != this.AnalogOutputCount) {
                                                this.InitializeAnalogOutputs(analogOutputCount);
                                                OnPropertyChanged("AnalogOutputCount");
                                            }
                                            if (digitalInputCount != this.DigitalInputCount) {
                                                this.InitializeDigitalInputs(digitalInputCount);
                                                OnPropertyChanged("DigitalInputCount");
                                            }
                                            if (digitalOutputCount != this.DigitalOutputCount) {
                                                this.InitializeDigitalOutputs(digitalOutputCount);
                                                OnPropertyChanged("DigitalOutputCount");
                                            }
                                            if (irOutputCount != this.IrOutputCount) {
                                                this.InitializeIrOutputs(irOutputCount);
                                                OnPropertyChanged("IrOutputCount");
                                            }
                                            if (relayCount != this.RelayCount) {
                                                this.InitializeRelays(relayCount);
                                                OnPropertyChanged("RelayCount");
                                            }
                                            if (temperatureSensorCount != this.TemperatureSensorCount) {
                                                this.InitializeTemperatureSensors(temperatureSensorCount);
                                                OnPropertyChanged("TemperatureSensorCount");
                                            }
                                        }
                                    }
								}
								catch(Exception ex) {
									Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + ex.Message);
								}
							}

						}
					}
				}
			}

			// Reached once the whole span has been consumed; the same clamp as above bounds the
			// result.
			int rv = startIndex-startIndexSav;
			if(rv > stopIndex-startIndexSav) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": length > stopIndex - start");
				rv = stopIndex-startIndexSav;
			}

			if(!String.IsNullOrEmpty(extraInfo)) {
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": " + extraInfo);
			}

			return rv;
		}

		/// <summary>
		/// This method processes messages received from the Telvotec.
		/// </summary>
		/// <param name="command">The message received from the Telvotec.</param>
		protected override void ProcessReceivedMessage(IDeviceCommand command) {
			string headerMsg = "::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);

			// Barionet replies are handled here, and everything else goes to the TELVOTEC handling
			// in the base class. Handler exceptions are logged so one bad reply does not stop
			// processing.
			if(command is IoDeviceLibrary.Protocol.Barix.Commands.BarionetCommand) {
				IoDeviceLibrary.Protocol.Barix.Commands.BarionetCommand barionetCommand = command as IoDeviceLibrary.Protocol.Barix.Commands.BarionetCommand;
				if(barionetCommand == null) {
					throw new Exception(TelvotecMassNotificationIoDevice.className + headerMsg + ": barionetCommand == null");
				}

				try {
                    this.OnDeviceMessageReceived(barionetCommand);
					// Replies to user-issued commands are only forwarded to listeners; they change
					// neither the mirrored port state nor startup progress.
					if(barionetCommand.IsUserCommand) {
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": custom command response received.");
						return;
					}
					this.processReceivedMessage(barionetCommand);
				}
				catch(Exception anyEx) {
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, TelvotecMassNotificationIoDevice.className + headerMsg + ": Exception caught - " + anyEx.ToString());
				}
			}
			else {
				// Every reply that is not a Barionet command is handled by the base class.
				base.ProcessReceivedMessage(command);
			}
		}

		/// <summary>
		/// This method is called after the TELVOTEC has been pinged successfully.  It requests
		/// information about the device.
		/// </summary>
		internal override void ProcessGetConfigurationResponse(GetConfiguration getConfiguration) {
			string headerMsg = "::ProcessGetConfigurationResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			base.ProcessGetConfigurationResponse(getConfiguration);

			// Runs after the base processing. If startup is still pending and the firmware is at
			// least 1.5 build 1, or 1.6, or any major version above 1, an Iolist request starts
			// the I/O discovery handled in processReceivedMessage; 1.5.0 sends nothing.
			if(this.StartupComplete) {
				// Do nothing
			}
			// Get the I/O device information
			else if(
				((this.Major >= 1 && this.Minor >= 5 && this.Build >= 1) || 
				(this.Major >= 1 && this.Minor >= 6) || 
				(this.Major > 1))) {
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": requesting IoList");
					Iolist iolist = new Iolist();
					this.AddCommandToTransmitQueue(iolist);
			}
		}

		/// <summary>
		/// This method determines if two TelvotecMassNotificationIoDevice objects are equal.
		/// </summary>
		/// <param name="a">The first object to compare.</param>
		/// <param name="b">The second object to compare.</param>
		/// <returns>This method returns true if both objects are equal.</returns>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b) {
			string headerMsg = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);
			// Equality is the base comparison plus a requirement that both operands are
			// TelvotecMassNotificationIoDevice instances. No fields of this class are compared, so
			// port counts and values never affect the result.
			if(!base.Equals(a, b)) {
				return false;
			}
			TelvotecMassNotificationIoDevice aa = a as TelvotecMassNotificationIoDevice;
			TelvotecMassNotificationIoDevice bb = b as TelvotecMassNotificationIoDevice;

			if(aa == null || bb == null) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// This method sends a command to the TELVOTEC to request the next part of
		/// the configuration.
		/// </summary>
		private void processReceivedMessage(BarixCommand command) {
			// Dispatches Barionet replies by command name. Null, error and non-Barionet replies
			// are only logged. The iolist, getio and iovalues branches drive startup, and setio
			// keeps the reported arrays current.
			string headerMsg = "::processReceivedMessage(BarixCommand)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, TelvotecMassNotificationIoDevice.className + headerMsg);

			if(command == null) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": command == null");
			}
			else if(command.Error) {
				// Don't do anything
				string err = ": Error received in response to " + command.Message + " command... do nothing.";
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + err);
			}
			else {
				BarionetCommand barionetCommand = command as BarionetCommand;
				if(barionetCommand == null) {
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": barionetCommand == null");
				}
				else {

					switch(barionetCommand.Command) {
						case "iolist":
							Debugging.TRACE_EVENT(TraceEventType.Information, 8, TelvotecMassNotificationIoDevice.className + headerMsg + ": received IoList");
							Iolist iolist = command as Iolist;
							if(iolist != null) {

								// If any of the seven counts is out of range, the whole reply is
								// ignored and no array is resized.
								if(!IsPortCountInRange(iolist.AnalogInputCount) || !IsPortCountInRange(iolist.DigitalInputCount) ||
									!IsPortCountInRange(iolist.AnalogOutputCount) || !IsPortCountInRange(iolist.DigitalOutputCount) ||
									!IsPortCountInRange(iolist.IrOutputCount) || !IsPortCountInRange(iolist.RelayCount) ||
									!IsPortCountInRange(iolist.TemperatureSensorCount)) {
									Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": port count out of range");
									break;
								}

								// Update the device status
								
								if(iolist.AnalogInputCount != this.AnalogInputCount) {
									this.InitializeAnalogInputs(iolist.AnalogInputCount);
									OnPropertyChanged("AnalogInputCount");
								}
								if(iolist.AnalogOutputCount != this.AnalogOutputCount) {
									this.InitializeAnalogOutputs(iolist.AnalogOutputCount);
									OnPropertyChanged("AnalogOutputCount");
								}
								if(iolist.DigitalInputCount != this.DigitalInputCount) {
									this.InitializeDigitalInputs(iolist.DigitalInputCount);
									OnPropertyChanged("DigitalInputCount");
								}
								if(iolist.DigitalOutputCount != this.DigitalOutputCount) {
									this.InitializeDigitalOutputs(iolist.DigitalOutputCount);
									OnPropertyChanged("DigitalOutputCount");
								}
								if(iolist.IrOutputCount != this.IrOutputCount) {
									this.InitializeIrOutputs(iolist.IrOutputCount);
									OnPropertyChanged("IrOutputCount");
								}
								if(iolist.RelayCount != this.RelayCount) {
									this.InitializeRelays(iolist.RelayCount);
									OnPropertyChanged("RelayCount");
								}
								if(iolist.TemperatureSensorCount != this.TemperatureSensorCount) {
									this.InitializeTemperatureSensors(iolist.TemperatureSensorCount);
									OnPropertyChanged("TemperatureSensorCount");
								}

								if(!this.StartupComplete) {
									// Get the I/O device values
									if(
										((this.Major >= 1 && this.Minor >= 5 && (this.Build >= 32 ||
											(this.Build >= 31 && this.Revision >= 30))) || 
										(this.Major >= 1 && this.Minor >= 6) ||
										(this.Major > 1))) {
											IoValues ioValuesQuery = new IoValues();
											this.AddCommandToTransmitQueue(ioValuesQuery);
									}
									else {
										// Get the value for each analog input
										int i;
										for(i = 0; i<this.AnalogInputCount; i++) {
											GetAnalogInput getAnalogInput = new GetAnalogInput(i+1);
											this.AddCommandToTransmitQueue(getAnalogInput);
										}
										if(i>0) {
											this.startupCompleteIoType = IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.ANALOG_INPUT;
										}
										// Get the value for each digital input
										for(i = 0; i<this.DigitalInputCount; i++) {
											GetDigitalInputValue getDigitalInputValue = new GetDigitalInputValue(i+1);
											this.AddCommandToTransmitQueue(getDigitalInputValue);
										}
										if(i>0) {
											this.startupCompleteIoType = IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.DIGITAL_INPUT;
										}
										// Analog output values are not requested
										for(i = 0; i<this.AnalogOutputCount; i++) {
										}
										// Analog outputs are never queried, so, as with IR outputs,
										// no reply of that type is awaited.
										if(i>0) {
										}
										// Get the value for each digital output
										for(i = 0; i<this.DigitalOutputCount; i++) {
											GetDigitalOutput getDigitalOutput = new GetDigitalOutput(i+1);
											this.AddCommandToTransmitQueue(getDigitalOutput);
										}
										if(i>0) {
											this.startupCompleteIoType = IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.DIGITAL_OUTUT;
										}
										// IR output values are not requested
										for(i = 0; i<this.IrOutputCount; i++) {
										}
										if(i>0) {
										}
										// Get the value for each relay
										for(i = 0; i<this.RelayCount; i++) {
											GetRelay getRelay = new GetRelay(i+1);
											this.AddCommandToTransmitQueue(getRelay);
										}
										if(i>0) {
											this.startupCompleteIoType = IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.RELAY;
										}
										// Get the value for each temperature sensor
										for(i = 0; i<this.TemperatureSensorCount; i++) {
											GetTemperatureSensorValue getTemperatureSensorValue = new GetTemperatureSensorValue(i+1);
											this.AddCommandToTransmitQueue(getTemperatureSensorValue);
										}
										if(i>0) {
											this.startupCompleteIoType = IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.TEMPERATURE_SENSOR;
										}

										// With no ports to query nothing is awaited, so startup
										// completes at once. The field is set before the property,
										// because the property ignores true while the field is
										// false.
										if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.NONE) {
											this.startupComplete = true;
											this.StartupComplete = true;
										}
									}
								}
							}
							break;
						// DeviceVersion and HardwareType come from the version reply; HardwareType
						// raises PropertyChanged only when its value changes.
						case "version":
							
							// print this version
							this.DeviceVersion = ((IoDeviceLibrary.Protocol.Barix.Commands.Version) command).CommandProtocolVersion;
							this.HardwareType = ((IoDeviceLibrary.Protocol.Barix.Commands.Version) command).HardwareType;

							// Don't continue processing, just return
							return;

						case "getio":
							// Each get reply is translated into the address space UpdateIo uses.
							// Analog inputs add 500, digital inputs 200, digital outputs 100,
							// relays nothing and temperature sensors 600. Example:
							// GetDigitalOutput number 2 becomes 102 and updates digitalOutputs[1].
							if(command is GetAnalogInput) {
								GetAnalogInput getAnalogInput;
								getAnalogInput = command as GetAnalogInput;
								UpdateIo(500+getAnalogInput.IoNumber, getAnalogInput.IoState);
										
								// A reply from the awaited group completes startup, field first
								// and then property.
								if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.ANALOG_INPUT) {
									this.startupComplete = true;
									this.StartupComplete = true;
								}
							}
							else if(command is GetDigitalInputValue) {
								GetDigitalInputValue getDigitalInputValue;
								getDigitalInputValue = command as GetDigitalInputValue;
								UpdateIo(200+getDigitalInputValue.IoNumber, getDigitalInputValue.Value);
										
								if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.DIGITAL_INPUT) {
									this.startupComplete = true;
									this.StartupComplete = true;
								}
							}
							else if(command is GetDigitalOutput) {
								GetDigitalOutput getDigitalOutput;
								getDigitalOutput = command as GetDigitalOutput;
								UpdateIo(100+getDigitalOutput.IoNumber, getDigitalOutput.Value);
										
								if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.DIGITAL_OUTUT) {
									this.startupComplete = true;
									this.StartupComplete = true;
								}
							}
							else if(command is GetRelay) {
								GetRelay getRelay;
								getRelay = command as GetRelay;
										
								// UpdateIo(io, bool) ignores the Barionet I/O port addresses
								UpdateIo(getRelay.IoNumber, getRelay.Value);

								if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.RELAY) {
									this.startupComplete = true;
									this.StartupComplete = true;
								}
							}
							else if(command is GetTemperatureSensorValue) {
								GetTemperatureSensorValue getTemperatureSensorValue;
								getTemperatureSensorValue = command as GetTemperatureSensorValue;
								UpdateIo(600+getTemperatureSensorValue.IoNumber, getTemperatureSensorValue.IoState);
								
								if(this.startupCompleteIoType == IoDeviceLibrary.Devices.BarionetIoDevice.IoTypes.TEMPERATURE_SENSOR) {
									this.startupComplete = true;
									this.StartupComplete = true;
								}
							}
							break;
						case "setio":
							// The acknowledged set command's own number and value are written into
							// the reported array. The reported and pending states then agree, so a
							// repeat request for the same value is skipped.
							if(command is SetDigitalOutput) {
								SetDigitalOutput setDigitalOutput = command as SetDigitalOutput;
								UpdateIo(100+setDigitalOutput.IoNumber, setDigitalOutput.Value);
							}
							else if(command is SetRelay) {
								SetRelay setRelay = command as SetRelay;
								UpdateIo(setRelay.IoNumber, setRelay.Value);
							}
							break;
						case "iovalues":
							// Each entry pairs a full Barionet address with its value and is
							// passed straight to UpdateIo, whose overload follows the value's
							// type. Count mismatches are logged, but every entry is still applied.
							IoValues ioValues = command as IoValues;

							#region Analog Input

							if(ioValues.AnalogInputs.Count != this.AnalogInputCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.AnalogInputs.Count != this.AnalogInputCount");
							}
							for(int i=0; i<ioValues.AnalogInputs.Count; i++) {
								UpdateIo(ioValues.AnalogInputs[i].Item1, ioValues.AnalogInputs[i].Item2);
							}

							#endregion

							#region Analog Output

							if(ioValues.AnalogOutputs.Count != this.AnalogOutputCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.AnalogOutputs.Count != this.AnalogOutputCount");
							}
							for(int i=0; i<ioValues.AnalogOutputs.Count; i++) {
								UpdateIo(ioValues.AnalogOutputs[i].Item1, ioValues.AnalogOutputs[i].Item2);
							}

							#endregion

							#region Digital Input

							if(ioValues.DigitalInputs.Count != this.DigitalInputCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.DigitalInputs.Count != this.DigitalInputCount");
							}
							for(int i=0; i<ioValues.DigitalInputs.Count; i++) {
								UpdateIo(ioValues.DigitalInputs[i].Item1, ioValues.DigitalInputs[i].Item2);
							}

							#endregion

							#region Digital Output

							if(ioValues.DigitalOutputs.Count != this.DigitalOutputCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.DigitalOutputs.Count != this.DigitalOutputCount");
							}
							for(int i=0; i<ioValues.DigitalOutputs.Count; i++) {
								UpdateIo(ioValues.DigitalOutputs[i].Item1, ioValues.DigitalOutputs[i].Item2);
							}

							#endregion

							#region IR Output

							if(ioValues.IrOutputs.Count != this.IrOutputCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.IrOutputs.Count != this.IrOutputCount");
							}
							for(int i=0; i<ioValues.IrOutputs.Count; i++) {
								UpdateIo(ioValues.IrOutputs[i].Item1, ioValues.IrOutputs[i].Item2);
							}

							#endregion

							#region Relay

							if(ioValues.Relays.Count != this.RelayCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.Relays.Count != this.RelayCount");
							}
							for(int i=0; i<ioValues.Relays.Count; i++) {
								UpdateIo(ioValues.Relays[i].Item1, ioValues.Relays[i].Item2);
							}

							#endregion

							#region Temperature Sensor
							if(ioValues.TemperatureSensors.Count != this.TemperatureSensorCount) {
								Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": ioValues.TemperatureSensors.Count != this.TemperatureSensorCount");
							}
							for(int i=0; i<ioValues.TemperatureSensors.Count; i++) {
								UpdateIo(ioValues.TemperatureSensors[i].Item1, ioValues.TemperatureSensors[i].Item2);
							}
							#endregion

							// Unlike the per-port path, an IoValues reply ends startup by itself,
							// whatever startupCompleteIoType holds.
							this.startupComplete = true;
							this.StartupComplete = true;

							break;
						default:
							Debugging.TRACE_EVENT(TraceEventType.Warning, 4, TelvotecMassNotificationIoDevice.className + headerMsg + ": unknown command");
							break;
					}
				}
			}
		}
		#endregion
	}
}
