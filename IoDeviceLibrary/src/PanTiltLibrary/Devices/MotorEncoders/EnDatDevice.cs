using System;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.IO;
using System.Diagnostics;
using System.Timers;

namespace PanTiltLibrary.Devices.MotorEncoders
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class EnDatDevice : ControlInterfaceDevice, IMotorEncoderDevice
	{
		private const string className = "EnDatMotorEncoderDevice";

		#region Constants

		public const string DEFAULT_DEVICE_DESCRIPTION = "EnDat Motor Encoder";
		public const string GAIN_UNITS = " dB";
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

		#region Constructor

		public EnDatDevice()
		{
			string mn = "::EnDatMotorEncoderDevice";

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
				// Unlike ElmoDevice, the base loads first here, so the default name and
				// description below take priority over anything the base set.
				base.LoadOptionSettings();

				if (string.IsNullOrEmpty(DeviceName))
				{
					DeviceName = "EnDat";
				}

				if (string.IsNullOrEmpty(DeviceDescription) ||
					DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
				{
					DeviceDescription = DataManager.Instance.SettingDefaultMotorEncoderDeviceDescription;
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
		/// This does nothing beyond tracing, so the status timer produces no traffic to the
		/// encoder.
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

			InterfaceDeviceType = MotorEncoderTypes.EnDat.ToString();

			if (string.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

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
			string mn = "::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			// This blocks the calling thread for 100 ms, taken from VOLUME_PERCENTAGE_MAXIMUM,
			// before the base startup query.
			RestartStartupQueryStopwatch();

			// Intentionally block the caller to delay sending back to back commands
			System.Threading.Thread.Sleep(VOLUME_PERCENTAGE_MAXIMUM);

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

			// The try block is empty, so responses are traced and then dropped.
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

			// The count of bytes consumed from startIndex comes entirely from the base.
			return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
		}

		protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
		{
			string mn = "::HandleStatusTimerElapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

			QueryStatus();
		}

	}
}
