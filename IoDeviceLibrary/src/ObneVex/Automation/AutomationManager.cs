/*
 * Routes property-change notifications from individual devices, the multicaster and the device
 * manager to the automation events held in the base class's Events collection. Depending on the
 * event type and property, it either calls the event's Execute or clears its IsActive flag once
 * the related audio stream is found stopped. Events enter the collection through ImportEvent,
 * which builds them from configuration strings, or through AddEvent, which builds them from
 * hashtable entries. Abort stops group playback and deactivates playback events. Both constructors
 * call initializeProperties, which creates the executedAlerts list used by the "Alerts" handler
 * and sets the trace levels used when reporting execution results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Protocol.XML.CAP;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using IoDeviceLibrary.Devices;
using ObneVex.Devices;
using MassNotificationLibrary.Devices;
using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;

namespace ObneVex.Automation
{
	/// <summary>
	/// Class <c>AutomationManager</c> is a concrete class that specializes the 
	/// AutomationManager by implementing the pure virtual methods not implemented 
	/// in CommonLibrary. Inherits from class <see cref="CommonLibrary.Automation.AutomationManager"/>.
	/// </summary>
	[ComVisible(false)]
	[XmlRoot("AutomationManager")]
	public class AutomationManager : CommonLibrary.Automation.AutomationManager
	{
		/// <summary>
		/// Hands the device manager to the base class and then runs initializeProperties, so
		/// executedAlerts exists before any device-manager notification can reach the "Alerts"
		/// branch.
		/// </summary>
		public AutomationManager(IDeviceManager deviceManager) : base(deviceManager)
		{
            String methodName = "::AutomationManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
			initializeProperties();
		}

        /// <summary>
        /// Handles importing Evnets from a configuration file.
        /// </summary>
        public override void ImportEvent(String name, string trigger, String action, string enabled)
        {
            String methodName = "::ImportEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

            // Event.Create parses the configuration strings and links the event to DeviceManager.
            // A null result throws, so an entry that cannot be built stops the import instead of
            // being skipped.
            IEvent _event = Event.Create(name, trigger, action, enabled, DeviceManager);
            if (_event == null)
            {
                throw new ArgumentNullException(className + methodName + ": event == null");
            }

            AddEvent(_event); 
        }

		/// <summary>
		/// Acts only when DeviceManager is a TelvotecGroupManager; with any other manager the call
		/// returns without stopping anything or changing any event.
		/// </summary>
		public override void Abort()
		{
            String methodName = "::Abort";
            Debugging.TRACE_EVENT(TraceEventType.Critical, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

            TelvotecGroupManager lrm = DeviceManager as TelvotecGroupManager;
			if (null == lrm) { return; }

			// Stopping comes before the flag reset. The loop then clears IsActive only on
			// EventAudioPlayback events, so input, schedule, fault and CAP events keep their
			// current active state.
			lrm.Stop(null);

			foreach (IEvent _event in Events)
			{
				if (!(_event is EventAudioPlayback)) { continue; }
				EventAudioPlayback audio_ev = (EventAudioPlayback) _event;
				audio_ev.IsActive = false;
			}
		}

		/// <summary>
		/// This default constructor is only used when importing AutomationManager
		/// from XML. If we follow the instantiation with an import right away it should 
		/// be okay.
		/// </summary>
		protected AutomationManager()
		{
            String methodName = "::AutomationManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
			// The XML import reads ReadXmlEndElementName, and alert handling uses executedAlerts,
			// so this parameterless path needs the same initialisation as the public constructor.
			initializeProperties();
		}

		protected override void HandleDevicePropertyChanged(object sender, CommonLibrary.Devices.DevicePropertyChangedEventArgs e)
		{
            string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

            // With no events registered, nothing could react, so the method exits before any
            // property checks.
            if (EventCount <= 0) 
            { return; }

			if (null == e || String.IsNullOrEmpty(e.PropertyName))
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.Debugging.Critical_Errors, className + methodName + ": e == null || String.IsNullOrEmpty(e.PropertyName)");
				return;
			}

			// These statistics properties are dropped before the event loop, so no event's Execute
			// ever sees them.
			if (e.PropertyName == "ControlDataStats"
				|| e.PropertyName == "DataStats"
                || e.PropertyName == "NetworkPingStatistics"
				|| e.PropertyName == "AudioStreamProperties"
				|| e.PropertyName == "AudioStreamStatistics")
			{
				return;
			}

			// the general thread state is different from any of the audio-related thread states.
			if (e.PropertyName == "ThreadState") { return; } // the audio-related thread states

			foreach (IEvent _event in Events)
			{
				// Disabled events are ignored. EventAudioPlayback events are skipped here because
				// this handler never executes them; they are driven from the multicaster and
				// device-manager handlers.
				if (!_event.Enabled) { continue; }

				if (_event is EventAudioPlayback) { continue; }
				else if (_event is EventInputChange)
				{
					EventInputChange input_ev = (EventInputChange) _event;

					// For StartupComplete the input event is not executed. Its trigger is re-armed
					// only when the manager is armed, the sender is an ITelvotecIoDevice whose
					// Guid matches the trigger's DeviceGuid, and that device's IoDevice reports
					// StartupComplete.
					if (e.PropertyName == "StartupComplete")
					{
						if (!IsArmed) { continue; }
						if (!(sender is ITelvotecIoDevice)) { continue; }

						ITelvotecIoDevice telvotec_io_dev = (ITelvotecIoDevice) sender;
						if (input_ev.InputTrigger.DeviceGuid != telvotec_io_dev.Guid) { continue; }

						// not sure what kind of device, but it has the startup complete property and we need
						// to re-arm the event.
						if (null != telvotec_io_dev.IoDevice && telvotec_io_dev.IoDevice.StartupComplete)
						{
							input_ev.InputTrigger.Arm(telvotec_io_dev.IoDevice);
						}
					}
					else if (sender is IDiscreteIoDevice)
					{
						// Discrete I/O changes go straight to Execute with the sending device.
						// Successes are traced at executionSucceededTraceLevel. A failure is
						// traced only if LastFailure is non-empty and does not contain
						// "PropertyName: ".
						if (input_ev.Execute(sender, e))
						{
							Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + input_ev.ToString());
						}
						else
						{
							if (!String.IsNullOrEmpty(input_ev.LastFailure) && !input_ev.LastFailure.Contains("PropertyName: "))
							{
								Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + input_ev.Name + ": " + input_ev.LastFailure);
							}
						}
					}
					else if (sender is IAudioStreamerDevice)
					{
						// Need to track this because these devices, while in charge of
						// playback, are not a part of a group. How do I trigger active state
						// resetting?
						if (e.PropertyName != Debugging.KEY_AudioStreamState) { continue; }	// records attempting to disable after completion

						// Only an input event that is still active and whose action is an
						// AudioPlaybackAction can be reset by a streamer's state change.
						if (!input_ev.IsActive) { continue; }

						AudioPlaybackAction audio_act = input_ev.Action as AudioPlaybackAction;
						if (null == audio_act) { continue; }

						// we deduce which device set the state to stopped by matching the endpoints
						IAudioStreamerDevice audio_dev = sender as IAudioStreamerDevice;
						if (null == audio_dev) { continue; }

						// The stream port normally comes from StreamPort. A TelvotecMnsDeviceGen2
						// overrides it with AudioStreamerStreamPort, and that port is the one
						// compared with the action's endpoint.
						int port = audio_dev.StreamPort;

						TelvotecMnsDeviceGen2 mns_dev_gen2 = audio_dev as TelvotecMnsDeviceGen2;
						if (null != mns_dev_gen2) { port = mns_dev_gen2.AudioStreamerStreamPort; }

						NetworkDeviceEndPoint ep = new NetworkDeviceEndPoint(audio_dev.RemoteIpAddress, port);
						// When the endpoints differ, the event is still treated as matching if the
						// addresses agree and the action's port is 0. For example, an action
						// endpoint with the device's address and port 0 matches a device streaming
						// on port 5004. An action on port 6000, or any different address, is
						// skipped.
						if (audio_act.EndPoint != ep)
						{
							if (audio_act.EndPoint.Address.ToString() != ep.Address.ToString())
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.INFO_Automation, className + methodName + ": action.EndPoint != ep: " + audio_act.EndPoint.ToString() + "," + ep.ToString());
								continue;
							}

							if (audio_act.EndPoint.Port != 0)
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.INFO_Automation, className + methodName + ": action.EndPoint.Port != 0");
								continue;
							}
						}

						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.INFO_Automation, className + methodName + ": action.EndPoint == ep: " + audio_act.EndPoint.ToString() + "," + ep.ToString());

						// Only a Stopped stream state clears IsActive; other states leave the
						// event active.
						if (audio_dev.AudioStreamProperties.State == AudioStateType.Stopped)
						{
							input_ev.IsActive = false;
						}
					}
				}
				else if (_event is EventSchedule)
				{
					// Schedule events follow the same reset path as input events, except that the
					// endpoint must match exactly. There is no address-only or port-0 fallback
					// here.
					if (sender is IAudioStreamerDevice)
					{
						// Need to track this because these devices, while in charge of
						// playback, are not a part of a group. How do I trigger active state
						// resetting?
						if (e.PropertyName != Debugging.KEY_AudioStreamState) { continue; }	// records attempting to disable after completion

						EventSchedule input_ev = _event as EventSchedule;

						if (!input_ev.IsActive) { continue; }

						AudioPlaybackAction audio_act = input_ev.Action as AudioPlaybackAction;
						if (null == audio_act) { continue; }

						// we deduce which device set the state to stopped by matching the endpoints
						IAudioStreamerDevice audio_dev = sender as IAudioStreamerDevice;
						if (null == audio_dev) { continue; }

						int port = audio_dev.StreamPort;

						TelvotecMnsDeviceGen2 mns_dev_gen2 = audio_dev as TelvotecMnsDeviceGen2;
						if (null != mns_dev_gen2) { port = mns_dev_gen2.AudioStreamerStreamPort; }

						NetworkDeviceEndPoint ep = new NetworkDeviceEndPoint(audio_dev.RemoteIpAddress, port);
						if (audio_act.EndPoint != ep) { continue; }

						if (audio_dev.AudioStreamProperties.State == AudioStateType.Stopped)
						{
							input_ev.IsActive = false;
						}
					}
					else if (sender is IMassNotificationDevice)
					{
						// For a mass-notification device, the only property examined is the audio
						// file list. RemoteAudioFiles is read and a warning is traced when it is
						// null. No event state is changed in this branch.
						TelvotecMassNotificationDevice mns_dev = sender as TelvotecMassNotificationDevice;
						switch (e.PropertyName)
						{
							case Debugging.KEY_AudioFileInfoList :
								ReadOnlyCollection<AudioFileInfoType> fields = mns_dev.RemoteAudioFiles;
								if (null == fields)
								{
									Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.Debugging.Critical_Errors, className + methodName + ": fields == null");
									break;
								}
								break;
						}
					}
				}
				else if (_event is EventFaultStateChange)
				{
					// Fault events react only to a sender that is an ObneVex ITelvotecDevice, and
					// only to ConnectionState, StartupComplete or FaultActive. Execute receives
					// DeviceManager rather than the sending device.
					if( ! (sender is ObneVex.Devices.ITelvotecDevice) ){ continue; }

					EventFaultStateChange fault_ev = (EventFaultStateChange) _event;
					ObneVex.Devices.ITelvotecDevice telvotec_dev = (ObneVex.Devices.ITelvotecDevice) sender;

					if (e.PropertyName != "ConnectionState"
						&& e.PropertyName != "StartupComplete"
						&& e.PropertyName != "FaultActive")
					{
						continue;
					}

					if (fault_ev.Execute(DeviceManager, e))
					{
						Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + fault_ev.ToString());
					}
					else
					{
						if (!String.IsNullOrEmpty(fault_ev.LastFailure) && !fault_ev.LastFailure.Contains("PropertyName: "))
						{
							Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + fault_ev.Name + ": " + fault_ev.LastFailure);
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs DeviceManager to be a TelvotecRoutingSchemeManager whose Multicaster is a
		/// MulticastAudioStreamDevice. Otherwise the notification is dropped; only the
		/// missing-multicaster case is traced.
		/// </summary>
		protected override void HandleMulticasterPropertyChanged(String propertyName)
		{
            String methodName = "::HandleMulticasterPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

			if (String.IsNullOrEmpty(propertyName))
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.Debugging.Critical_Errors, className + methodName + ": propertyName == null");
				return;
			}

			TelvotecRoutingSchemeManager lrm = DeviceManager as TelvotecRoutingSchemeManager;
			if (null == lrm) { return; }

			MulticastAudioStreamDevice mas = lrm.Multicaster as MulticastAudioStreamDevice;
			if (null == mas)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.Debugging.Critical_Errors, className + methodName + ": multicaster == null");
				return;
			}

			foreach (IEvent _event in Events)
			{
				if (!_event.Enabled) { continue; }

				if (_event is EventAudioPlayback)
				{
					// we need to enable/disable scheduled audio playback
					// based on the connection state of the multicaster.
					EventAudioPlayback audio_ev = (EventAudioPlayback) _event;

					// ConnectionState only arms or disarms playback events. A disconnected
					// multicaster disarms them. A connected one re-arms them only while the
					// manager is armed, and leaves them unchanged otherwise. Execute is not called
					// for this property.
					if (propertyName == "ConnectionState")
					{
						if (mas.NotConnected) { audio_ev.Disarm(); }
						else if (IsArmed) { audio_ev.Arm(); }
						continue;
					}

					// Any other multicaster property is wrapped in a
					// DevicePropertyChangedEventArgs with index -1 and passed to Execute together
					// with the multicaster.
					if (audio_ev.Execute(mas, new DevicePropertyChangedEventArgs(-1, propertyName)))
					{
						Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + audio_ev.ToString());
					}
					else
					{
						if (!String.IsNullOrEmpty(audio_ev.LastFailure) && !audio_ev.LastFailure.Contains("PropertyName: "))
						{
							Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + audio_ev.Name + ": " + audio_ev.LastFailure);
						}
					}

					continue;
				}
				else if (_event is EventInputChange)
				{
					// Need to track this because these devices, while in charge of
					// playback, are not a part of a group. How do I trigger active state
					// resetting?
					EventInputChange input_ev = (EventInputChange) _event;

					if (propertyName != Debugging.KEY_AudioStreamState)
					{
						// records attempting to disable after completion
						continue;
					}

					if (!input_ev.IsActive) { continue; }

					AudioPlaybackAction audio_act = input_ev.Action as AudioPlaybackAction;
					if (null == audio_act) { continue; }
					// Remote-playback actions are skipped here. Their IsActive is cleared from the
					// device manager's "AudioActive" notification instead, which checks
					// RemotePlaybackActive.
					if (audio_act.RemoteAudioPlayback) { continue; }

					if (mas.AudioStreamState == AudioStateType.Stopped)
					{
						input_ev.IsActive = false;
					}

				}
				else if (_event is EventSchedule)
				{
					// Need to track this because these devices, while in charge of
					// playback, are not a part of a group. How do I trigger active state
					// resetting?
					if (propertyName != Debugging.KEY_AudioStreamState)
					{
						// records attempting to disable after completion
						continue;
					}

					// Same rule as for input events: an active schedule with a local
					// AudioPlaybackAction becomes inactive when the multicaster's stream state is
					// Stopped.
					EventSchedule sched_ev = _event as EventSchedule;

					if (!sched_ev.IsActive) { continue; }

					AudioPlaybackAction audio_act = sched_ev.Action as AudioPlaybackAction;
					if (null == audio_act) { continue; }
					if (audio_act.RemoteAudioPlayback) { continue; }

					if (mas.AudioStreamState == AudioStateType.Stopped)
					{
						sched_ev.IsActive = false;
					}
				}
				else if (_event is EventFaultStateChange)
				{
					// we don't have a group property change event handler...
					continue;
				}
				else if (_event is EventCapMessage)
				{
					if (propertyName != Debugging.KEY_AudioStreamState) { continue; }
					EventCapMessage cap_ev = _event as EventCapMessage;

					if (!cap_ev.IsActive) { continue; }

					// A CapResourceAction is deactivated on a stopped stream without any remote
					// check. An AudioPlaybackAction is deactivated only when it is local.
					if (cap_ev.Action is CapResourceAction)
					{
						if (mas.AudioStreamState == AudioStateType.Stopped)
						{
							cap_ev.IsActive = false;
						}
					}
					else if (cap_ev.Action is AudioPlaybackAction)
					{
						AudioPlaybackAction audio_act = cap_ev.Action as AudioPlaybackAction;
						if (audio_act.RemoteAudioPlayback) { continue; }

						if (mas.AudioStreamState == AudioStateType.Stopped)
						{
							cap_ev.IsActive = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Alert handling and all other property handling require DeviceManager to be a
		/// TelvotecGroupManager.
		/// </summary>
		protected override void HandleDeviceManagerPropertyChanged(String propertyName)
		{
            String methodName = "::HandleDeviceManagerPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

			if (String.IsNullOrEmpty(propertyName))
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.Debugging.Critical_Errors, className + methodName + ": propertyName == null");
				return;
			}

            TelvotecGroupManager lrm = DeviceManager as TelvotecGroupManager;
			if (null == lrm) { return; }

			// Every alert in lrm.Alerts is offered to every enabled CAP event unless its
			// identifier is already in executedAlerts. An identifier is added only after an
			// Execute succeeds, so alerts that match no event are offered again on every "Alerts"
			// change. The inner loop keeps going after a success, so several CAP events can run
			// for one alert during the same pass.
			if (propertyName == "Alerts")
			{
				// This search is aggressive.
				// It executes for every alert in the group manager - and this can be a
				// historical issue. 
				foreach (Alert alert in lrm.Alerts)
				{
					if ( executedAlerts.Contains( alert.Identifier ) )
					{
						continue;
					}
					foreach (IEvent _event in Events)
					{
						if (!_event.Enabled) { continue; }

						if (!(_event is EventCapMessage)){ continue; }

						EventCapMessage cap_ev = (EventCapMessage) _event;

						if (cap_ev.Execute(DeviceManager, alert))
						{
							executedAlerts.Add( alert.Identifier );

							Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + cap_ev.ToString());
							continue;
						}

						if (!String.IsNullOrEmpty(cap_ev.LastFailure) && !cap_ev.LastFailure.Contains("PropertyName: "))
						{
							Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + cap_ev.Name + ": " + cap_ev.LastFailure);
						}
					}
				}
				// Returning here keeps "Alerts" out of the general event loop below.
				return;
			}

			foreach (IEvent _event in Events)
			{
				if (!_event.Enabled) { continue; }

				if (_event is EventAudioPlayback)
				{
					// Playback events execute only on "AudioActive", with the group manager as the
					// source.
					if (propertyName != "AudioActive") { continue; }
					EventAudioPlayback audio_ev = (EventAudioPlayback) _event;

					if (audio_ev.Execute(lrm, new DevicePropertyChangedEventArgs(-1, propertyName)))
					{
						Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + audio_ev.ToString());
					}
					else
					{
						if (!String.IsNullOrEmpty(audio_ev.LastFailure) && !audio_ev.LastFailure.Contains("PropertyName: "))
						{
							Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + audio_ev.Name + ": " + audio_ev.LastFailure);
						}
					}
				}
				else if (_event is EventInputChange)
				{
					EventInputChange input_ev = (EventInputChange) _event;

					// Inside this switch, continue moves to the next event, while break ends the
					// switch and then proceeds to the next event anyway. Any property other than
					// the two cases is ignored.
					switch (propertyName)
					{
						case "DigitalInputs":
							// "DigitalInputs" executes the input event with DeviceManager as the
							// source, using synthetic args with index -1.
							if (input_ev.Execute(DeviceManager, new DevicePropertyChangedEventArgs(-1, propertyName)))
							{
								Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + input_ev.ToString());
							}
							else
							{
								if (!String.IsNullOrEmpty(input_ev.LastFailure) && !input_ev.LastFailure.Contains("PropertyName: "))
								{
									Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + input_ev.Name + ": " + input_ev.LastFailure);
								}
							}
							break;
						case "AudioActive":
							// Need to track this because these devices, while in charge of
							// playback, are not a part of a group. How do I trigger active state
							// resetting?
							if (!input_ev.IsActive) { continue; }

							// On "AudioActive", only an active input event with a remote
							// AudioPlaybackAction is checked. It is deactivated once the group
							// manager reports RemotePlaybackActive as false.
							AudioPlaybackAction audio_act = input_ev.Action as AudioPlaybackAction;
							if (null == audio_act) { continue; }
							if (!audio_act.RemoteAudioPlayback) { continue; }

							if (!lrm.RemotePlaybackActive)
							{
								input_ev.IsActive = false;
							}

							break;
						default:	//unhandled input change event
							continue;
					}
				}
				else if (_event is EventSchedule)
				{
					// Schedule events mirror the input-event "AudioActive" rule: they are
					// deactivated when remote playback has ended.
					if (propertyName != "AudioActive") { continue; }
					EventSchedule sched_ev = _event as EventSchedule;

					if (!sched_ev.IsActive) { continue; }

					AudioPlaybackAction audio_act = sched_ev.Action as AudioPlaybackAction;
					if (null == audio_act) { continue; }
					if (!audio_act.RemoteAudioPlayback) { continue; }

					if (!lrm.RemotePlaybackActive)
					{
						sched_ev.IsActive = false;
					}
				}
				else if (_event is EventFaultStateChange)
				{
					EventFaultStateChange fault_ev = (EventFaultStateChange) _event;

					if (propertyName != "ConnectionState"
						&& propertyName != "StartupComplete"
							&& propertyName != "FaultActive")
					{
						continue;
					}

					// Fault events receive the group manager and synthetic args for the same three
					// properties accepted by the device handler.
					DevicePropertyChangedEventArgs dpe = new DevicePropertyChangedEventArgs(-1, propertyName);

					if (fault_ev.Execute(lrm, dpe))
					{
						Debugging.TRACE_EVENT(executionSucceededTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution successful: " + fault_ev.ToString());
					}
					else
					{
						if (!String.IsNullOrEmpty(fault_ev.LastFailure) && !fault_ev.LastFailure.Contains("PropertyName: "))
						{
							Debugging.TRACE_EVENT(executionFailedTraceLevel, Debugging.INFO_Automation, className + methodName + ": Event execution failed: " + fault_ev.Name + ": " + fault_ev.LastFailure);
						}
					}
				}
				else if (_event is EventCapMessage)
				{
					// Need to track this because these devices, while in charge of
					// playback, are not a part of a group. How do I trigger active state
					// resetting?
					if (propertyName != "AudioActive") { continue; }
					// CAP events with a remote AudioPlaybackAction are deactivated when remote
					// playback ends. CAP events with other action types are not touched here.
					EventCapMessage cap_ev = _event as EventCapMessage;

					if (!cap_ev.IsActive) { continue; }

					AudioPlaybackAction audio_act = cap_ev.Action as AudioPlaybackAction;
					if (null == audio_act) { continue; }
					if (!audio_act.RemoteAudioPlayback) { continue; }

					if (!lrm.RemotePlaybackActive)
					{
						cap_ev.IsActive = false;
					}
				}
			}
		}

		/// <summary>
		/// When the device manager is replaced, every event with a trigger has that trigger
		/// disarmed. Nothing in this method arms them again.
		/// </summary>
		protected override void HandleDeviceManagerChanged()
		{
            String methodName = "::HandleDeviceManagerChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

			foreach (IEvent _event in Events)
			{
				if (null == _event.Trigger) { continue; }

				_event.Trigger.Disarm();
			}
		}

        protected override void HandleAutomationEventActiveStateChanged(object sender, EventArgs e)
        {
            String methodName = "::HandleAutomationEventActiveStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
            // Adds only a trace; all handling is left to the base implementation.
            base.HandleAutomationEventActiveStateChanged(sender, e);
        }

        protected override void HandleAutomationEventActionExecuted(Object sender, AutomationEventArgs e)
        {
            String methodName = "::HandleAutomationEventActionExecuted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
            // The base handler runs first. After that, only a schedule event whose
            // AudioPlaybackAction reports AudioPlaybackState as false causes further work.
            base.HandleAutomationEventActionExecuted(sender, e);

            if (!(sender is EventSchedule)) { return; }
            EventSchedule ev = sender as EventSchedule;

            if (!(ev.Action is AudioPlaybackAction)) { return; }
            AudioPlaybackAction action = ev.Action as AudioPlaybackAction;

            if (action.AudioPlaybackState) { return; }

            // That case clears IsActive on every event with an AudioPlaybackAction, whatever its
            // type and whether or not it is enabled.
            foreach (IEvent _ev in Events)
            {
                if (!(_ev.Action is AudioPlaybackAction)) { continue; }
                _ev.IsActive = false;
            }
        }

        protected override void HandleAutomationEventTriggered(Object sender, AutomationEventArgs e)
        {
            String methodName = "::HandleAutomationEventTriggered";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
            // Adds only a trace before delegating to the base implementation.
            base.HandleAutomationEventTriggered(sender, e);
        }

        protected override void AddEvent(DictionaryEntry eventEntry)
        {
            String methodName = "::AddEvent(System.Collections.DictionaryEntry eventEntry)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);
            Hashtable value = null;
            IEvent _event = null;

            // The key names the concrete event type to create, and the value must be a Hashtable,
            // or the cast throws. Keys not listed here go to base.AddEvent. In that case value and
            // _event stay null, so the error trace below is also written for keys the base has
            // already handled.
            switch ((String)eventEntry.Key)
            {
                case "EventAudioPlayback":
                    value = (Hashtable)eventEntry.Value;
                    _event = new EventAudioPlayback();
                    _event.FromHashtable(value);
                    break;
                case "EventInputChange":
                    value = (Hashtable)eventEntry.Value;
                    _event = new EventInputChange();
                    _event.FromHashtable(value);
                    break;
                case "EventSchedule":
                    value = (Hashtable)eventEntry.Value;
                    _event = new EventSchedule();
                    _event.FromHashtable(value);
                    break;
                case "EventFaultStateChange":
                    value = (Hashtable)eventEntry.Value;
                    _event = new EventFaultStateChange();
                    _event.FromHashtable(value);
                    break;
                case "EventCapMessage":
                    value = (Hashtable)eventEntry.Value;
                    _event = new EventCapMessage();
                    _event.FromHashtable(value);
                    break;
                default:
                    base.AddEvent(eventEntry);
                    break;
            }

            // The new event is handed to the AddEvent overload that takes an IEvent, the same
            // overload used by ImportEvent.
            if (value == null || _event == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_Automation, className + methodName);
            }
            else
                AddEvent(_event);
            return;
        }

		private void initializeProperties()
		{
            String methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Critical_Constructors, className + methodName);

			// used during FInalization to indicate the end of serialization 
			ReadXmlEndElementName = className;

            // Created fresh at construction, so the record of executed alerts starts empty.
            // Nothing in this class removes entries from it.
            executedAlerts = new List<string>();

            // Failures are traced at Information and successes at Critical. A listener filtered to
            // Critical therefore records successful executions but not failures.
            executionFailedTraceLevel = TraceEventType.Information;
            executionSucceededTraceLevel = TraceEventType.Critical;
		}

        /// <summary>
        /// Used as the prefix of every trace message and as the XML end-element name.
        /// </summary>
        private const String className = "AutomationManager";
        /// <summary>
        /// Identifiers of CAP alerts that at least one event executed successfully. It is read and
        /// extended only by the "Alerts" branch.
        /// </summary>
        private List<string> executedAlerts;
        private TraceEventType executionFailedTraceLevel;
        private TraceEventType executionSucceededTraceLevel;
	}
}
