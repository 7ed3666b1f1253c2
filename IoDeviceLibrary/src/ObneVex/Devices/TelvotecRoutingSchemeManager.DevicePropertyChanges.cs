/*
 * Handles property-change notifications from the devices in this routing scheme manager and turns
 * them into updates of its own aggregated state. Every notification first refreshes state through
 * UpdateState. Connected discrete IO senders then go through a first switch, whose handlers
 * recompute one IO group and return. A ConnectionState change and any unmatched name fall through
 * to a second switch that drives the audio unicaster, the multicasters, the audio-active flag,
 * composite playback termination and the pan-tilt update methods. Each IO update method scans
 * DeviceList, combines the connected Telvotec IO devices channel by channel, and raises a change
 * notification only when its result differs.
 */
using System;
using System.Diagnostics;
using System.Threading;

using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

using IoDeviceLibrary.Devices;

using MassNotificationLibrary.Devices;

using NAudio.Telvotec.Devices;

using PanTiltLibrary.Devices;

namespace ObneVex.Devices
{
    public partial class TelvotecRoutingSchemeManager : RoutingSchemeManager
        , ITelvotecRoutingSchemeManager
    {
        /// <summary>
        /// Runs for each property change a device reports, keyed by the property name string. Parts
        /// of the two switches can both act on one notification. IO names from a connected discrete
        /// IO sender end inside the first switch. A ConnectionState change runs the IO
        /// reinitialization and then the Telvotec connection logic. Names that the first switch
        /// does not match, or notifications from disconnected or non-communications senders, reach
        /// only the second switch.
        /// </summary>
        private void handleDevicePropertyChanged(object sender, string propertyName)
        {
            String method = "::handleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);
            // One try covers the state refresh and both dispatch switches, so an exception from
            // any update method ends this notification here instead of reaching the device that
            // raised the event.
            try
            {
                // update state and device list
                UpdateState();

                // process change
                if (sender is IDiscreteIoDevice)
                {
                    // The sender is tested as IDiscreteIoDevice but used as ICommunicationsDevice.
                    // A sender that is not also an ICommunicationsDevice leaves device null, so it
                    // skips this switch and goes straight to the second one. A disconnected sender
                    // (NotConnected true) skips it as well.
                    ICommunicationsDevice device = sender as ICommunicationsDevice;
                    if ((device != null) && (!device.NotConnected))
                        switch (propertyName)
                        {
                            // IoDevice
                            case "ConnectionState":
                                // Uses break rather than return, so a connection change on a
                                // device that is both discrete IO and Telvotec also reaches the
                                // "ConnectionState" case below and updates the audio unicaster and
                                // multicasters.
                                initializeDiscreteIoDeviceProperties();
                                break;
                            // Each IO group is handled the same way for its values and for its
                            // count. Both names call one update method, which recomputes the count
                            // and the values together. The return stops the notification here, so
                            // the Telvotec and pan-tilt switch below never sees these names.
                            case "AnalogInputs":
                                updateAnalogInputs();
                                return;
                            case "AnalogInputCount":
                                updateAnalogInputs();
                                return;
                            case "DigitalInputs":
                                updateDigitalInputs();
                                return;
                            case "DigitalInputCount":
                                updateDigitalInputs();
                                return;
                            case "AnalogOutputs":
                                updateAnalogOutputs();
                                return;
                            case "AnalogOutputCount":
                                updateAnalogOutputs();
                                return;
                            case "DigitalOutputs":
                                updateDigitalOutputs();
                                return;
                            case "DigitalOutputCount":
                                updateDigitalOutputs();
                                return;
                            case "IrOutputs":
                                updateIrOutputs();
                                return;
                            case "IrOutputCount":
                                updateIrOutputs();
                                return;
                            case "Relays":
                                updateRelays();
                                return;
                            case "RelayCount":
                                updateRelays();
                                return;
                            case "TemperatureSensors":
                                updateTemperatureSensors();
                                return;
                            case "TemperatureSensorCount":
                                updateTemperatureSensors();
                                return;
                            // Any other name from a discrete IO sender, such as an audio or
                            // pan-tilt property on a combined device, falls through to the second
                            // switch.
                            default:
                                break;
                        }
                }

                {
                    // Declared ahead of the switch and shared by the ConnectionState and
                    // AudioActive cases. Each of those cases assigns it from the sender before
                    // using it.
                    ITelvotecDevice device = null;

                    // This switch runs for every sender type. Cases that need a particular
                    // interface test the sender themselves, and names that are not listed are
                    // ignored.
                    switch (propertyName)
                    {
                        // ITelvotecMnsDevice
                        case "StartupComplete":
                            // StartupComplete matters only from an MNS device. Remote audio files
                            // and the audio-active state are refreshed before the pan-tilt
                            // properties are initialized.
                            if (sender is ITelvotecMnsDevice)
                            {
                                updateRemoteAudioFiles();
                                updateAudioActiveState();

                                // NOTE: this is required because the CVnet
                                // controller doers not have a handle on the TBOX
                                // operator parameters page
                                initializePanTiltProperties();
                            }
                            break;
                        case "RemoteAudioFiles":
                            // Other sender types that report RemoteAudioFiles are ignored.
                            if (sender is ITelvotecMnsDevice)
                                updateRemoteAudioFiles();
                            break;
                        // end ITelvotecMnsDevice
                        // ITelvotecDevice
                        case "ConnectionState":
                            // update audio unicaster
                            device = sender as ITelvotecDevice;

                            // A non-Telvotec sender, including a discrete IO sender that reached
                            // here through the first switch's ConnectionState case, gets no audio
                            // handling. For a Telvotec sender, the audio-active and multicaster
                            // updates further down run whether or not it has an audio streamer. A
                            // device that reports itself active sets AudioActive true at once. A
                            // device going inactive does not clear the flag directly; while the
                            // flag is set, updateAudioActiveState is called instead.
                            if (device != null)
                            {
                                // The unicaster is touched only when the device has a streamer and
                                // an AudioUnicaster exists. Otherwise no endpoint is opened or
                                // closed.
                                if ((device.HasAudioStreamer) && (AudioUnicaster != null))
                                {
                                    // A new endpoint is built on each change from the streamer's
                                    // remote address and stream port. The same value is passed to
                                    // whichever of the close and open calls runs.
                                    NetworkDeviceEndPoint ipEndPoint = new NetworkDeviceEndPoint(device.AudioStreamer.RemoteIpAddress, device.AudioStreamer.StreamPort);

                                    // The streamer's own NotConnected flag normally decides. For a
                                    // TelvotecMnsDeviceGen2, the device's ConnectionState is
                                    // checked too. A streamer that reports connected on a device
                                    // in any state other than Connected still counts as
                                    // disconnected, so the endpoint is closed.
                                    bool isDisconnected = device.AudioStreamer.NotConnected;
                                    if (device is TelvotecMnsDeviceGen2)
                                    {
                                        if (device.ConnectionState != ConnectionStateType.Connected)
                                            isDisconnected = true;
                                    }

                                    // The close call carries a reason string. Only one of close or
                                    // open runs per notification.
                                    if (isDisconnected)
                                        AudioUnicaster.CloseEndPointConnection(ipEndPoint, "unicast device disconnected");
                                    else
                                    {
                                        // When the unicaster's stream state is anything other than
                                        // Stopped, the device's PowerState is set true before its
                                        // endpoint is opened. With a stopped unicaster, the
                                        // endpoint is opened without changing power.
                                        if (AudioUnicaster.AudioStreamState != AudioStateType.Stopped)
                                            // auto power-up streamer
                                            device.PowerState = true;

                                        AudioUnicaster.OpenEndPointConnection(ipEndPoint);
                                    }
                                }

                                // update unicast audio
                                if (device.AudioActive)
                                    AudioActive = true;
                                else if (AudioActive)
                                    updateAudioActiveState();

                                // update multicasters
                                updateMulticasterConnection();
                            }
                            break;
                        // end ITelvotecDevice
                        // IAudioPlayer
                        case "AggregateMaxSample":
                            // The aggregate maximum sample is recomputed through
                            // getAggregateMaxSample on any sender's notice and stored in the
                            // AggregateMaxSample property, whatever the sender's type.
                            AggregateMaxSample = getAggregateMaxSample();
                            break;
                        // end IAudioPlayer
                        // IVolumeControl
                        case "VolumePercentage":
                            // VolumePercentage is recognised but causes no update here.
                            break;
                        // end IVolumeControl
                        // IRemoteAudioPlayer
                        case "StreamSources":
                            // A change in stream sources only refreshes the multicaster
                            // connections. Unicast state and the audio-active flag are left as
                            // they are.
                            updateMulticasterConnection();
                            break;
                        case "RemotePlaybackActive":
                            // RemotePlaybackActive is only traced at Verbose level. Mass
                            // notification playback is read through the AudioActive case instead.
                            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);
                            break;
                        // end IRemoteAudioPlayer
                        // IAudioStreamPlayer

                        case "AudioActive":
                            // The Telvotec test comes first. A sender that is both Telvotec and a
                            // mass notification device is judged by AudioActive, not by
                            // RemotePlaybackActive. Both branches follow the same rule: an active
                            // report sets AudioActive true, and an inactive one defers to
                            // updateAudioActiveState while the flag is set.
                            if (sender is ITelvotecDevice)
                            {
                                device = sender as ITelvotecDevice;

                                if (device.AudioActive)
                                    AudioActive = true;
                                else if (AudioActive)
                                    updateAudioActiveState();
                            }
                            else if (sender is IMassNotificationDevice)
                            {
                                // For a mass notification device, its RemotePlaybackActive flag is
                                // the one that counts as being active.
                                IMassNotificationDevice massNotificationDevice = sender as IMassNotificationDevice;

                                if (massNotificationDevice.RemotePlaybackActive)
                                    AudioActive = true;
                                else if (AudioActive)
                                    updateAudioActiveState();
                            }
                            else
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIdType.HANDLER, className + method + ": unknown sender");

                            break;
                        case "ThreadState":
                            // ThreadState is acted on only when the sender is an audio composite
                            // device. Other senders fall to the break.
                            IAudioCompositeDevice audioCompositeDevice = sender as IAudioCompositeDevice;
                            if (audioCompositeDevice != null)
                            {
                                // Only the two stop states, S_IMMEDIATE_WAIT_TO_STOP and S_STOP,
                                // lead to termination. Every other thread state is ignored.
                                if ((audioCompositeDevice.ThreadState == AudioStreamThreadStateType.S_IMMEDIATE_WAIT_TO_STOP)
                                    || (audioCompositeDevice.ThreadState == AudioStreamThreadStateType.S_STOP))
                                {
                                    // Traced at Critical level with the composite device's MAC
                                    // address and its thread state.
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIdType.METHOD, audioCompositeDevice.MacAddress + ": " + audioCompositeDevice.ThreadState.ToString());

                                    // look for the composite device in the controller list, and terminate the
                                    // appropriate playback
                                    foreach (ICommunicationsDevice controllerDevice in DeviceList)
                                    {
                                        // Each controller in DeviceList is checked on its own.
                                        // Disconnected controllers, non-Telvotec controllers, and
                                        // controllers that do not contain the composite device are
                                        // skipped. The loop does not stop at the first match, so
                                        // every connected controller that contains the device has
                                        // its playback terminated.
                                        if (controllerDevice.NotConnected)
                                            continue;

                                        ITelvotecDevice telvotecDevice = controllerDevice as ITelvotecDevice;
                                        if (telvotecDevice == null)
                                            continue;

                                        if (!telvotecDevice.Contains(audioCompositeDevice))
                                            continue;

                                        // The type checks pick the playbackTerminated overload; a
                                        // Telvotec device that is neither MNS nor Rx is left
                                        // alone.
                                        if (telvotecDevice is ITelvotecMnsDevice)
                                            playbackTerminated(telvotecDevice as ITelvotecMnsDevice);
                                        else if (telvotecDevice is ITelvotecRxDevice)
                                            playbackTerminated(telvotecDevice as ITelvotecRxDevice);
                                    }
                                }
                            }
                            break;
                        // end IAudioStreamPlayer
                        // IPanTilt
                        case "OffsetCoordinates":
                            // Each pan-tilt property name maps to exactly one update method. No
                            // sender type is checked for these cases.
                            updateOffsetCoordinates();
                            break;
                        case "OffsetAngle":
                            updateOffsetAngle();
                            break;
                        case "AccelerationLimits":
                            updateAccelerationLimits();
                            break;
                        case "DecelerationLimits":
                            updateDecelerationLimits();
                            break;
                        case "SpeedLimits":
                            updateSpeedLimits();
                            break;
                        case "StowCoordinates":
                            updateStowCoordinates();
                            break;
                        case "HomeCoordinates":
                            updateHomeCoordinates();
                            break;
                        case "MoveStatus":
                            updateMoveStatus();
                            break;
                        case "JogPercent":
                            updateJogPercent();
                            break;
                        case "MachineStatus":
                            updateMachineStatus();
                            break;
                        case "PanDriveDetailStatus":
                            updatePanDriveDetailStatus();
                            break;
                        case "TiltDriveDetailStatus":
                            updateTiltDriveDetailStatus();
                            break;
                        case "SpeedMaximum":
                            updateSpeedMaximum();
                            break;
                        case "AccelerationMaximum":
                            updateAccelerationMaximum();
                            break;
                        case "DecelerationMaximum":
                            updateDecelerationMaximum();
                            break;
                        case "ErrorStatus":
                            updateErrorStatus();
                            break;
                        case "SoftLimits":
                            // Unlike the other pan-tilt updates, these two take the property name
                            // as an argument, and it is the same text as the case label.
                            updateSoftLimits("SoftLimits");
                            break;
                        case "Setpoints":
                            updateSetpoints("Setpoints");
                            break;
                        // end IPanTilt
                        default:
                            // Unrecognised property names are ignored without tracing.
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is traced, at Error level. The steps after the call
                // that threw are skipped for this notification. For example, if UpdateState
                // throws, neither switch runs, and the next notification starts over from
                // UpdateState.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIdType.ERROR, className + method + ": " + ex.Message);
            }
        }

        #region IoDevice
        /// <summary>
        /// Recomputes all seven IO groups one after another, from analog inputs through temperature
        /// sensors. Each update method reads only DeviceList and its own fields, so the order here
        /// decides only the order in which change notifications are raised.
        /// </summary>
        private void initializeDiscreteIoDeviceProperties()
        {
            String method = "::initializeDiscreteIoDeviceProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // The stopwatch times the seven update calls together, and its elapsed milliseconds
            // are traced once at the end.
            Stopwatch stopwatch = Stopwatch.StartNew();
            updateAnalogInputs();
            updateDigitalInputs();
            updateAnalogOutputs();
            updateDigitalOutputs();
            updateIrOutputs();
            updateRelays();
            updateTemperatureSensors();

            // The elapsed-time trace uses Critical level, unlike the Verbose entry trace at the
            // start of the method.
            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIdType.INFORMATION, className + method + ": elapsed msec: " + stopwatch.ElapsedMilliseconds.ToString());
        }

        /// <summary>
        /// Builds one combined set of analog inputs from every connected Telvotec IO device in
        /// DeviceList. The first pass finds the largest input count. The second pass sums each
        /// channel's values and counts the devices that have that channel. Each channel is then set
        /// to its rounded average. Devices with fewer channels add only to their lower channels.
        /// For example, one device with 2 inputs and one with 4 give four channels: channels 0 and
        /// 1 are averaged over both devices, and channels 2 and 3 come from the larger device
        /// alone.
        /// </summary>
        private void updateAnalogInputs()
        {
            String method = "::updateAnalogInputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, only the count is set to zero. The analogInputs
            // array is not touched here.
            if (Connected == false)
                AnalogInputCount = 0;
            else
            {
                // determine analog inputs
                int maxInputs = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    // Entries that are not Telvotec IO devices, or whose IoDeviceConnected is
                    // false, are left out of both passes.
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxInputs < ioDevice.IoDevice.AnalogInputCount)
                        maxInputs = ioDevice.IoDevice.AnalogInputCount;
                }

                // When no connected IO device reports analog inputs, the count is set to zero and
                // the values array is left as it is.
                if (maxInputs == 0)
                    AnalogInputCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementInput = false;
                    // The values array is reallocated only when the combined count differs from
                    // the current AnalogInputCount. The new array starts with every channel at
                    // zero, so the comparisons below treat all previous values as zero.
                    if (AnalogInputCount != maxInputs)
                    {
                        incrementCount = true;
                        analogInputs = new int[maxInputs];
                    }

                    // determine average inputs
                    int[] aggregates = new int[maxInputs];
                    int[] counts = new int[maxInputs];
                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        // Indices stay below the device's own input count, which is at most
                        // maxInputs from the first pass, so every channel index fits the two
                        // arrays sized by maxInputs.
                        for (int index = 0; index < ioDevice.IoDevice.AnalogInputCount; ++index)
                        {
                            ++counts[index];
                            aggregates[index] += ioDevice.IoDevice.AnalogInputs[index];
                        }
                    }

                    for (int index = 0; index < maxInputs; ++index)
                    {
                        // A channel that no device reported is forced to zero. A change to zero
                        // raises the values notification like any other change.
                        if (counts[index] == 0)
                        {
                            if (analogInputs[index] != 0)
                            {
                                incrementInput = true;
                                analogInputs[index] = 0;
                            }
                        }
                        else
                        {
                            // Adding 0.5 before the cast to int rounds the mean. Values 3 and 4
                            // give 3.5 + 0.5 = 4.0, so the result is 4. Values 3, 3 and 4 give
                            // 3.33 + 0.5 = 3.83, so the result is 3.
                            int average = (int)(((double)aggregates[index] / (double)counts[index]) + 0.5);

                            if (analogInputs[index] != average)
                            {
                                incrementInput = true;
                                analogInputs[index] = average;
                            }
                        }
                    }

                    // After a count change, the count notification is raised first. The values
                    // notification follows only if at least one channel is nonzero, so a new
                    // all-zero array produces just the count notification.
                    if (incrementCount)
                    {
                        OnPropertyChanged("AnalogInputCount");

                        if (incrementInput == false)
                        {
                            for (int index = 0; index < maxInputs; ++index)
                                if (analogInputs[index] != 0)
                                {
                                    incrementInput = true;
                                    break;
                                }
                        }
                    }

                    // The values notification is raised at most once per call, however many
                    // channels changed.
                    if (incrementInput)
                        OnPropertyChanged("AnalogInputs");
                }
            }
        }

        /// <summary>
        /// Combines analog outputs exactly as updateAnalogInputs combines inputs. It takes the
        /// largest output count among connected Telvotec IO devices, averages each channel over the
        /// devices that have it with the same +0.5 rounding, and notifies only on change. For
        /// example, devices with 2, 4 and 0 outputs give four channels. Channels 0 and 1 are
        /// averaged over two devices, and the device with no outputs adds nothing.
        /// </summary>
        private void updateAnalogOutputs()
        {
            String method = "::updateAnalogOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, only AnalogOutputCount is zeroed and the
            // analogOutputs array is kept.
            if (Connected == false)
                AnalogOutputCount = 0;
            else
            {
                // determine analog outputs
                int maxOutputs = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxOutputs < ioDevice.IoDevice.AnalogOutputCount)
                        maxOutputs = ioDevice.IoDevice.AnalogOutputCount;
                }

                // When no connected IO device has analog outputs, the count is zero and the stored
                // values are left untouched.
                if (maxOutputs == 0)
                    AnalogOutputCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementOutput = false;
                    // A count change reallocates analogOutputs with every channel at zero. The
                    // loop below then marks any channel whose average is nonzero as changed.
                    if (AnalogOutputCount != maxOutputs)
                    {
                        incrementCount = true;
                        analogOutputs = new int[maxOutputs];
                    }

                    // determine average outputs
                    int[] aggregates = new int[maxOutputs];
                    int[] counts = new int[maxOutputs];
                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        // Each device adds to channels 0 up to its own output count only.
                        for (int index = 0; index < ioDevice.IoDevice.AnalogOutputCount; ++index)
                        {
                            ++counts[index];
                            aggregates[index] += ioDevice.IoDevice.AnalogOutputs[index];
                        }
                    }

                    for (int index = 0; index < maxOutputs; ++index)
                    {
                        if (counts[index] == 0)
                        {
                            if (analogOutputs[index] != 0)
                            {
                                incrementOutput = true;
                                analogOutputs[index] = 0;
                            }
                        }
                        else
                        {
                            // Rounded mean of the device values for this channel. For example,
                            // outputs 10, 11 and 11 give 10.67 + 0.5 = 11.17, which becomes 11.
                            int average = (int)(((double)aggregates[index] / (double)counts[index]) + 0.5);

                            if (analogOutputs[index] != average)
                            {
                                incrementOutput = true;
                                analogOutputs[index] = average;
                            }
                        }
                    }

                    // After a count change, the count notification comes first, followed by the
                    // values notification when any channel is nonzero.
                    if (incrementCount)
                    {
                        OnPropertyChanged("AnalogOutputCount");

                        if (incrementOutput == false)
                        {
                            for (int index = 0; index < maxOutputs; ++index)
                                if (analogOutputs[index] != 0)
                                {
                                    incrementOutput = true;
                                    break;
                                }
                        }
                    }

                    if (incrementOutput)
                        OnPropertyChanged("AnalogOutputs");
                }
            }
        }

        /// <summary>
        /// Combines the boolean digital inputs of the connected Telvotec IO devices. For each
        /// channel it works out the percentage of reporting devices that have the input on and
        /// stores it in digitalInputsActive. The combined input is on when that percentage is
        /// nonzero and at least the channel's threshold in digitalInputsActiveThreshold.
        /// DigitalInputs and DigitalInputsActive are notified separately, each only when its own
        /// values change.
        /// </summary>
        private void updateDigitalInputs()
        {
            String method = "::updateDigitalInputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, only the count is zeroed. The state, percentage
            // and threshold arrays are kept.
            if (Connected == false)
                DigitalInputCount = 0;
            else
            {
                // determine digital inputs
                int maxInputs = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxInputs < ioDevice.IoDevice.DigitalInputCount)
                        maxInputs = ioDevice.IoDevice.DigitalInputCount;
                }

                // When no connected IO device has digital inputs, the count is zero and all arrays
                // are left untouched.
                if (maxInputs == 0)
                    DigitalInputCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementInput = false;
                    bool incrementInputActive = false;
                    bool foundActiveInput = false;
                    // On a count change, the state and percentage arrays are reallocated, starting
                    // all off and all zero. The threshold array is kept and only replaced when it
                    // is shorter than the new channel count.
                    if (DigitalInputCount != maxInputs)
                    {
                        incrementCount = true;
                        digitalInputs = new bool[maxInputs];
                        digitalInputsActive = new int[maxInputs];
                        // initializeDigitalInputsActiveThreshold is called with ten entries more
                        // than needed. For example, 12 channels against an 8-entry threshold array
                        // asks for 22 entries. A smaller channel count leaves the longer array in
                        // place.
                        if (maxInputs > digitalInputsActiveThreshold.Length)
                            initializeDigitalInputsActiveThreshold(maxInputs + 10);
                    }

                    // determine average inputs
                    int[] counts = new int[maxInputs];
                    int[] ons = new int[maxInputs];

                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        // foundActiveInput records whether any connected device reported any input
                        // on, in any channel. Only the count-change branch below uses it.
                        for (int index = 0; index < ioDevice.IoDevice.DigitalInputCount; ++index)
                        {
                            ++counts[index];

                            if (ioDevice.IoDevice.DigitalInputs[index])
                            {
                                foundActiveInput = true;
                                ++ons[index];
                            }
                        }
                    }

                    for (int index = 0; index < maxInputs; ++index)
                    {
                        // A channel that no device reported is turned off. Its stored percentage
                        // is not changed, so the percentage notification is not raised for it.
                        if (counts[index] == 0)
                        {
                            if (digitalInputs[index] == true)
                            {
                                incrementInput = true;
                                digitalInputs[index] = false;
                            }
                        }
                        else
                        {
                            // Percentage of reporting devices with the input on, rounded. One
                            // device on out of three gives 33.33 + 0.5, which becomes 33. Two out
                            // of three gives 66.67 + 0.5, which becomes 67.
                            int active = (int)(((double)(ons[index] * 100) / (double)counts[index]) + 0.5);

                            if (digitalInputsActive[index] != active)
                            {
                                incrementInputActive = true;
                                digitalInputsActive[index] = active;
                            }

                            // The nonzero test means at least one device must be on, even when the
                            // threshold is zero. With a threshold of 50, one device on out of
                            // three (33) leaves the channel off, and two out of three (67) turns
                            // it on.
                            if ((digitalInputsActive[index] != 0) && (digitalInputsActive[index] >= digitalInputsActiveThreshold[index]))
                            {
                                if (digitalInputs[index] == false)
                                {
                                    incrementInput = true;
                                    digitalInputs[index] = true;
                                }
                            }
                            else
                            {
                                if (digitalInputs[index] == true)
                                {
                                    incrementInput = true;
                                    digitalInputs[index] = false;
                                }
                            }
                        }
                    }

                    // After a count change, both notification flags are replaced by
                    // foundActiveInput. With no input on anywhere, only the count notification is
                    // raised, even if the loop above marked changes. With any input on, both the
                    // states and the percentages are notified.
                    if (incrementCount)
                    {
                        OnPropertyChanged("DigitalInputCount");
                        incrementInput = foundActiveInput;
                        incrementInputActive = foundActiveInput;
                    }

                    if (incrementInput)
                        OnPropertyChanged("DigitalInputs");

                    if (incrementInputActive)
                        OnPropertyChanged("DigitalInputsActive");
                }
            }
        }

        /// <summary>
        /// Combines digital outputs the same way updateDigitalInputs combines inputs. Each
        /// channel's on-percentage across reporting devices is rounded into digitalOutputsActive.
        /// The channel is on when that percentage is nonzero and at least the matching entry of
        /// digitalOutputsActiveThreshold. DigitalOutputs and DigitalOutputsActive are notified
        /// separately, each when its values change.
        /// </summary>
        private void updateDigitalOutputs()
        {
            String method = "::updateDigitalOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, only DigitalOutputCount is zeroed and the arrays
            // are kept.
            if (Connected == false)
                DigitalOutputCount = 0;
            else
            {
                // determine digital outputs
                int maxOutputs = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxOutputs < ioDevice.IoDevice.DigitalOutputCount)
                        maxOutputs = ioDevice.IoDevice.DigitalOutputCount;
                }

                if (maxOutputs == 0)
                    DigitalOutputCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementOutput = false;
                    bool incrementOutputActive = false;
                    bool foundActiveOutput = false;
                    // A count change resets the state and percentage arrays to all off and all
                    // zero. The threshold array is re-initialized with ten spare entries only when
                    // it is shorter than the new count.
                    if (DigitalOutputCount != maxOutputs)
                    {
                        incrementCount = true;
                        digitalOutputs = new bool[maxOutputs];
                        digitalOutputsActive = new int[maxOutputs];
                        if (maxOutputs > digitalOutputsActiveThreshold.Length)
                            initializeDigitalOutputsActiveThreshold(maxOutputs + 10);
                    }

                    // determine average outputs
                    int[] counts = new int[maxOutputs];
                    int[] ons = new int[maxOutputs];
                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        // foundActiveOutput becomes true when any connected device has any output
                        // on. It decides the notifications after a count change.
                        for (int index = 0; index < ioDevice.IoDevice.DigitalOutputCount; ++index)
                        {
                            ++counts[index];

                            if (ioDevice.IoDevice.DigitalOutputs[index])
                            {
                                foundActiveOutput = true;
                                ++ons[index];
                            }
                        }
                    }

                    for (int index = 0; index < maxOutputs; ++index)
                    {
                        // An unreported channel is turned off, and its percentage entry keeps its
                        // previous value.
                        if (counts[index] == 0)
                        {
                            if (digitalOutputs[index] == true)
                            {
                                incrementOutput = true;
                                digitalOutputs[index] = false;
                            }
                        }
                        else
                        {
                            // Rounded on-percentage for this channel. For example, one of two
                            // devices on gives 50 + 0.5 = 50.5, which becomes 50.
                            int active = (int)(((double)(ons[index] * 100) / (double)counts[index]) + 0.5);

                            if (digitalOutputsActive[index] != active)
                            {
                                incrementOutputActive = true;
                                digitalOutputsActive[index] = active;
                            }

                            // The output is on only when at least one device has it on and the
                            // percentage reaches the channel's threshold. Otherwise it is turned
                            // off.
                            if ((digitalOutputsActive[index] != 0) && (digitalOutputsActive[index] >= digitalOutputsActiveThreshold[index]))
                            {
                                if (digitalOutputs[index] == false)
                                {
                                    incrementOutput = true;
                                    digitalOutputs[index] = true;
                                }
                            }
                            else
                            {
                                if (digitalOutputs[index] == true)
                                {
                                    incrementOutput = true;
                                    digitalOutputs[index] = false;
                                }
                            }
                        }
                    }

                    // After a count change, the two flags are replaced by foundActiveOutput, so
                    // the output and percentage notifications are raised only when some output is
                    // on.
                    if (incrementCount)
                    {
                        OnPropertyChanged("DigitalOutputCount");
                        incrementOutput = foundActiveOutput;
                        incrementOutputActive = foundActiveOutput;
                    }

                    if (incrementOutput)
                        OnPropertyChanged("DigitalOutputs");

                    if (incrementOutputActive)
                        OnPropertyChanged("DigitalOutputsActive");
                }
            }
        }

        /// <summary>
        /// Combines relay states across the connected Telvotec IO devices with the same
        /// percentage-and-threshold rule as the digital inputs. relaysActive holds each relay's
        /// rounded percentage of devices reporting it on. relays holds the thresholded on or off
        /// state, checked against relaysActiveThreshold. Relays and RelaysActive are each notified
        /// only when their values change.
        /// </summary>
        private void updateRelays()
        {
            String method = "::updateRelays";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, RelayCount is zeroed and the relay arrays are
            // kept.
            if (Connected == false)
                RelayCount = 0;
            else
            {
                // determine relays
                int maxRelays = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxRelays < ioDevice.IoDevice.RelayCount)
                        maxRelays = ioDevice.IoDevice.RelayCount;
                }

                if (maxRelays == 0)
                    RelayCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementRelay = false;
                    bool incrementRelayActive = false;
                    bool foundActiveRelay = false;
                    // A count change reallocates relays as all off and relaysActive as all zero.
                    // It also asks initializeRelaysActiveThreshold for ten entries beyond the new
                    // count when the threshold array is too short.
                    if (RelayCount != maxRelays)
                    {
                        incrementCount = true;
                        relays = new bool[maxRelays];
                        relaysActive = new int[maxRelays];
                        if (maxRelays > relaysActiveThreshold.Length)
                            initializeRelaysActiveThreshold(maxRelays + 10);
                    }

                    // determine average relays
                    int[] counts = new int[maxRelays];
                    int[] ons = new int[maxRelays];
                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        // Each device adds only to relays 0 up to its own relay count.
                        // foundActiveRelay records whether any connected device reported any relay
                        // on.
                        for (int index = 0; index < ioDevice.IoDevice.RelayCount; ++index)
                        {
                            ++counts[index];

                            if (ioDevice.IoDevice.Relays[index])
                            {
                                foundActiveRelay = true;
                                ++ons[index];
                            }
                        }
                    }

                    for (int index = 0; index < maxRelays; ++index)
                    {
                        if (counts[index] == 0)
                        {
                            if (relays[index] == true)
                            {
                                incrementRelay = true;
                                relays[index] = false;
                            }
                        }
                        else
                        {
                            // Rounded percentage of reporting devices with this relay on. For
                            // example, three of four on gives 75 + 0.5 = 75.5, which becomes 75.
                            int active = (int)(((double)(ons[index] * 100) / (double)counts[index]) + 0.5);

                            if (relaysActive[index] != active)
                            {
                                incrementRelayActive = true;
                                relaysActive[index] = active;
                            }

                            // A relay is on only when its percentage is nonzero and at least its
                            // threshold. With a threshold of 80, three of four devices on (75)
                            // leaves it off.
                            if ((relaysActive[index] != 0) && (relaysActive[index] >= relaysActiveThreshold[index]))
                            {
                                if (relays[index] == false)
                                {
                                    incrementRelay = true;
                                    relays[index] = true;
                                }
                            }
                            else
                            {
                                if (relays[index] == true)
                                {
                                    incrementRelay = true;
                                    relays[index] = false;
                                }
                            }
                        }
                    }

                    // After a count change, the flags are replaced by foundActiveRelay. When no
                    // relay is on anywhere, only the count notification is raised.
                    if (incrementCount)
                    {
                        OnPropertyChanged("RelayCount");
                        incrementRelay = foundActiveRelay;
                        incrementRelayActive = foundActiveRelay;
                    }

                    if (incrementRelay)
                        OnPropertyChanged("Relays");

                    if (incrementRelayActive)
                        OnPropertyChanged("RelaysActive");
                }
            }
        }

        /// <summary>
        /// Combines IR outputs exactly as updateAnalogInputs combines analog inputs. It takes the
        /// largest IrOutputCount among connected Telvotec IO devices, averages each channel's
        /// integer values with +0.5 rounding, and notifies IrOutputCount and IrOutputs only on
        /// change.
        /// </summary>
        private void updateIrOutputs()
        {
            String method = "::updateIrOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdType.METHOD, className + method);

            // When the manager is not connected, only IrOutputCount is zeroed and irOutputs keeps
            // its values.
            if (Connected == false)
                IrOutputCount = 0;
            else
            {
                // determine IR outputs
                int maxOutputs = 0;
                foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                {
                    ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                    if (ioDevice == null)
                        continue;

                    if (ioDevice.IoDeviceConnected == false)
                        continue;

                    if (maxOutputs < ioDevice.IoDevice.IrOutputCount)
                        maxOutputs = ioDevice.IoDevice.IrOutputCount;
                }

                if (maxOutputs == 0)
                    IrOutputCount = 0;
                else
                {
                    // possibly update count
                    bool incrementCount = false;
                    bool incrementOutput = false;
                    // The irOutputs array is reallocated only when the combined count changes, and
                    // it starts with every channel at zero.
                    if (IrOutputCount != maxOutputs)
                    {
                        incrementCount = true;
                        irOutputs = new int[maxOutputs];
                    }

                    // determine average outputs
                    int[] aggregates = new int[maxOutputs];
                    int[] counts = new int[maxOutputs];
                    foreach (ICommunicationsDevice communicationsDevice in DeviceList)
                    {
                        ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                        if (ioDevice == null)
                            continue;

                        if (ioDevice.IoDeviceConnected == false)
                            continue;

                        for (int index = 0; index < ioDevice.IoDevice.IrOutputCount; ++index)
                        {
                            ++counts[index];
                            aggregates[index] += ioDevice.IoDevice.IrOutputs[index];
                        }
                    }

                    for (int index = 0; index < maxOutputs; ++index)
                    {
                        if (counts[index] == 0)
                        {
                            if (irOutputs[index] != 0)
                            {
                                incrementOutput = true;
                                irOutputs[index] = 0;
                            }
                        }
                        else
                        {
                            // Rounded mean of this channel's IR output values over the devices
                            // that have it. For example, values 2 and 5 give 3.5 + 0.5 = 4.0,
                            // which becomes 4.
                            int average = (int)(((double)aggregates[index] / (double)counts[index]) + 0.5);

                            if (irOutputs[index] != average)
                            {
                                incrementOutput = true;
                                irOutputs[index] = average;
                            }
                        }
                    }

                    // After a count change, the count notification is raised first. IrOutputs
                    // follows only when at least one channel is nonzero.
                    if (incrementCount)
                    {
                        OnPropertyChanged("IrOutputCount");

                        if (incrementOutput == false)
                        {
                            for (int index = 0; index < maxOutputs; ++index)
                                if (irOutputs[index] != 0)
                                {
                                    incrementOutput = true;
                                    break;
                                }
                        }
                    }

                    if (incrementOutput)
                        OnPropertyChanged("IrOutputs");
                }
            }
        }
        #endregion
    }
}
