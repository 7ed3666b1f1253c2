/*
 * Drives an APB amplifier board through the Teensy device base. Public methods and property
 * setters only queue commands for transmission. ProcessCommandResponse later turns each reply into
 * updates of the inherited string-keyed properties store, so state set by a call changes only
 * after the board answers. ProcessCalculatedProperties reacts to those key changes: it
 * recalculates AmplifierActive, resets the running totals on connect, and sets or clears IsFaulted
 * from each new Status. Playback gains, playback input mode, amps-on action, status interval and
 * the on-connect diagnostics flag are saved with ToHashtable, restored entry by entry with
 * FromHashtable, and applied by LoadOptionSettings, SetGainsForPlayback and PutInStandbyMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Devices.Teensy;
using static IoDeviceLibrary.Devices.Teensy.Apb.Enums;
using ApbAmpFaultCodeType = IoDeviceLibrary.Devices.Teensy.Apb.Enums.ApbAmpFaultCodesType;
using FaultCodeType = IoDeviceLibrary.Devices.Teensy.Apb.Enums.ApbFaultCodesType;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Commands.Apb;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
	/// <summary>
	/// Most state lives in the inherited properties store, read with GetValueOrDefault and written
	/// with UpdatePropertyValue or AddOrUpdate. Only the six playback gains and AmpsOnAction are
	/// kept in plain fields, each raising its own change notification.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ApbDevice : Teensy.TeensyCommon.TeensyDevice, IApbDevice
	{
        #region Private Constants

        #region Setting Name constants

		/// <summary>
		/// These names are the keys of the saved settings. Several are also used as property-store
		/// keys (input mode, status interval, diagnostics flag) or as change-notification names
		/// (AmpsOnAction and some gains), so renaming one changes both the saved format and what
		/// listeners see.
		/// </summary>
		private const string XML_SettingAmpsOnAction = "AmpsOnAction";
		private const string XML_SettingPlaybackMasterGain = "PlaybackMasterGain";
		private const string XML_SettingPlaybackUsbInputGain = "PlaybackUsbInputGain";
		private const string XML_SettingPlaybackAnaInputGain = "PlaybackAnaInputGain";
		private const string XML_SettingPlaybackMixer1Gain = "PlaybackMixer1Gain";
		private const string XML_SettingPlaybackMixer2Gain = "PlaybackMixer2Gain";
		private const string XML_SettingPlaybackMixer3Gain = "PlaybackMixer3Gain";
		private const string XML_SettingPlaybackInputmode = "PlaybackInputmode";
		private const string XML_SettingDefaultStatusQueryInterval = "DefaultStatusQueryInterval";
        private const string XML_OnConnectDiagnosticsEnabled = "OnConnectDiagnosticsEnabled";
        
        #endregion Setting Name constants
        #endregion Private Constants

        #region Private Variables

        /// <summary>
        /// Used as the prefix of every trace message and of the SetGain exception text.
        /// </summary>
        private const string className = "ApbDevice";

        /// <summary>
        /// Starts at the same value as DEFAULT_AMPS_ON_ACTION. PutInStandbyMode reads it to choose
        /// between powering the amps off and keeping them powered but muted.
        /// </summary>
        private AmpsOnActionType ampsOnAction = AmpsOnActionType.AMP_POWER_ON;

        /// <summary>
        /// Each gain starts at the -1 sentinel. SetGainsForPlayback skips a gain until a setting or
        /// a setter gives it a real value.
        /// </summary>
        private double playbackMasterGain = DEFAULT_PLAYBACK_MASTER_GAIN;
        private double playbackUsbInputGain = DEFAULT_PLAYBACK_USB_INPUT_GAIN;
        private double playbackAnaInputGain = DEFAULT_PLAYBACK_ANA_INPUT_GAIN;
        private double playbackMixer1Gain = DEFAULT_PLAYBACK_MIXER1_GAIN;
        private double playbackMixer2Gain = DEFAULT_PLAYBACK_MIXER2_GAIN;
        private double playbackMixer3Gain = DEFAULT_PLAYBACK_MIXER3_GAIN;

		/// <summary>
		/// Set by RunDriverDiagnostics and cleared by the next ApbStatusResponse. While it is set,
		/// that reply's clip and fault counters are not added to the running totals.
		/// </summary>
		bool driverDiagnosticsJustRan = false;

        #endregion Private Variables

        #region Private Methods
        
		/// <summary>
		/// Goes through the VersionInfo setter, so the null version must be an ApbVersionInfo or
		/// the setter throws InvalidCastException.
		/// </summary>
		protected override void resetVersionInfo()
		{
			this.VersionInfo = ApbVersionInfo.NullVersion();
		}

		/// <summary>
		/// The direct cast means a reply of any other type throws InvalidCastException to the
		/// caller instead of producing a null version.
		/// </summary>
		protected override TeensyVersionInfo parseVersionResponse(IDeviceMessage commandResponse)
		{
			const string methodName = "::processConcreteBoardVersionResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			return Mapper.FromResponse((ApbVersionResponse)commandResponse);
		}

		protected override void handleBoardDisconnected()
		{
			string methodName = "::handleBoardDisconnected";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Cached gain, status and mute are reset after the base handler, so the UI does not
			// show stale board state while disconnected.
			base.handleBoardDisconnected();

			// New empty objects are stored rather than null, so readers such as the AmpClip
			// getter, which dereferences Status, keep working while disconnected.
			this.Gain = new MixerChain();
			this.Status = new ApbStatus();
			AmpMute = false;

		}
		protected override void handleValidVinDetected()
		{
			const string methodName = "::HandleValidVinDetected";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// The base handling runs first. The position query it queues is answered by an
			// ApbBoardResponse, which the ApbPosition branch of ProcessCommandResponse stores.
			base.handleValidVinDetected();

			// The position is queried once a valid input voltage appears.
			this.QueryApbPosition();

		}
		/// <summary>
		/// Losing Vin resets the same cached gain, status and mute as a disconnect, but without a
		/// trace entry.
		/// </summary>
		protected override void handleValidVinLost()
		{
			base.handleValidVinLost();

			this.Gain = new MixerChain();
			this.Status = new ApbStatus();
			AmpMute = false;

		}
		protected override void InitializeProperties()
		{
			// The base defaults run first, so the APB values below override any shared keys.
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			base.InitializeProperties();

			// The playback input mode starts as balanced FS; a value loaded from settings later
			// replaces it.
			this.PlaybackInputmode = ApbInputModeType.INPUTMODE_FS_BAL;
			// The three flags are written by key name, so these strings must match the keys their
			// getters and listeners use.
			this.UpdatePropertyValue("DiagnosticsActive", false);
			this.UpdatePropertyValue("IsUpdating", false);
			this.UpdatePropertyValue("IsFaulted", false);

            // On-connect diagnostics are off until settings turn them on.
            OnConnectDiagnosticsEnabled = false;

		}

		protected override void StartupQuery()
		{
			// Adds nothing beyond the base startup queries except the trace entry.
			string methodName = "::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			base.StartupQuery();
		}

		// Perform calculations on values when other values change.
		protected override void ProcessCalculatedProperties(string propKey)
		{
            // propKey names the property that just changed. The base rules run before the APB
            // rules, and each block below tests propKey on its own, so one key can trigger several
            // blocks.
            const string methodName = "::ProcessCalculatedProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            base.ProcessCalculatedProperties(propKey);

			// AmplifierActive depends on each of these keys, so a change to any one of them must
			// trigger the recalculation.
			if (propKey == "Power"
                || propKey == "AmpPower"
                || propKey == "AmpMute"
                || propKey == "InputMode"
                || propKey == "ValidVin"
                )
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName
                    + ": AmplifierActive will be recalculated because " + propKey + " changed.");
 
                // Example: Power, AmpPower and ValidVin are true, mute is false and the mode is
                // FS_BAL, so the result is true. A later "AmpMute" change to true recalculates the
                // value to false.
                this.UpdatePropertyValue("AmplifierActive", getAmplifierActive());
            }

			// Reset total faults when connection is established
			if (propKey == "ConnectionState" && this.ConnectionState == ConnectionStateType.Connected)
			{
				// Runs on every ConnectionState update that reports Connected, not only on the
				// first one, so each reconnect starts the totals again at zero.
				AmpTotalClipCounter = 0;
				AmpTotalFaultCounter = 0;
			}

            // Fault detection only runs for a status update with no live AmpFault or AmpClip bit
            // and no fatal fault; the inner checks then pick the first matching cause in priority
            // order: amp fault code, thermal alarm, thermal warning, driver fault code.
            if (propKey == "Status" &&
            	!Status.AmpFault &&
            	!Status.AmpClip &&
            	!IsFatallyFaulted)
			{
				if (propKey == "Status")
				{
                    // NONE belongs to AmpFaultType and is cast to the code enum, so the test
                    // compares underlying numbers. Example: a non-NONE amp fault code together
                    // with a thermal alarm yields only "Amplifier fault: ..." because the later
                    // branches are else-ifs.
                    if (this.Status.AmpFaultCode != (ApbAmpFaultCodeType)AmpFaultType.NONE)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName
                            + ": IsFaulted switching to TRUE because Status.AmpFaultCode=" + Status.AmpFaultCode.ToString());
						// The description is written before IsFaulted, so it is already in place
						// when IsFaulted changes.
						this.FaultDescription = "Amplifier fault: " + Status.AmpFaultCode.ToString();
                        this.IsFaulted = true;
                    }
                    else if (Status.ThermalShutdownAlarm)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName
  						   + ": IsFaulted switching to TRUE because Status.FaultCode=" + Status.FaultCode.ToString());
						this.FaultDescription = "Thermal shutdown alarm";
						this.IsFaulted = true;
                    }
                    else if (Status.ThermalShutdownWarning)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName
                            + ": IsFaulted switching to TRUE because Status.FaultCode=" + Status.FaultCode.ToString());
						this.FaultDescription = "Thermal shutdown warning";
						this.IsFaulted = true;
                    }
                    else if (this.Status.FaultCode != (FaultCodeType)AmpFaultType.NONE)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName
                            + ": IsFaulted switching to TRUE because Status.FaultCode=" + Status.FaultCode.ToString());
						// The driver fault code is quoted in the description so an empty or spaced
						// name is still visible in the text.
						this.FaultDescription = "Drivers fault: '" +  Status.FaultCode.ToString() + "'";
						this.IsFaulted = true;
                    }
				}
            }

			// IsFaulted is cleared only when all four fault sources are clear in the same status
			// update; a single remaining cause keeps it set.
			if (
				this.IsFaulted
				&& propKey == "Status"
                && Status.AmpFaultCode == (ApbAmpFaultCodeType)AmpFaultType.NONE
                && Status.FaultCode == (FaultCodeType)AmpFaultType.NONE
				&& !Status.ThermalShutdownAlarm
				&& !Status.ThermalShutdownWarning
                )
			{
				// The clear check does not look at Status.AmpFault or Status.AmpClip. Example: a
				// reply with AmpFault set but both codes NONE and no thermal flags skips detection
				// above and still clears IsFaulted here.
				this.FaultDescription = "";
				Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName 
										+ ": Status.AmpFaultCode, Status.FaultCode, Status.ThermalShutdownAlarm, Status.ThermalShutdownWarning cleared: IsFaulted is now FALSE");
				this.IsFaulted = false;
			}

		}

		protected override void ProcessCommandResponse(TeensyCommand command)
		{
			// Response types are tested first (status, monitor, gain, board). After them come
			// command types, whose branches act only when the reply carries CMD_OK.
			const string methodName = "::ProcessCommandResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Any exception inside is logged and swallowed. Property updates already made for this
			// reply stay applied, and the later ones are skipped.
			try
			{			

				if (command.Response is ApbStatusResponse)
				{

					ApbStatusResponse response = (ApbStatusResponse)command.Response;

					// These fields come straight from the raw response and are stored before the
					// mapped ApbStatus object. Every status reply also sets ValidVin to true,
					// whatever VdcIn is.
					this.UpdatePropertyValue("Power", response.PowerStatus);
					this.UpdatePropertyValue("AmpPower", response.AmpPowerStatus);
					this.UpdatePropertyValue("VoiceBoost", response.VoiceBoost);
					this.UpdatePropertyValue("BeamWidth", Mapper.FromResponse(response.BeamWidth));
					this.UpdatePropertyValue("InputMode", Mapper.FromCommandParameter(response.InputMode));
                    this.UpdatePropertyValue("ValidVin", true);
                    this.UpdatePropertyValue("SdCardPresent", response.SdCard);

					// Mapper builds the model status from the wire response. VdcIn and the alarm
					// flags are read from this local copy before it is stored.
					ApbStatus status = Mapper.FromResponse(response);

					VdcIn = status.VdcIn;

					// A reported amp fault or a non-NONE fault code queues a clear on the board;
					// the cleared state shows up only on a later status poll.
					if (status.AmpFault || status.AmpFaultCode != (ApbAmpFaultCodeType)AmpFaultType.NONE) this.ClearFaultAlarm();
					// The board resets its counters when an alarm is cleared, so each reply's
					// counter covers only the time since the last clear. Example: a reply with
					// clip counter 3 adds 3 and queues a clear; the next reply with counter 2
					// brings the total to 5.
					if (status.AmpClip) this.ClearClipAlarm();

					if (!StartupComplete)
					{
						// The first status reply marks startup as complete. Later replies leave
						// the flag unchanged.
						StartupComplete = true;
					}

					// Status is stored before AmpClip and the counter totals so
					// ProcessCalculatedProperties sees the new fault state when "Status" changes,
					// and the counter code below reads this same Status.
					this.UpdatePropertyValue("Status", status);

					// The "AmpClip" key is written to the store, but the AmpClip property getter
					// reads Status.AmpClip instead.
					this.UpdatePropertyValue("AmpClip", status.AmpClip);
					// Have to reset counters because ClearFault/ClearClip will reset value to 0
					if (this.Status.AmpClipCounter != 0 && !driverDiagnosticsJustRan)
					{
                        try
                        {
                            // AmpTotalClipCounter is a uint; the sum only throws OverflowException
                            // in a checked context, and the catch then pins the total at
                            // uint.MaxValue instead of wrapping.
                            AmpTotalClipCounter += Status.AmpClipCounter;
                        }
                        catch(System.OverflowException)
                        {
                            // Pinning at uint.MaxValue keeps the total at its maximum rather than
                            // letting it restart near zero.
                            AmpTotalClipCounter = uint.MaxValue;
                        }
					}
					// Have to reset counters because ClearFault/ClearClip will reset value to 0
					if (this.Status.AmpFaultCounter != 0 && !driverDiagnosticsJustRan)
					{
						// AmpTotalFaultCounter is an int with no overflow handling, unlike the
						// clip total above.
						AmpTotalFaultCounter += Status.AmpFaultCounter;
					}

					// The diagnostics flag only suppresses the first status response after
					// RunDriverDiagnostics; it is cleared here whether or not any counters were
					// non-zero.
					if (driverDiagnosticsJustRan)
						driverDiagnosticsJustRan = false;
				}
				else if (command.Response is ApbMonitorShowResponse)
				{

					ApbMonitorShowResponse response = (ApbMonitorShowResponse)command.Response;

					// The mapped monitor replaces the stored object as a whole. Fields are not
					// merged.
					ApbMonitor monitor = Mapper.FromResponse(response);

					this.UpdatePropertyValue("Monitor", monitor);
				}
				else if (command.Response is ApbGainShowResponse)
				{

					ApbGainShowResponse response = (ApbGainShowResponse)command.Response;

					// Like the monitor, the whole mixer chain is replaced. handleBoardDisconnected
					// and handleValidVinLost reset it to an empty chain.
					MixerChain gain = Mapper.FromResponse(response);

					this.UpdatePropertyValue("Gain", gain);
				}
				else if (command.Response is ApbBoardResponse)
				{

					ApbBoardResponse response = (ApbBoardResponse)command.Response;

					ApbPositionType position = Mapper.FromResponse(response.Position);

					// Stored under the key "ApbPosition", which is what the Position getter reads.
					this.UpdatePropertyValue("ApbPosition", position);

				}
				// Ignore this command response since it does not return an updated value
				else if (command is EventTestCommand)
				{
				}
				else if (command is InputModeCommand)
				{
					// State is changed only on CMD_OK; failures are logged and leave the previous
					// input mode in place.
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						// The new mode comes from the parameter that was sent, mapped back to
						// ApbInputModeType. The reply adds only its error code.
						ApbInputModeType inputMode = Mapper.FromCommandParameter(((InputModeCommand)command).InputMode);

						logTeensyEvent(string.Format("InputMode successfully set to {0}", inputMode), TraceEventType.Warning);
						this.UpdatePropertyValue("InputMode", inputMode);
					}
					else
					{
						if (command.Response != null)
						{
							logTeensyEvent("InputModeCommand failed. ErrorCode: " + ((TeensyResponse)command.Response).ErrorCode.ToString(), TraceEventType.Critical);
						}
						else
						{
							logTeensyEvent("InputModeCommand failed with empty response.", TraceEventType.Critical);
						}
					}
				}
				else if (command is PowerOnCommand)
				{
					// A null reply and a non-OK error code both take the failure path. They log
					// different messages, and neither changes Power.
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						logTeensyEvent("PowerOnCommand success!", TraceEventType.Warning);
						// A fault alarm may latch while the amp powers on, so a clear is queued
						// after every successful power-on.
						this.UpdatePropertyValue("Power", true);

						logTeensyEvent("Clear fault alarm that might been set during amp power-on.", TraceEventType.Verbose);
						this.ClearFaultAlarm();
					}
					else
					{
						if (command.Response != null) logTeensyEvent("PowerOnCommand failed. ErrorCode: " + ((TeensyResponse)command.Response).ErrorCode.ToString(), TraceEventType.Error);
						else logTeensyEvent("PowerOnCommand set command failed with empty response.", TraceEventType.Error);
					}
				}
				else if (command is VoiceBoostCommand)
				{
					// Unlike the power and mute branches, a failed or empty reply is neither
					// logged nor stored, so VoiceBoost keeps its old value silently.
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						bool voiceBoost = ((VoiceBoostCommand)command).VoiceBoostEnabled;
						this.UpdatePropertyValue("VoiceBoost", voiceBoost);
					}
				}
				else if (command is BeamWidthCommand)
				{
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						// The sent parameter is only ever 0 or 1 (see SetBeamWidth), so a
						// successful reply stores one of the two widths it maps to.
						ApbBeamWidthType beamWitdth = Mapper.FromResponse(((BeamWidthCommand)command).BeamWidth);

						this.UpdatePropertyValue("BeamWidth", beamWitdth);
					}
				}
				else if (command is PowerOffCommand)
				{
					// A successful power-off only sets Power false. No alarm clear is queued,
					// unlike power-on.
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						logTeensyEvent("PowerOffCommand success!", TraceEventType.Warning);
						this.UpdatePropertyValue("Power", false);
					}
					else
					{
						if (command.Response != null) logTeensyEvent("PowerOffCommand failed. ErrorCode: " + ((TeensyResponse)command.Response).ErrorCode.ToString(), TraceEventType.Error);
						else logTeensyEvent("PowerOffCommand failed with empty response.", TraceEventType.Error);
					}
				}
				else if (command is AmpPowerCommand)
				{
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						logTeensyEvent("AmpPowerCommand (Power=" + ((AmpPowerCommand)command).AmpPowerEnabled.ToString() + ") success!", TraceEventType.Warning);
						this.UpdatePropertyValue("AmpPower", ((AmpPowerCommand)command).AmpPowerEnabled);
						
						// Reads the value stored just above, so the power-on time is recorded only
						// when amps were turned on.
						if (AmpPower)
						{
							// DateTime.Now is local time. The timestamp is replaced on every
							// successful power-on and is kept after a power-off.
							ampPowerOnTime = DateTime.Now;
						}
					}
					else
					{
						if (command.Response != null) logTeensyEvent("AmpPowerCommand failed. ErrorCode: " + ((TeensyResponse)command.Response).ErrorCode.ToString(), TraceEventType.Error);
						else logTeensyEvent("AmpPowerCommand failed with empty response.", TraceEventType.Error);
					}
				}
				else if (command is AmpMuteCommand)
				{
					if (command.Response != null && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_OK)
					{
						logTeensyEvent("AmpMuteCommand (Mute=" + ((AmpMuteCommand)command).AmpMute.ToString() + ") success!", TraceEventType.Warning);
						// The stored mute comes from the command's own parameter. Status replies
						// never update AmpMute, so this branch and the disconnect and Vin-loss
						// resets are the only writers in this code.
						this.UpdatePropertyValue("AmpMute", ((AmpMuteCommand)command).AmpMute);
					}
					else
					{
						if (command.Response != null) logTeensyEvent("AmpMuteCommand failed. ErrorCode: " + ((TeensyResponse)command.Response).ErrorCode.ToString(), TraceEventType.Error);
						else logTeensyEvent("AmpMuteCommand failed with empty response.", TraceEventType.Error);
					}
				}

			}
			catch (Exception ex)
			{
				// The full exception text, including the stack trace, goes to the trace. The
				// caller gets no signal that processing stopped.
				string msg = ": Exception caught - " + ex.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_GENERAL_EXCEPTION, className + methodName + msg);
			}
		}

		protected override void runBoardSpecificDiagnostics(bool isOnConnectAutoRun)
		{
			const string methodName = "::runBoardSpecificDiagnostics";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // An automatic run on connect happens only when OnConnectDiagnosticsEnabled is set;
            // explicit runs ignore the setting.
            if (isOnConnectAutoRun && !OnConnectDiagnosticsEnabled)
            {
                logTeensyEvent("APB diagnostics auto-run on connect is disabled and will not be executed.", TraceEventType.Warning);
                return;
            }

			// Runs for explicit requests and for enabled on-connect runs. RunDriverDiagnostics
			// only queues commands, so the results come back later through ProcessCommandResponse.
			logTeensyEvent("Running Driver Diagnostics...", TraceEventType.Warning);
			RunDriverDiagnostics();

		}

        protected override void ToHashtable(Hashtable hashtable)
        {
			const string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // Hashtable.Add throws ArgumentException on a duplicate key, so the base must not add
            // any of these keys itself.
            base.ToHashtable(hashtable);
            
            // Enums and the bool are stored as strings to match the TryParse reads in
            // FromHashtable; the gains stay doubles because they are read back with a direct cast.
            hashtable.Add(XML_SettingAmpsOnAction,AmpsOnAction.ToString());
            hashtable.Add(XML_SettingPlaybackMasterGain,PlaybackMasterGain);
            hashtable.Add(XML_SettingPlaybackUsbInputGain,PlaybackUsbInputGain);
            hashtable.Add(XML_SettingPlaybackAnaInputGain,PlaybackAnaInputGain);
            hashtable.Add(XML_SettingPlaybackMixer1Gain,PlaybackMixer1Gain);
            hashtable.Add(XML_SettingPlaybackMixer2Gain,PlaybackMixer2Gain);
            hashtable.Add(XML_SettingPlaybackMixer3Gain,PlaybackMixer3Gain);
            hashtable.Add(XML_SettingPlaybackInputmode,PlaybackInputmode.ToString());
            hashtable.Add(XML_SettingDefaultStatusQueryInterval, DefaultStatusQueryInterval);
            hashtable.Add(XML_OnConnectDiagnosticsEnabled, OnConnectDiagnosticsEnabled.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
			const string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            try
            {
                // entry.Value.ToString() throws on a null value; the catch below logs it and the
                // setting keeps its previous value.
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_GENERAL_INFO_2,"ApbDevice FromHashTable -> Parsing config entry (key=" + entry.Key.ToString() + ", Value=" + entry.Value.ToString() + ")");
                 
                // A key that is not a string throws InvalidCastException here, and the catch below
                // logs it.
                string entryName = (string)entry.Key;
                
                switch (entryName)
                {
                    case XML_SettingAmpsOnAction:
                        AmpsOnActionType tmpAmpsOnAction;
                        // Enum.TryParse is case-sensitive in this overload. Example:
                        // "AMP_POWER_ON" parses and "amp_power_on" fails and only logs a warning.
                        // A numeric string also parses, even one that matches no named member.
                        if (Enum.TryParse((string)entry.Value,out tmpAmpsOnAction))
                            AmpsOnAction = tmpAmpsOnAction;
                        else
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": AmpsOnAction");
                        break;
                    case XML_SettingPlaybackMasterGain:
                        // The direct cast requires a boxed double; any other stored type throws
                        // InvalidCastException, which is caught below, so that setting keeps its
                        // previous value.
                        PlaybackMasterGain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackUsbInputGain:
                        PlaybackUsbInputGain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackAnaInputGain:
                        PlaybackAnaInputGain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackMixer1Gain:
                        PlaybackMixer1Gain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackMixer2Gain:
                        PlaybackMixer2Gain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackMixer3Gain:
                        PlaybackMixer3Gain = (double)entry.Value;
                        break;
                    case XML_SettingPlaybackInputmode:
                        ApbInputModeType tmpPlaybackInputmode;
                        // The string cast needs a stored string. The value written by ToHashtable
                        // is the enum name, so a round trip parses back to the same mode.
                        if (Enum.TryParse((string)entry.Value,out tmpPlaybackInputmode))
                            PlaybackInputmode = tmpPlaybackInputmode;
                        else
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": PlaybackInputmode");
                        break;
                    case XML_SettingDefaultStatusQueryInterval:
						// Parsed from ToString(), so both a stored int and a stored string work.
						int tmpStatusQueryInterval; 
						if (int.TryParse(entry.Value.ToString(), out tmpStatusQueryInterval))
						{
							DefaultStatusQueryInterval = tmpStatusQueryInterval;
						}
						else
							Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": DefaultStatusQueryInterval");
                        break;
                    case XML_OnConnectDiagnosticsEnabled:
                        bool tmpOnConnectDiagnosticsEnabled;
                        // bool.TryParse ignores case, so the "True"/"False" written by ToHashtable
                        // and lower-case values in hand-edited settings both load.
                        if (bool.TryParse(entry.Value.ToString(), out tmpOnConnectDiagnosticsEnabled))
                        {
                            OnConnectDiagnosticsEnabled = tmpOnConnectDiagnosticsEnabled;
                        }
                        else
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": OnConnectDiagnosticsEnabled");
                        break;
                    // Keys not handled here go to the base class so its own settings still load.
                    default:
                        base.FromHashtable(entry);
                        break;
                }
            }
            catch (Exception exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_GENERAL_EXCEPTION, "ApbDevice FromHashTable -> Entry parse raised an exception, some defaults might be assumed:\n" + exc.ToString() );
            }
        }

        private bool getAmplifierActive()
        {
            // The amplifier counts as active only when power, amp power and valid input voltage
            // are all on, it is not muted and an input mode is set. powerState is read here, not
            // the PowerState property, which maps to AmpPower.
            return this.powerState && this.AmpPower && this.AmpMute == false && InputMode != ApbInputModeType.INPUTMODE_MUTE && this.ValidVin == true;

        }

		/// <summary>
		/// Used by the ControlUnitPower setter. true queues a PowerOnCommand and false a
		/// PowerOffCommand, and Power changes only when the reply arrives.
		/// </summary>
		private void setControlUnitPower(bool value)
		{
			const string methodName = "::setPower";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			if (value) this.powerApbOn();
			else this.powerApbOff();
		}

        public void SetVoiceBoost(bool value)
        {
            const string methodName = "::setVoiceBoost";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // VoiceBoost is updated later, from this command's reply or from the next status
            // reply.
            this.AddCommandToTransmitQueue(new VoiceBoostCommand(value));
        }
        public void SetInputMode(ApbInputModeType value)
        {
            const string methodName = "::setInputMode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			logTeensyEvent("Setting input mode to " + value.ToString(), TraceEventType.Warning);

            // The enum is converted to the wire parameter here and back again in the
            // InputModeCommand reply branch, so both Mapper conversions must agree.
            this.AddCommandToTransmitQueue(new InputModeCommand(Mapper.ToCommandParameter(value)));
        }
        public void SetBeamWidth(ApbBeamWidthType value)
        {
            const string methodName = "::setBeamWidth";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// The board command takes only two beam widths: enum value 0 maps to 0 and every other
			// value maps to 1.
			this.AddCommandToTransmitQueue(new BeamWidthCommand((BeamWidthCommandParameterType)((int)(value) == 0 ? 0 : 1)));
        }

		/// <summary>
		/// A successful reply sets Power and also queues a fault-alarm clear.
		/// </summary>
		private void powerApbOn()
		{
			const string methodName = "::powerApbOn";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			logTeensyEvent("'Control-unit-like' powering ON APB", TraceEventType.Warning);

			AddCommandToTransmitQueue(new PowerOnCommand("apb"));
		}

		private void powerApbOff()
		{
			const string methodName = "::powerApbOff";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			logTeensyEvent("Powering OFF APB", TraceEventType.Warning);
			AddCommandToTransmitQueue(new PowerOffCommand());
		}

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// ApbIndex writes to the inherited properties store, so the base constructor must have
        /// created that store before this body runs.
        /// </summary>
        public ApbDevice(int apbIndex)
        {
            ApbIndex = apbIndex;
        }

        
		public override void QueryVersion()
		{
			const string methodName = "::QueryVersion";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// The reply is expected to be an ApbVersionResponse, since parseVersionResponse casts
			// it directly.
			ApbVersionCommand cmd = new ApbVersionCommand();
			AddCommandToTransmitQueue(cmd);
		}

		public void RunDriverDiagnostics()
		{
			const string methodName = "::RunDiagnostics";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Event test and status query are queued in this order, so the status reply that
			// follows the test is the one the diagnostics flag suppresses from the counter totals.
			AddCommandToTransmitQueue(new EventTestCommand());

			// Set after queuing but before the status query, so the flag is already set when that
			// response is processed.
			driverDiagnosticsJustRan = true;

			QueryStatus();

		}

		/// <summary>
		/// The answer is an ApbBoardResponse, whose position ends up in the Position property.
		/// </summary>
		public void QueryApbPosition()
		{
			const string methodName = "::QueryVersion";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			BoardCommand cmd = new BoardCommand();
			AddCommandToTransmitQueue(cmd);
		}

		public override void QueryStatus()
        {
            const string methodName = "::QueryStatus";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // Each reply runs the ApbStatusResponse branch. That branch updates the counters, may
            // queue alarm clears and, through the "Status" key, drives fault detection.
            AddCommandToTransmitQueue(new ApbStatusCommand());
		}

		public void PutApbOnPlaybackMode()
		{
            const string methodName = "::PutApbInPlaybackMdoe";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// The input mode is queued before the gains. The gains follow PlaybackInputmode, not
			// the board's current InputMode, so both refer to the same configured mode.
			SetInputMode(PlaybackInputmode);
			SetGainsForPlayback();
		}

		public void ClearAllAlarms()
		{
            const string methodName = "::ClearAllAlarms";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Nine clear commands are queued one after another. The board's counters and flags
			// reset only as each command is processed, so the next status reply may still show
			// some set.
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.AMP_FAULT));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.AMP_CLIP));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.VIN_10));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.VIN_20));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.VIN_60));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.VIN_DELTA));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.TEMP_ALARM));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.TEMP_WARNING));
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.TEMP_DELTA));

			// The host-side totals are reset together with the board alarms.
			AmpTotalClipCounter = 0;
			AmpTotalFaultCounter = 0;
		}

		public void ClearFaultAlarm()
		{
			const string methodName = "::ClearFaultAlarm";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Clears only the amp fault alarm, which also resets the board's fault counter to 0
			// and keeps the per-reply counter addition correct.
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.AMP_FAULT));
		}

		public void ClearClipAlarm()
		{
			const string methodName = "::ClearClipAlarm";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Clears only the clip alarm. It is queued by each status reply that reports AmpClip.
			AddCommandToTransmitQueue(new ApbAlarmCommand(ApbAlarmCommandParamterType.ALARM_CLEAR, ApbAlarmParameterType.AMP_CLIP));
		}

		public void SetGainsForPlayback()
		{
			const string methodName = "::SetGainsForPlayback";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // A gain of -1 (the DEFAULT_* value) means "not configured" and is never sent; SetGain
            // would reject it because it is below GAIN_VALUE_MINIMUM.
            if (PlaybackMasterGain != DEFAULT_PLAYBACK_MASTER_GAIN) SetMasterGain(PlaybackMasterGain);

			// In USB mode the analog paths are forced to 0 so only the USB input reaches the mixer
			// chain; the analog branch below does the reverse.
			if (PlaybackInputmode == ApbInputModeType.INPUTMODE_USB)
			{
                string tmpGainMsg = string.Format("MASTER:{0}, USB={1}, MIXER2_USB:{2}, ANAIN:0, MIXER3_USB:{3}, MIXER1_ANALOG:0, MIXER3_CHANNEL0:0", PlaybackMasterGain, PlaybackUsbInputGain, PlaybackMixer2Gain, PlaybackMixer3Gain);
                logTeensyEvent("Setting APB Gains (-1 means not set): " + tmpGainMsg, TraceEventType.Warning);

				// Forced zero gains are queued even when every configured gain is still -1, so the
				// unused input path is always silenced in these two modes.
				SetGain(ApbInputGainMixerType.GAIN_ANAIN, 0f);
				
				if (PlaybackUsbInputGain != DEFAULT_PLAYBACK_USB_INPUT_GAIN) SetGain(ApbInputGainMixerType.GAIN_USB, PlaybackUsbInputGain);
				
				if (PlaybackMixer2Gain != DEFAULT_PLAYBACK_MIXER2_GAIN) SetGain(ApbInputGainMixerType.GAIN_MIXER2_USB, PlaybackMixer2Gain);
                if (PlaybackMixer3Gain != DEFAULT_PLAYBACK_MIXER3_GAIN) SetGain(ApbInputGainMixerType.GAIN_MIXER3_USB, PlaybackMixer3Gain);

				SetGain(ApbInputGainMixerType.GAIN_MIXER1_ANALOG, 0f);
				SetGain(ApbInputGainMixerType.GAIN_MIXER3_CHANNEL0, 0f);
			}
			else if (PlaybackInputmode == ApbInputModeType.INPUTMODE_FS_UNBAL ||
					 PlaybackInputmode == ApbInputModeType.INPUTMODE_FS_BAL)
			{
                string tmpGainMsg = string.Format("MASTER:{0}, USB=0, MIXER2_USB:0, ANAIN:{1}, MIXER3_USB:0, MIXER1_ANALOG:{2}, MIXER3_CHANNEL0:{3}", PlaybackMasterGain, PlaybackAnaInputGain, PlaybackMixer1Gain, PlaybackMixer3Gain);
                // Any other input mode (e.g. NONE) sends no gain commands besides the master gain.
                logTeensyEvent("Setting APB Gains (-1 means do not set): " + tmpGainMsg, TraceEventType.Warning);

				// In analog modes the same PlaybackMixer3Gain is sent to MIXER3_CHANNEL0 instead
				// of MIXER3_USB, and the USB mixer entries are zeroed.
				SetGain(ApbInputGainMixerType.GAIN_USB, 0f);
				
                if (PlaybackAnaInputGain != DEFAULT_PLAYBACK_ANA_INPUT_GAIN) SetGain(ApbInputGainMixerType.GAIN_ANAIN, PlaybackAnaInputGain);

                if (PlaybackMixer1Gain != DEFAULT_PLAYBACK_MIXER1_GAIN) SetGain(ApbInputGainMixerType.GAIN_MIXER1_ANALOG, PlaybackMixer1Gain);
                
                if (PlaybackMixer3Gain != DEFAULT_PLAYBACK_MIXER3_GAIN) SetGain(ApbInputGainMixerType.GAIN_MIXER3_CHANNEL0, PlaybackMixer3Gain);

				SetGain(ApbInputGainMixerType.GAIN_MIXER3_USB, 0f);
				SetGain(ApbInputGainMixerType.GAIN_MIXER2_USB, 0f);
			}

		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_GENERAL_INFO_2, className + methodName);

			try
			{
				// The base settings load first, so the fallbacks below see the names and intervals
				// it produced.
				base.LoadOptionSettings();
				
				if (string.IsNullOrEmpty(this.DeviceName))
				{
					// Only an empty or null name is replaced. A name set by the base or by
					// settings is kept.
					DeviceName = DataManager.Instance.SettingDefaultApbDeviceName;
				}
				// A description still equal to the built-in default is replaced with the
				// configured APB default.
				if (string.IsNullOrEmpty(this.DeviceDescription) || this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
				{
					DeviceDescription = DataManager.Instance.SettingDefaultApbDeviceDescription;
				}

				// Timeout and retry count are overwritten from DataManager on every successful
				// run, whatever values were stored before.
				ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultApbResponseTimeout;
				ResponseTimeoutRetries = DataManager.Instance.SettingDefaultApbRetryAttempts;

				// Zero or a negative interval falls back to
				// DEFAULT_APB_STATUS_TIMER_INTERVAL as the status poll period.
				if (DefaultStatusQueryInterval > 0)
					StatusTimerInterval = DefaultStatusQueryInterval;
				else
					StatusTimerInterval = DEFAULT_APB_STATUS_TIMER_INTERVAL;
			}
			catch (Exception ex)
			{
				// A failure here leaves any values already assigned in place and the rest at their
				// previous values. The method returns normally.
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_GENERAL_EXCEPTION, className + methodName + ": Error loading option settings: " + ex.ToString());
				// Continue on
			}
		}

		public void QueryGain()
		{
			// The reply is an ApbGainShowResponse, which replaces the whole Gain mixer chain.
			AddCommandToTransmitQueue(new GainShowCommand(GainChannelParameterType.NOT_SET));
		}
		public void SetMasterGain(double value)
		{
			const string methodName = "::SetMasterGain";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);
			// The master gain uses the same 0..1 check as every other channel.
			this.SetGain(ApbInputGainMixerType.GAIN_MASTER, value);
		}
		public void SetGain(ApbInputGainMixerType channel, double value)
		{
            const string methodName = "::SetGain";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

			// Range 0..1 inclusive. An out-of-range value throws before anything is queued, so a
			// bad value partway through SetGainsForPlayback leaves the gains before it already
			// queued.
			if (value < GAIN_VALUE_MINIMUM || value > GAIN_VALUE_MAXIMUM)
				throw new ArgumentOutOfRangeException(className + methodName + ": Gain out of range: " + value.ToString() + ", min: " + GAIN_VALUE_MINIMUM.ToString() + ", max: " + GAIN_VALUE_MAXIMUM.ToString());

			// Example: 1.0 is accepted and queued, while 1.01 and the -1 sentinel both throw
			// before this line.
			logTeensyEvent(string.Format("Setting gain to {0} for channel {1}", value, channel.ToString()), TraceEventType.Verbose);
			AddCommandToTransmitQueue(new GainSetCommand(Mapper.ToCommandParameter(channel), value));
		}

        public void SetAmpPower(bool powerOn)
        {
            const string methodName = "::SetAmpPower";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // Both log messages say APB, but the command only switches amp power. AmpPower and
            // ampPowerOnTime update when the reply arrives.
            if (powerOn) logTeensyEvent("Powering ON APB", TraceEventType.Warning);
            else logTeensyEvent("Powering Off APB", TraceEventType.Warning);

			AddCommandToTransmitQueue(new AmpPowerCommand(powerOn));
        }

        public void SetAmpMute(bool value)
        {

            const string methodName = "::SetAmpMute";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            if (value) logTeensyEvent("Muting APB", TraceEventType.Warning);
            else logTeensyEvent("UnMuting APB", TraceEventType.Warning);

			// AmpMute changes only on a CMD_OK reply to this command.
			AddCommandToTransmitQueue(new AmpMuteCommand(value));

        }

		public void PutInStandbyMode()
		{
			const string methodName = "::PutInStandbyMode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERAL_INFO_1, className + methodName);

            // AMP_POWER_ON turns amp power off on standby; any other action keeps amps powered but
            // muted.
            if (this.AmpsOnAction != AmpsOnActionType.AMP_POWER_ON) this.SetAmpPower(true);
            else this.SetAmpPower(false);
			
            this.SetInputMode(PlaybackInputmode);
			this.SetAmpMute(true);

			// Gains are queued after input mode and mute, so the board receives them in that
			// order.
			this.SetGainsForPlayback();
		}
        #endregion Public Methods

        #region Public Constants

		/// <summary>
		/// Public limits and defaults. LoadOptionSettings compares DeviceDescription with
		/// DEFAULT_DEVICE_DESCRIPTION to decide whether to replace it.
		/// </summary>
		public const string DEFAULT_DEVICE_NAME = "APB";
		public const string DEFAULT_DEVICE_DESCRIPTION = "APB Device";
		/// <summary>
		/// The gain range used by SetGain. Both ends are inclusive.
		/// </summary>
		public const double GAIN_VALUE_MINIMUM = 0d;
		public const double GAIN_VALUE_MAXIMUM = 1d;

		public const AmpsOnActionType DEFAULT_AMPS_ON_ACTION = AmpsOnActionType.AMP_POWER_ON;

		/// <summary>
		/// -1f converts to exactly -1.0 as a double, so the != tests in SetGainsForPlayback match a
		/// saved -1 exactly.
		/// </summary>
		public const double DEFAULT_PLAYBACK_MASTER_GAIN = -1f;
		private const double DEFAULT_PLAYBACK_USB_INPUT_GAIN = -1f;
		private const double DEFAULT_PLAYBACK_ANA_INPUT_GAIN = -1f;
		private const double DEFAULT_PLAYBACK_MIXER2_GAIN = -1f;
		private const double DEFAULT_PLAYBACK_MIXER1_GAIN = -1f;
		private const double DEFAULT_PLAYBACK_MIXER3_GAIN = -1f;
		private const ApbInputModeType DEFAULT_PLAYBACK_INPUTMODE = ApbInputModeType.INPUTMODE_FS_BAL;

		/// <summary>
		/// Used by LoadOptionSettings when DefaultStatusQueryInterval is not positive.
		/// </summary>
		private const int DEFAULT_APB_STATUS_TIMER_INTERVAL = 1000;

		private const int DEFAULT_AMP_POWERON_ALARM_IGNORE_SECONDS = 5;

        private const bool DEFAULT_ON_CONNECT_DIAGNOSTICS_ENABLED = false;

        #endregion Public Constants

        #region Public Properties

		#region Base Properties

		public override TeensyVersionInfo VersionInfo
		{
			get
			{
				// The VersionInfo setter accepts only ApbVersionInfo and throws otherwise, so the
				// typed read here matches what is stored.
				return properties.GetValueOrDefault<ApbVersionInfo>("VersionInfo");
			}
			protected set 
			{  
				var versionInfo = value as ApbVersionInfo;
				if (versionInfo != null)
				{
    				// The typed value is stored, so the getter's GetValueOrDefault<ApbVersionInfo>
    				// reads back the same object.
    				this.UpdatePropertyValue("VersionInfo",versionInfo);
				}
				else
				{
					throw new InvalidCastException("value is not of type ApbVersionInfo");
				}
			}
		}

        public bool IsOnline
        {
            get
            {
                // Online requires both a connection and a valid input voltage; a connected board
                // without Vin is offline.
                return this.ConnectionState == CommonLibrary.Devices.ConnectionStateType.Connected && this.ValidVin == true;
            }
        }

		public override bool ValidVin
		{
			protected set 
			{
				// Forwards to the base unchanged. The override only re-declares the property for
				// this class.
				base.ValidVin = value;
			}
			get 
			{
				return base.ValidVin;
			}
		}

        public override CommonLibrary.Devices.ConnectionStateType ConnectionState
        {
            protected set 
            {
                // Forwards to the base unchanged. ProcessCalculatedProperties reacts to the
                // resulting "ConnectionState" key.
                base.ConnectionState = value;
            }
            get 
            {
                return base.ConnectionState;
            }
        }

        public int ApbIndex
        {
            get
            {
                // Set once by the constructor, written with AddOrUpdate rather than
                // UpdatePropertyValue.
                return properties.GetValueOrDefault<int>("ApbIndex");
            }
            set
            {
                properties.AddOrUpdate("ApbIndex",value);
            }
        }
        public int DefaultStatusQueryInterval
        {
            get
            {
                // The store key is the settings name. The value is written by FromHashtable and
                // read by LoadOptionSettings to pick the status timer interval.
                return properties.GetValueOrDefault<int>(XML_SettingDefaultStatusQueryInterval);
            }
            set
            {
				properties.AddOrUpdate(XML_SettingDefaultStatusQueryInterval,value);
            }
        }

		public override string DeviceType
		{
			get
			{
				// A fixed type name for the board. It also matches the argument passed to
				// PowerOnCommand.
				return "apb";
			}
		}

        [System.Xml.Serialization.XmlIgnore]
        public bool ControlUnitPower
        {
            get
            {
				return properties.GetValueOrDefault<bool>("ControlUnitPower");
            }
            // Setting this only queues a power-on or power-off command; nothing in this class
            // stores the value read by the getter.
            set
            {
				setControlUnitPower(value);
                
            }
        }

		[System.Xml.Serialization.XmlIgnore]
		public ApbStatus Status
		{
			get
			{
				// Replaced by every status reply and reset to a new empty ApbStatus on disconnect
				// or Vin loss.
				return properties.GetValueOrDefault<ApbStatus>("Status");
			} 
			set
			{  
				this.UpdatePropertyValue("Status",value);
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool AmplifierActive
		{
			get
			{
				// Recalculated by ProcessCalculatedProperties whenever one of its input keys
				// changes, so a value set through the public setter lasts only until the next such
				// change.
				return properties.GetValueOrDefault<bool>("AmplifierActive");
			} 
			set
			{  
				this.UpdatePropertyValue("AmplifierActive",value);
			}
		}	

		public bool AmpClip
		{
			get
			{
                // Status must be set before this is read; it is a pass-through of the last status
                // response.
                return this.Status.AmpClip;
			}
		}

		public MixerChain Gain
		{
			get
			{
				// Filled only from gain show replies, so it stays empty after a reset until
				// QueryGain is answered.
				return properties.GetValueOrDefault<MixerChain>("Gain");
			}
			private set
			{  
				this.UpdatePropertyValue("Gain",value);
			}
		}

        /// <summary>
        /// PowerState maps to amp power. Setting it only queues a command; the value changes once
        /// the AmpPowerCommand response arrives.
        /// </summary>
        public override bool PowerState
        {
            get
            {
                return this.AmpPower;
            }
            set
            {
                this.SetAmpPower(value);
            }
        }
        
        public bool AmpPower
		{
			get
			{
				// Written from status replies and from successful AmpPowerCommand replies.
				// PowerState reads this value.
				return properties.GetValueOrDefault<bool>("AmpPower");
			}
			private set
			{  
				this.UpdatePropertyValue("AmpPower",value);
			}
		}

		public bool AmpMute
		{
			get
			{
				return properties.GetValueOrDefault<bool>("AmpMute");
			}
			private set
			{  
				this.UpdatePropertyValue("AmpMute",value);
			}
		}
		
		[System.Xml.Serialization.XmlIgnore]
		public bool VoiceBoost
		{
			get
			{
				// Written from status replies and from successful VoiceBoostCommand replies.
				return properties.GetValueOrDefault<bool>("VoiceBoost");
			}
			private set
			{  
				this.UpdatePropertyValue("VoiceBoost",value);
			}
		}

		public ApbMonitor Monitor
		{
			get
			{
				// Written only by monitor show replies.
				return properties.GetValueOrDefault<ApbMonitor>("Monitor");
			}
			private set
			{  
				this.UpdatePropertyValue("Monitor",value);
			}
		}

		public ApbPositionType Position
		{
			get
			{
				// The key "ApbPosition" differs from the property name, so listeners must watch
				// that key.
				return properties.GetValueOrDefault<ApbPositionType>("ApbPosition");
			}
			private set
			{  
				this.UpdatePropertyValue("ApbPosition",value);
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public ApbBeamWidthType BeamWidth
		{
			get
			{
				// Written from status replies through Mapper, and from successful BeamWidthCommand
				// replies.
				return properties.GetValueOrDefault<ApbBeamWidthType>("BeamWidth");
			}
			private set
			{  
				this.UpdatePropertyValue("BeamWidth",value);
			}
        }

        public bool OnConnectDiagnosticsEnabled
        {
            get
            {
				// The property-store key is also the settings key, so the same name is used in
				// memory and in saved settings.
				return properties.GetValueOrDefault<bool>(XML_OnConnectDiagnosticsEnabled);
            }
            set
            {
				this.UpdatePropertyValue(XML_OnConnectDiagnosticsEnabled, value);
            }
        }

		#endregion Base Properties

		/// <summary>
		/// Recorded on each successful amp power-on.
		/// </summary>
		private DateTime ampPowerOnTime;

		[System.Xml.Serialization.XmlIgnore]
		public ApbInputModeType InputMode
		{
			get
			{
				// The board's current mode, taken from status and InputModeCommand replies.
				// PlaybackInputmode is the configured mode sent by SetInputMode.
				return properties.GetValueOrDefault<ApbInputModeType>("InputMode");
			}
			private set
			{  
				this.UpdatePropertyValue("InputMode",value);
			}
		}
         
        #region Gain properties
        
		[System.Xml.Serialization.XmlIgnore]
        public double PlaybackMasterGain
        {
            get { return playbackMasterGain; }
            set
            {
                // No range check is made here. A value outside 0..1 other than -1 is accepted and
                // throws only when SetGainsForPlayback sends it.
                if (playbackMasterGain != value)
                {
                    playbackMasterGain = value;
                    OnPropertyChanged(XML_SettingPlaybackMasterGain);
                }
            }
        }
        public double PlaybackUsbInputGain
        {
            get { return playbackUsbInputGain; }
            set
            {
                // Notifies under the settings key only when the value actually changes, like the
                // other gain setters.
                if (playbackUsbInputGain != value)
                {
                    playbackUsbInputGain = value;
                    OnPropertyChanged(XML_SettingPlaybackUsbInputGain);
                }
            }
        }

        public double PlaybackAnaInputGain
        {
            get { return playbackAnaInputGain; }
            set
            {
                if (playbackAnaInputGain != value)
                {
                    playbackAnaInputGain = value;
                    OnPropertyChanged(XML_SettingPlaybackAnaInputGain);
                }
            }
        }

        public double PlaybackMixer1Gain
        {
            get { return playbackMixer1Gain; }
            set
            {
                if (playbackMixer1Gain != value)
                {
                    playbackMixer1Gain = value;
                    OnPropertyChanged(XML_SettingPlaybackMixer1Gain);
                }
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public double PlaybackMixer2Gain
        {
            get { return playbackMixer2Gain; }
            set
            {
                if (playbackMixer2Gain != value)
                {
                    playbackMixer2Gain = value;
                    // The change notification uses "Mixer2Gain", not the settings key
                    // "PlaybackMixer2Gain"; listeners must watch this exact name.
                    OnPropertyChanged("Mixer2Gain");
                }
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public double PlaybackMixer3Gain
        {
            get { return playbackMixer3Gain; }
            set
            {
                if (playbackMixer3Gain != value)
                {
                    playbackMixer3Gain = value;
                    // The change notification uses "Mixer3Gain", not the settings key
                    // "PlaybackMixer3Gain".
                    OnPropertyChanged("Mixer3Gain");
                }
            }
        }
        #endregion Gain properties

		[System.Xml.Serialization.XmlIgnore]
		public int AmpTotalFaultCounter
		{
			get
			{
				// Incremented from status replies, and set to 0 on connect and by ClearAllAlarms.
				return properties.GetValueOrDefault<int>("AmpTotalFaultCounter");
			}
			set
			{  
				this.UpdatePropertyValue("AmpTotalFaultCounter",value);
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public uint AmpTotalClipCounter
		{
			get
			{
				// Incremented from status replies and pinned at uint.MaxValue on overflow. Set to
				// 0 on connect and by ClearAllAlarms.
				return properties.GetValueOrDefault<uint>("AmpTotalClipCounter");
			}
			set
			{  
				this.UpdatePropertyValue("AmpTotalClipCounter",value);
			}
		}
	
        public ApbInputModeType PlaybackInputmode
        {
            get
            {
                // Set to FS_BAL by InitializeProperties, may be overwritten by FromHashtable, and
                // used by SetGainsForPlayback to choose the gain routing.
                return properties.GetValueOrDefault<ApbInputModeType>(XML_SettingPlaybackInputmode);
            }
            set
            {
				this.UpdatePropertyValue(XML_SettingPlaybackInputmode, value);
            }
        }
		[System.Xml.Serialization.XmlIgnore]
		public AmpsOnActionType AmpsOnAction
		{
			get
			{
				return ampsOnAction;
			}
			set
			{
				// Notifies under the settings key only when the value actually changes.
				if (ampsOnAction != value)
				{
					ampsOnAction = value;
					OnPropertyChanged(XML_SettingAmpsOnAction);
				}
			}
		}

        #endregion Public Properties
    }
}
