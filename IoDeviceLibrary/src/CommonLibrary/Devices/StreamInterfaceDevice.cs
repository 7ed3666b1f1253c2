using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// Stream communications device
	/// </summary>
	[global::System.Xml.Serialization.XmlRoot("StreamInterfaceDevice")]
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class StreamInterfaceDevice : InterfaceDevice, IStreamInterfaceDevice
	{
		#region private constants

		/// <summary>
		/// Prefix for the trace names, and also the XML end element name set in
		/// InitializeProperties.
		/// </summary>
		private const string className = "StreamInterfaceDevice";

		private const string DEFAULT_DEVICE_DESCRIPTION = "stream device";

		#endregion private constants

		#region event handlers

		/// <summary>
		///  V1.7.1.0
		/// </summary>
		public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

		#endregion event handlers

		#region event handler delegates

		/// <summary>
		/// This handler is kept in a field so that subscribe and unsubscribe use one delegate. It
		/// stays null until InitializeProperties assigns it, and adding null subscribes nothing.
		/// </summary>
		private EventHandler<UnsolicitedDataReceivedEventArgs> eventHandlerUnsolicitedDataReceived;

		#endregion event handler delegates

		#region private accessors

		/// <summary>
		/// Base interface device exposure to control port
		/// </summary>
		/// <returns></returns>
		[global::System.Xml.Serialization.XmlIgnore]
		protected IControlPort StreamPort
		{
			get
			{
				// This is null when no port is set or when the port is not an IControlPort, so
				// every caller checks for null.
				return InterfacePort as IControlPort;
			}
		}

		#endregion private accessors

		#region constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public StreamInterfaceDevice()
		{
			const string MethodName = className + "::StreamInterfaceDevice()";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			return;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="device">Device object to be copied</param>
		public StreamInterfaceDevice(IStreamInterfaceDevice device)
			: base(device as ICommunicationsDevice)
		{
			const string MethodName = className + "::StreamInterfaceDevice(IStreamInterfaceDevice)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			return;
		}

		#endregion constructors

		#region public methods

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			const string MethodName = className + "::Equals";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			if (obj == null)
			{
				return false;
			}
			// Any object that is not a StreamInterfaceDevice, or a subclass of it, is never equal.
			StreamInterfaceDevice value = obj as StreamInterfaceDevice;
			if (value == null)
			{
				return false;
			}
			// The comparison itself happens in the base class, through its ICommunicationsDevice
			// overload.
			return base.Equals((ICommunicationsDevice)value);
		}

		/// <summary>
		/// Determines whether the specified RTDEVICE is equal to the current Object.
		/// </summary>
		/// <param name="value">The RTDEVICE to compare with the current Object.</param>
		/// <returns></returns>
		public virtual bool Equals(IStreamInterfaceDevice value)
		{
			const string MethodName = className + "::Equals";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			if (value == null)
			{
				return false;
			}
			// object.Equals returns true for the same reference. Otherwise it calls the
			// Equals(object) override, so both overloads give the same answer.
			return object.Equals(this, value);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			const string MethodName = className + "::GetHashCode";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// The hash comes from the base class, in line with Equals deferring to the base
			// comparison.
			return base.GetHashCode();
		}

		/// <summary>
		/// Load options settings.
		/// </summary>
		public override void LoadOptionSettings()
		{
			const string MethodName = className + "::LoadOptionSettings";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			throw new NotImplementedException();
		}

		/// <summary>
		/// Send the data.
		/// </summary>
		/// <param name="dataToSend">The data to send.</param>
		/// <param name="dataLength">Length of the data.</param>
		public virtual int Send(byte[] dataToSend, int dataLength)
		{
			const string MethodName = className + "::Send(byte[], int)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			if (dataToSend == null)
			{
				throw new ArgumentNullException(MethodName + ": Null data buffer.");
			}
			// Zero and negative lengths are rejected before the port is touched.
			if (dataLength < 1)
			{
				throw new ArgumentOutOfRangeException(MethodName + ": Data length less than one.");
			}
			// This writes from offset 0 and returns whatever count the port's Write reports.
			return (InterfacePort.Write(dataToSend, 0, dataLength));
		}

		/// <summary>
		/// Convert all the sensible class properties to string array elements.
		/// </summary>
		/// <returns>Array of property elements.</returns>
		[Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
		public override string[] ToStringArray()
		{
			const string MethodName = className + "::ToStringArray";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			throw new NotImplementedException(MethodName);
		}

		/// <summary>
		/// Initialize the class properties using the specified string collection.
		/// </summary>
		/// <param name="propertiesList">Collection of properties</param>
		/// <param name="startIndex">Starting index</param>
		/// <return>Index of last property processed</return>
		[Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
		public override int InitializeProperties(StringCollection propertiesList, int startIndex)
		{
			const string MethodName = className + "::InitializeProperties(System.Collections.Specialized.StringCollection, int)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			throw new NotImplementedException(MethodName);
		}

		#endregion public methods

		#region protected methods

		/// <summary>
		/// Initialize the class properties to the default values.
		/// </summary>
		protected override void InitializeProperties()
		{
			const string MethodName = className + "::InitializeProperties";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			base.InitializeProperties();

			// A description already set by base initialisation is kept. The default fills in only
			// a null or empty value.
			if (string.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

			// A port subscribed before this assignment got a null handler, so unsolicited data
			// from it is not relayed.
			eventHandlerUnsolicitedDataReceived = this.controlPort_UnsolicitedDataReceived;

			// This has to match the XmlRoot name of this class for XML reading to stop at the
			// right element.
			ReadXmlEndElementName = className;

			//	Set defaults.
			if (StreamPort != null)
			{
				// These defaults reach only a port that is already attached. A port attached later
				// keeps its own values.
				StreamPort.ResponseTimeoutRetries = 0;
				StreamPort.ResponseTimeoutTimerInterval = 0.0;
			}
		}

		/// <summary>
		/// Subscribe Port events for the interface device.
		/// </summary>
		/// <param name="value">Instance of control port.</param>
		protected override void SubscribeInterfacePortEvents(IInterfacePort value)
		{
			const string MethodName = className + "::OnSubscribeInterfacePortEvents";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// The base subscriptions come first. The stream-only event is added only for ports
			// that are IControlPort.
			base.SubscribeInterfacePortEvents(value);

			//	Interface port as stream port.
			var streamPort = value as IControlPort;
			if (streamPort != null)
			{
				streamPort.UnsolicitedDataReceived += this.eventHandlerUnsolicitedDataReceived;
			}
		}

		/// <summary>
		/// Unsubscribe Port events for the interface device.
		/// </summary>
		/// <param name="value">Instance of control port.</param>
		protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
		{
			const string MethodName = className + "::UnsubscribeInterfacePortEvents";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			base.UnsubscribeInterfacePortEvents(value);

			//	Interface port as stream port.
			var streamPort = value as IControlPort;
			if (streamPort != null)
			{
				// This removes the same delegate instance that SubscribeInterfacePortEvents added.
				streamPort.UnsolicitedDataReceived -= this.eventHandlerUnsolicitedDataReceived;
			}
		}

		/// <summary>
		/// Trigger the on unsolicited data received event.
		/// </summary>
		/// <param name="e">UnsolicitedDataReceivedEventArgs.</param>
		protected virtual void OnUnsolicitedDataReceived(UnsolicitedDataReceivedEventArgs e)
		{
			const string MethodName = className + "::OnUnsolicitedDataReceived";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			if (UnsolicitedDataReceived != null)
			{
				// Subscribers see this device as the sender, not the port, and receive the port's
				// event arguments unchanged.
				UnsolicitedDataReceived(this, e);
			}
		}

		#endregion protected methods

		#region private methods

		/// <summary>
		/// V1.7.1.0: Unsolicited data received.
		/// </summary>
		/// <param name="sender">Sender instance.</param>
		/// <param name="e">UnsolicitedDataReceivedEventArgs.</param>
		private void controlPort_UnsolicitedDataReceived(Object sender, UnsolicitedDataReceivedEventArgs e)
		{
			const string MethodName = className + "::controlPort_UnsolicitedDataReceived";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			//	Raise off the Unsolicited Data event.
			this.OnUnsolicitedDataReceived(e);
		}

		#endregion private methods
	}
}
