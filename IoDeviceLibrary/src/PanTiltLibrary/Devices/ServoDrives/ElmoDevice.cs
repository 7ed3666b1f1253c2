using System;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.IO;
using System.Diagnostics;
using System.Timers;
using System.Threading;

namespace PanTiltLibrary.Devices.ServoDrives
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class ElmoDevice : ControlInterfaceDevice, IServoDriveDevice
	{
		private const string className = "ElmoServoDriveDevice";

		#region Constants

		public const string DEFAULT_DEVICE_DESCRIPTION = "ELMO Servo Drive";
		public const string GAIN_UNITS = " dB";
		/// <summary>
		/// Gain runs in dB from GAIN_MINIMUM up to GAIN_MAXIMUM, inclusive, so every valid gain is
		/// zero or below.
		/// </summary>
		public const int GAIN_MAXIMUM = 0;
		public const int GAIN_MINIMUM = -119;
		public const int GAIN_EIGHTFIVE_PERCENT = -18;

		public const int VOLUME_PERCENTAGE_MAXIMUM = 100;
		public const int VOLUME_PERCENTAGE_MINIMUM = 0;
		public const int VOLUME_PERCENTAGE_EIGHTFIVE_PERCENT = 85;

		public const double MAXIMUM_SPL_AT_1_METER_DB = 153.0;
		public const double MINIMUM_SPL_AT_1_METER_DB = 34.0;
		public const string TEMPERATURE_UNITS = " °C";
		public const bool DEFAULT_MUTE_ON_CLOSE = true;
		public const int DEFAULT_SPL_TARGET_DISTANCE = 1;	// (meters); 0 to 100, inclusive

		public const int DRIVER_COUNT = 7;
		public const int AMPLIFIER_COUNT = 2;
		#endregion

		public string BootloaderVersion { get; private set; }

		public string FirmwareVersion { get; private set; }

		#region Constructor

		public ElmoDevice()
		{
			string mn = "::ElmoServoDriveDevice";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);
		}
		#endregion

		/// <summary>
		/// Load values from the settings file and apply them to this instance.
		/// </summary>
		public override void LoadOptionSettings()
		{
			string mn = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + mn);

			try
			{
				if (string.IsNullOrEmpty(DeviceName))
				{
					DeviceName = "Elmo";
				}

				// A description equal to DEFAULT_DEVICE_DESCRIPTION is treated as unset and
				// replaced from the settings.
				if (string.IsNullOrEmpty(DeviceDescription) ||
					DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
				{
					DeviceDescription = DataManager.Instance.SettingDefaultServoDriveDeviceDescription;
				}

				ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
				ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
				StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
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

			return base.ToString();
		}

		/// <summary>
		/// This does nothing beyond tracing, so the status timer sends no query.
		/// </summary>
		public void QueryStatus()
		{
			string mn = "::QueryStatus";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);
		}

		protected override void InitializeProperties()
		{
			string mn = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// This is set before the base initialization, in case the base reads
			// StatusTimerInterval while it sets up its timer.
			StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

			base.InitializeProperties();

			InterfaceDeviceType = ServoDriveTypes.ELMO.ToString();

			if (string.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

			// This overwrites any response timeout the base set. LoadOptionSettings later replaces
			// it with the configured value.
			ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
		}

		/// <summary>
		/// Close the connection and/or the port being used to send/receive messages
		/// </summary>
		/// <param name="reason"></param>
		protected override void CloseConnection(string reason)
		{
			string mn = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			base.CloseConnection(reason);
		}

		/// <summary>
		/// If this link has the capability to query its state, this method fires on the first successful connection exactly once
		/// to set the initial values of the device state and UI controls.
		/// </summary>
		protected override void StartupQuery()
		{
			// This blocks the calling thread for 100 ms, the value of VOLUME_PERCENTAGE_MAXIMUM,
			// before the base sends its startup commands.
			string mn = "::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			RestartStartupQueryStopwatch();

			// Intentionally block the caller to delay sending back to back commands
			Thread.Sleep(VOLUME_PERCENTAGE_MAXIMUM);

			base.StartupQuery();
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
		/// Process the response received back from the unit and determine where to send it from here.
		/// </summary>
		/// <param name="command"></param>
		protected override void ProcessReceivedMessage(IDeviceCommand command)
		{
			string mn = "::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// The try block is empty, so received responses are traced and then dropped.
			try
			{
			}
			catch (Exception e)
			{
				string s1 = ": Exception caught - ";
				string s2 = e.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn + s1 + s2);
			}
		}

		/// <summary>
		/// This receives unsolicited messages that were not intercepted by outstanding queries and deals with them appropriately.
		/// </summary>
		/// <param name="dataBuffer">returns the amount of bytes processed from the start index</param>
		protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			string mn = "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// The return value is the count of bytes consumed from startIndex. The base decides
			// it, since this override adds no parsing.
			return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
		}

		/// <summary>
		/// Runs on every status timer tick. Because QueryStatus is empty, each tick only writes
		/// trace output.
		/// </summary>
		protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
		{
			string mn = "::HandleStatusTimerElapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			QueryStatus();
		}

	}
}
