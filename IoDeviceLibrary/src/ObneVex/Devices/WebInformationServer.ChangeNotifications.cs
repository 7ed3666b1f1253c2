/*
 * Batches device property changes flagged in devicePropertyChangedFields into one JSON
 * DevicePropertyChanged message per timer tick and streams it through SendStreamData, or sends an
 * HB heartbeat after enough idle ticks. timer_Elapsed stops the timer, takes
 * lockDevicePropertyChanged and walks the flag lists by device index. Each index is paired with
 * DeviceList and with per-device snapshot lists of previously seen values. For each flagged name
 * the handler reads the live value, compares it with its snapshot where one exists, updates that
 * snapshot and gathers the output under the device Guid. All flags are then cleared and the timer
 * restarted.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Servers;
using IoDeviceLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using NAudio.Telvotec.AudioIo;
using PanTiltLibrary.Protocol.Telvotec;
using RouterLibrary.Protocol.MikroTik;
using VideoStreamerLibrary.Protocol.Axis;
using StatusType = MassNotificationLibrary.Protocol.Telvotec.StatusType;

#endregion

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        /// <summary>
        /// Runs once per timer tick and sends at most one JSON string through SendStreamData:
        /// either the batched changes or a heartbeat. The timer is stopped before any work and
        /// started again only at the end, so the next interval is counted from the end of this pass
        /// rather than running on while devices are processed.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Suffix appended to className in every trace message from this handler, so each
            // warning names where it came from.
            string nameofMethod = "::timer_Elapsed";
            // When timer is null the whole pass is skipped. The flag lists are neither read nor
            // cleared, so anything flagged stays in place for whatever pass runs next.
            if (this.timer == null)
            {
                return;
            }

            // Stopped before the lock is taken; the matching Start is at the very end of the
            // method, after the flags have been cleared.
            this.timer.Stop();

            // All reading of the flag lists, every comparison against the snapshots and the final
            // clearing happen under this one lock. The flags that are read and the flags that are
            // cleared are therefore the same set, as long as the code that adds flags takes the
            // same lock.
            lock (this.lockDevicePropertyChanged)
            {
                // Collects one single-entry Hashtable for each device that produced output,
                // mapping that device's Guid text to its fields. The list becomes the array stored
                // under DevicePropertyChanged.
                ArrayList objectList = new ArrayList();
                // Device index is the key shared by devicePropertyChangedFields, DeviceList and
                // every snapshot list below, such as mikrotikSystemResourcePrintFields,
                // axisMediaFields, mnsStatus, telvotecStatus and telvotecReconnecting. These lists
                // are read position by position, so they must stay aligned.
                for (int deviceIndex = 0; deviceIndex < this.devicePropertyChangedFields.Count; deviceIndex++)
                {
                    // Each entry in this list is handled on its own, so a name that appears twice
                    // is processed twice in the same pass.
                    List<string> propertyChangedList = this.devicePropertyChangedFields[deviceIndex];

                    // Empty lists are skipped before the DeviceCount check. Trailing flag lists
                    // with nothing in them therefore never end the loop early.
                    if (propertyChangedList.Count <= 0)
                    {
                        continue;
                    }

                    // A non-empty flag list at an index beyond the device count stops the scan for
                    // this index and every later one. Those flags are still cleared at the end, so
                    // their changes are dropped.
                    if (deviceIndex >= this.DeviceCount)
                    {
                        // Error
                        break;
                    }

                    // The device is kept as object because each property case casts it to the
                    // interface it needs (ITelvotecDevice, ITelvotecMnsDevice or
                    // TelvotecMnsDeviceGen2). A failed cast only skips that one property.
                    object obj = this.DeviceList[deviceIndex];
                    // ITelvotecNetworkDevice supplies the values the cases share: NotConnected,
                    // Guid, ConnectionState, ReconnectLostConnection and the plain pass-through
                    // properties.
                    ITelvotecNetworkDevice telvotec = obj as ITelvotecNetworkDevice;
                    // A device that is not a network device is skipped. Its flagged changes are
                    // discarded by the clearing loop without being sent.
                    if (telvotec == null)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec == null");
                        continue;
                    }

                    // Set only by the FileTransferStatus case.
                    TelvotecMnsDeviceGen2 telvotecMnsDeviceGen2 = null;
                    // Per-device output built across all flagged properties. Its keys are either a
                    // group name (RouterState, VideoState, PanTiltState or MnsState) holding a
                    // nested Hashtable of changed fields, or a property name holding a value
                    // directly. Hashtable.Add throws on a key that is already present, and the
                    // catch below then drops only that property.
                    Hashtable mnsFields = new Hashtable();

                    // Each property gets its own try block. One failing read, cast or duplicate
                    // key therefore loses only that property's output, not the rest of this device
                    // or the other devices.
                    foreach (string propertyName in propertyChangedList)
                    {
                        try
                        {
                            // areaList carries list-valued payloads: soft limits, amplifier
                            // details and driver bitmasks. differencesHashtable is created anew
                            // for each property, so a table already stored in mnsFields is never
                            // reused for the next property name.
                            ArrayList areaList = new ArrayList();
                            ITelvotecDevice telvotecDevice = null;
                            ITelvotecMnsDevice telvotecMnsDevice = null;
                            VideoStreamerLibrary.Devices.IAxisDevice axisDevice = null;
                            Hashtable differencesHashtable = new Hashtable();
                            // jsonClass names the nested group in mnsFields that the changed
                            // fields are merged under. Cases that write straight to mnsFields set
                            // it to empty.
                            string jsonClass = String.Empty;

                            switch (propertyName)
                            {
                                #region SystemResourcePrintFields

                                // Router resource fields. The values last seen are kept in
                                // mikrotikSystemResourcePrintFields at this device's index.
                                // GetDifferences against that snapshot produces the table that is
                                // merged into the RouterState group.
                                case ("SystemResourcePrintFields"):
                                    {
                                        jsonClass = "RouterState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        // A device that is not an ITelvotecDevice, or that has no
                                        // router, produces nothing for this flag and logs nothing.
                                        if ((telvotecDevice == null) || (telvotecDevice.HasRouter == false))
                                        {
                                            break;
                                        }

                                        SystemResourcePrintFieldsType systemResourcePrintFields = telvotecDevice.Router.SystemResourcePrintFields;

                                        if (systemResourcePrintFields == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": systemResourcePrintFields == null");
                                            break;
                                        }

                                        // The snapshot list must have an entry at this index. A
                                        // shorter list is logged and the change ignored, instead
                                        // of letting the indexer throw.
                                        if (deviceIndex >= this.mikrotikSystemResourcePrintFields.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.systemResourcePrintFields.Count");
                                            break;
                                        }

                                        // The returned table is exactly what gets sent. When it is
                                        // empty the flag is treated as no change, and the snapshot
                                        // is left as it was.
                                        differencesHashtable = systemResourcePrintFields.GetDifferences(this.mikrotikSystemResourcePrintFields[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        // The snapshot is replaced before the NotConnected check.
                                        // A change seen while the device is not connected is
                                        // absorbed and is not reported later unless the value
                                        // changes again. The stored value is what the property
                                        // returned, not a newly constructed instance as in the MNS
                                        // cases below.
                                        this.mikrotikSystemResourcePrintFields[deviceIndex] = systemResourcePrintFields;

                                        if (telvotec.NotConnected == false)
                                        {
                                            // Merging keeps a single RouterState table even when
                                            // several flags feed it in the same pass. The first
                                            // contributor's table becomes the group, and later
                                            // contributors are added into it entry by entry.
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region MediaFields

                                // MediaFields, NetworkFields and StatusFields all report under the
                                // VideoState group, each against its own snapshot list
                                // (axisMediaFields, axisNetworkFields or axisStatusFields). If two
                                // of them change in one pass, their differences land in the same
                                // nested table. A key present in both would make Add throw,
                                // dropping the later one's remaining entries.
                                case ("MediaFields"):
                                    {
                                        jsonClass = "VideoState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        if ((telvotecDevice == null) || (telvotecDevice.HasVideoStreamer == false))
                                        {
                                            break;
                                        }

                                        // The video streamer must implement IAxisDevice. Any other
                                        // streamer type is passed over without a trace.
                                        axisDevice = telvotecDevice.VideoStreamer as VideoStreamerLibrary.Devices.IAxisDevice;

                                        if (axisDevice == null)
                                        {
                                            break;
                                        }

                                        MediaFieldsType mediaFields = axisDevice.MediaFields;

                                        if (mediaFields == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": mediaFields == null");
                                            break;
                                        }

                                        // Same index guard as in the router case, applied to
                                        // axisMediaFields.
                                        if (deviceIndex >= this.axisMediaFields.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.mediaFields.Count");
                                            break;
                                        }

                                        differencesHashtable = mediaFields.GetDifferences(this.axisMediaFields[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        // As with the router, the snapshot moves forward before
                                        // the connection check, so changes made while disconnected
                                        // are not replayed later.
                                        this.axisMediaFields[deviceIndex] = mediaFields;

                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region NetworkFields

                                // Same flow as MediaFields, but reading NetworkFields and
                                // comparing it with axisNetworkFields.
                                case ("NetworkFields"):
                                    {
                                        jsonClass = "VideoState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        if ((telvotecDevice == null) || (telvotecDevice.HasVideoStreamer == false))
                                        {
                                            break;
                                        }

                                        axisDevice = telvotecDevice.VideoStreamer as VideoStreamerLibrary.Devices.IAxisDevice;

                                        if (axisDevice == null)
                                        {
                                            break;
                                        }

                                        NetworkFieldsType networkFields = axisDevice.NetworkFields;

                                        if (networkFields == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": networkFields == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.axisNetworkFields.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.networkFields.Count");
                                            break;
                                        }

                                        differencesHashtable = networkFields.GetDifferences(this.axisNetworkFields[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.axisNetworkFields[deviceIndex] = networkFields;

                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region StatusFields

                                // Same flow again, reading StatusFields and comparing it with
                                // axisStatusFields.
                                case ("StatusFields"):
                                    {
                                        jsonClass = "VideoState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        if ((telvotecDevice == null) || (telvotecDevice.HasVideoStreamer == false))
                                        {
                                            break;
                                        }

                                        axisDevice = telvotecDevice.VideoStreamer as VideoStreamerLibrary.Devices.IAxisDevice;

                                        if (axisDevice == null)
                                        {
                                            break;
                                        }

                                        StatusFieldsType statusFields = axisDevice.StatusFields;

                                        if (statusFields == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": statusFields == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.axisStatusFields.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.statusFields.Count");
                                            break;
                                        }

                                        differencesHashtable = statusFields.GetDifferences(this.axisStatusFields[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.axisStatusFields[deviceIndex] = statusFields;

                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region SoftLimits

                                // Pan-tilt soft limits are compared element by element instead of
                                // through GetDifferences. Each changed limit becomes its own
                                // single-entry Hashtable mapping the AxisDirection text to
                                // AngleRaw.Value, and the list of these tables is sent as
                                // SoftLimits inside PanTiltState.
                                case ("SoftLimits"):
                                    {
                                        jsonClass = "PanTiltState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        if ((telvotecDevice == null) || (telvotecDevice.HasPanTilt == false))
                                        {
                                            break;
                                        }

                                        ReadOnlyCollection<SoftLimitType> softLimits = telvotecDevice.PanTiltController.SoftLimits;

                                        if (softLimits == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": softLimits == null");
                                            break;
                                        }

                                        // Only the outer list is length-checked here. The inner
                                        // snapshot for this device must have at least
                                        // softLimits.Count elements; otherwise the indexer in the
                                        // loop throws and the catch drops the property.
                                        if (deviceIndex >= this.panTiltSoftLimits.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.softLimits.Count");
                                            break;
                                        }

                                        areaList.Clear();

                                        // Example: with three limits where only index 1 changed,
                                        // areaList gets one entry mapping that limit's direction
                                        // to its raw angle, and only snapshot element 1 is
                                        // overwritten. Limits that still match are neither sent
                                        // nor touched.
                                        for (int loopIndex = 0; loopIndex < softLimits.Count; loopIndex++)
                                        {
                                            if (softLimits[loopIndex].Equals(this.panTiltSoftLimits[deviceIndex][loopIndex]) == false)
                                            {
                                                Hashtable areaHashTable = new Hashtable();
                                                areaHashTable.Add(softLimits[loopIndex].AxisDirection.ToString(), softLimits[loopIndex].AngleRaw.Value);
                                                areaList.Add(areaHashTable);

                                                // The snapshot is updated element by element as each
                                                // change is found, again before the connection
                                                // check.
                                                this.panTiltSoftLimits[deviceIndex][loopIndex] = softLimits[loopIndex];
                                            }
                                        }

                                        if (areaList.Count <= 0)
                                        {
                                            break;
                                        }

                                        if (telvotec.NotConnected == false)
                                        {
                                            // differencesHashtable is still empty here, so the
                                            // SoftLimits list is the only key it carries into the
                                            // PanTiltState group.
                                            differencesHashtable.Add("SoftLimits", areaList);
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion
                                
                                #region PlaybackStatus

                                // Audio file playback state, reported under MnsState. The snapshot
                                // in mnsAudioFilePlaybackStatus is replaced with a new
                                // AudioFilePlaybackStatusType built from the current value, unlike
                                // the router and video cases, which store the returned object
                                // itself.
                                case ("PlaybackStatus"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecDevice = obj as ITelvotecDevice;

                                        // Only the ITelvotecDevice cast is required here; no
                                        // capability flag is checked before reading
                                        // AudioFilePlaybackStatus.
                                        if (telvotecDevice == null)
                                        {
                                            break;
                                        }

                                        AudioFilePlaybackStatusType audioFilePlaybackStatus = telvotecDevice.AudioFilePlaybackStatus;

                                        if (audioFilePlaybackStatus == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": audioFilePlaybackStatus == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.mnsAudioFilePlaybackStatus.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.mnsAudioFilePlaybackStatus.Count");
                                            break;
                                        }

                                        differencesHashtable = audioFilePlaybackStatus.GetDifferences(this.mnsAudioFilePlaybackStatus[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.mnsAudioFilePlaybackStatus[deviceIndex] = new AudioFilePlaybackStatusType(audioFilePlaybackStatus);
                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region RemoteAudioFiles

                                // RemoteAudioFiles and AudioFileInfoList share one helper, which
                                // receives the device object and this device's mnsFields and
                                // writes into that table itself. This case does no snapshot
                                // comparison and no NotConnected check of its own.
                                case ("RemoteAudioFiles"):
                                    {
                                        jsonClass = "MnsState";

                                        this.addAudioFileInfoListToHashtable(obj, mnsFields);
                                        break;
                                    }

                                #endregion
                                #region AudioFileInfoList

                                case ("AudioFileInfoList"):
                                    {
                                        jsonClass = "MnsState";

                                        this.addAudioFileInfoListToHashtable(obj, mnsFields);
                                        break;
                                    }

                                #endregion



                                #region MnsStatus

                                // MnsStatus comes from ITelvotecMnsDevice and is compared with
                                // mnsStatus. Besides merging the differences into MnsState, it can
                                // also add a top-level ConnectionState while a reconnect is under
                                // way.
                                case ("MnsStatus"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if (telvotecMnsDevice == null)
                                        {
                                            break;
                                        }

                                        StatusType status = telvotecMnsDevice.MnsStatus;

                                        if (status == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": status == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.mnsStatus.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.mnsStatus.Count");
                                            break;
                                        }

                                        differencesHashtable = status.GetDifferences(this.mnsStatus[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        // The snapshot stores a new StatusType built from the
                                        // current status.
                                        this.mnsStatus[deviceIndex] = new StatusType(status);

                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }

                                            // Force ConnectionState JSON field to contain the Reconnecting value
                                            if ((telvotec.ReconnectLostConnection == true) &&
                                                (this.telvotecReconnecting[deviceIndex] == true))
                                            {
                                                // Recording the state here keeps the ConnectionState
                                                // case in step. If that flag is handled later with
                                                // the same state, its comparison finds no change and
                                                // does not send it a second time. If ConnectionState
                                                // was already added earlier in this pass, the Add
                                                // below throws on the duplicate key; the MnsState
                                                // merge above has already happened, so only this
                                                // extra key is lost.
                                                this.telvotecConnectionState[deviceIndex] = telvotec.ConnectionState;
                                                mnsFields.Add("ConnectionState", telvotec.ConnectionState.ToString());
                                            }
                                        }

                                        break;
                                    }

                                #endregion



                                #region StatusDetails

                                // StatusDetails requires HasMassNotifier and is compared with
                                // mnsStatusDetails. The snapshot stores a new StatusDetailsType
                                // built from the current value.
                                case ("StatusDetails"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        StatusDetailsType statusDetails = telvotecMnsDevice.MassNotifier.StatusDetails;

                                        if (statusDetails == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": statusDetails == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.mnsStatusDetails.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.mnsStatusDetails.Count");
                                            break;
                                        }

                                        differencesHashtable = statusDetails.GetDifferences(this.mnsStatusDetails[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.mnsStatusDetails[deviceIndex] = new StatusDetailsType(statusDetails);

                                        if (telvotec.NotConnected == false)
                                        {
                                            if (mnsFields.Contains(jsonClass))
                                            {
                                                // If jsonClass exists, then add new values to existing jsonClass
                                                foreach (DictionaryEntry entry in differencesHashtable)
                                                {
                                                    ((Hashtable)mnsFields[jsonClass]).Add(entry.Key, entry.Value);
                                                }
                                            }
                                            else
                                            {
                                                mnsFields.Add(jsonClass, differencesHashtable);
                                            }
                                        }

                                        break;
                                    }

                                #endregion

                                #region PowerModuleDetailedStatus

                                // Power module and CPU status are not grouped. Their differences
                                // go straight into mnsFields under the fixed keys
                                // PowerModuleStatus and CpuStatus, so jsonClass stays empty in
                                // these cases.
                                case ("PowerModuleDetailedStatus"):
                                    {
                                        jsonClass = String.Empty;
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        // The live value is typed by its interface, while the
                                        // snapshot stores a concrete PowerModuleDetailedStatusType
                                        // constructed from it.
                                        IPowerModuleDetailedStatusType pmds = telvotecMnsDevice.MassNotifier.PowerModuleDetailedStatus;

                                        if (pmds == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": pmds == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.powerModuleDetailedStatus.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.powerModuleDetailedStatus.Count");
                                            break;
                                        }

                                        differencesHashtable = pmds.GetDifferences(this.powerModuleDetailedStatus[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.powerModuleDetailedStatus[deviceIndex] = new PowerModuleDetailedStatusType(pmds);

                                        if (telvotec.NotConnected == false)
                                        {
                                            // The key is PowerModuleStatus rather than the flag
                                            // name, and its value is the nested table of
                                            // differences.
                                            mnsFields.Add("PowerModuleStatus", differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region CpuDetailedStatus

                                case ("CpuDetailedStatus"):
                                    {
                                        jsonClass = String.Empty;
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        // Same flow as the power module case, compared with the
                                        // cpuDetailedStatus list and sent under CpuStatus.
                                        CpuDetailedStatusType cpuDetailedStatus = telvotecMnsDevice.MassNotifier.CpuDetailedStatus;

                                        if (cpuDetailedStatus == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": cpuDetailedStatus == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.cpuDetailedStatus.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.cpuDetailedStatus.Count");
                                            break;
                                        }

                                        differencesHashtable = cpuDetailedStatus.GetDifferences(this.cpuDetailedStatus[deviceIndex]);

                                        if (differencesHashtable.Count <= 0)
                                        {
                                            break;
                                        }

                                        this.cpuDetailedStatus[deviceIndex] = new CpuDetailedStatusType(cpuDetailedStatus);

                                        if (telvotec.NotConnected == false)
                                        {
                                            mnsFields.Add("CpuStatus", differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region AmplifierDetailsList

                                // Amplifier details are not compared with any snapshot: every flag
                                // sends the full list, each entry converted by ToHashtable. The
                                // result is nested one level deep, as AmplifierDetailsList mapping
                                // to a table whose only key is also AmplifierDetailsList, holding
                                // the list. An empty list sends nothing.
                                case ("AmplifierDetailsList"):
                                    {
                                        jsonClass = String.Empty;
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        ReadOnlyCollection<GenericAmplifierDetailsType> amplifierDetailsList = telvotecMnsDevice.MassNotifier.AmplifierDetailsList;

                                        if (amplifierDetailsList == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": amplifierDetailsList == null");
                                            break;
                                        }

                                        areaList.Clear();
                                        for (int loopIndex = 0; loopIndex < amplifierDetailsList.Count; loopIndex++)
                                        {
                                            areaList.Add(amplifierDetailsList[loopIndex].ToHashtable());
                                        }

                                        if (areaList.Count <= 0)
                                        {
                                            break;
                                        }

                                        differencesHashtable.Add("AmplifierDetailsList", areaList);

                                        if (telvotec.NotConnected == false)
                                        {
                                            mnsFields.Add(propertyName, differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region ConnectionState

                                case ("ConnectionState"):
                                    {
                                        jsonClass = String.Empty;
                                        // Read from the network-device interface, so this case
                                        // needs no capability cast and works for any device that
                                        // reached this point.
                                        CommonLibrary.Devices.ConnectionStateType connectionState = telvotec.ConnectionState;

                                        // Cannot_Connect is folded into Not_Connected before any
                                        // comparison, so moving between those two states is never
                                        // reported as a change.
                                        if (connectionState == CommonLibrary.Devices.ConnectionStateType.Cannot_Connect)
                                        {
                                            connectionState = CommonLibrary.Devices.ConnectionStateType.Not_Connected;
                                        }
                                        else if (connectionState == CommonLibrary.Devices.ConnectionStateType.Connected)
                                        {
                                            // Reaching Connected is the only place in this handler
                                            // where the per-device reconnecting flag is cleared.
                                            // When that happens, a Reconnecting entry of false is
                                            // sent alongside the state.
                                            if ((telvotec.ReconnectLostConnection) && (this.telvotecReconnecting[deviceIndex] == true))
                                            {
                                                this.telvotecReconnecting[deviceIndex] = false;
                                                mnsFields.Add("Reconnecting", "false");
                                            }
                                        }

                                        // While reconnecting, a change is reported only if the
                                        // last recorded state is not Not_Connected. Example:
                                        // reconnecting is true and the stored state is
                                        // Not_Connected, so a new Not_Connected reading fails both
                                        // clauses and nothing is sent. When the device later
                                        // reports Connected, the flag is cleared above, the first
                                        // clause passes, and Connected is sent because it differs
                                        // from the stored Not_Connected.
                                        if ((telvotecReconnecting[deviceIndex] == false) ||
                                            ((telvotec.ReconnectLostConnection) && (this.telvotecReconnecting[deviceIndex] == true) && (this.telvotecConnectionState[deviceIndex] != CommonLibrary.Devices.ConnectionStateType.Not_Connected)))
                                        {
                                            if (this.telvotecConnectionState[deviceIndex] != connectionState)
                                            {
                                                mnsFields.Add(propertyName, connectionState.ToString());
                                            }
                                        }

                                        // Stored whether or not it was sent, so the next
                                        // comparison is against the latest reading rather than
                                        // against the last value that went out.
                                        this.telvotecConnectionState[deviceIndex] = connectionState;

                                        break;
                                    }

                                #endregion

                                #region DeviceDescription

                                // DeviceDescription and the other pass-through cases (DeviceName,
                                // Heading, Latitude, Longitude, TelvotecType, SpeakerType,
                                // PowerState, SatelliteStatus, the address fields and
                                // DhcpConfiguration) add the current value with no snapshot
                                // comparison. While NotConnected is true they send nothing and log
                                // a warning instead.
                                case ("DeviceDescription"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.DeviceDescription);
                                        break;
                                    }

                                #endregion

                                #region DeviceName

                                case ("DeviceName"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }

                                        jsonClass = String.Empty;
                                        // A null or empty name is left out instead of being added
                                        // as an empty value.
                                        if (String.IsNullOrEmpty(telvotec.DeviceName))
                                        {
                                            break;
                                        }
                                        mnsFields.Add(propertyName, telvotec.DeviceName);
                                        break;
                                    }

                                #endregion

                                #region Heading

                                case ("Heading"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.Heading);
                                        break;
                                    }

                                #endregion

                                #region Latitude

                                case ("Latitude"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.Latitude);
                                        break;
                                    }

                                #endregion

                                #region Longitude

                                case ("Longitude"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.Longitude);
                                        break;
                                    }

                                #endregion

                                #region TelvotecType

                                case ("TelvotecType"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        // The value is converted with ToString before it is added,
                                        // so its text form is what is encoded; SpeakerType and
                                        // PowerState below are handled the same way.
                                        mnsFields.Add(propertyName, telvotec.TelvotecType.ToString());
                                        break;
                                    }

                                #endregion

                                #region SpeakerType

                                case ("SpeakerType"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.SpeakerType.ToString());
                                        break;
                                    }

                                #endregion

                                #region PowerState

                                case ("PowerState"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.PowerState.ToString());
                                        break;
                                    }

                                #endregion

                                #region DriversMuted

                                // Driver mute state is a BitMask32, compared bit by bit with the
                                // stored mask for the first DriverCount bits only. If any bit
                                // differs, the whole list from ToArrayList(DriverCount) is sent,
                                // not just the changed bits. Unlike most grouped cases, this one
                                // is not gated on NotConnected.
                                case ("DriversMuted"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        BitMask32 driversMuted = telvotecMnsDevice.MassNotifier.DriversMuted;

                                        if (driversMuted == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": MassNotifier.DriversMuted == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.driversMuted.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.driversMuted.Count");
                                            break;
                                        }

                                        // Built before the comparison so that it reflects the
                                        // current mask; it is discarded when nothing changed.
                                        areaList = driversMuted.ToArrayList(telvotecMnsDevice.MassNotifier.DriverCount);

                                        bool bitChanged = false;
                                        // Example: DriverCount is 4, the stored bits are 1,1,0,0
                                        // and the current bits are 1,0,0,0. Bit 1 differs, so the
                                        // loop stops there and the full four-entry list is sent.
                                        // Bits at or above DriverCount are never compared, so
                                        // changes there never trigger a send.
                                        for (int bitIndex = 0; bitIndex < telvotecMnsDevice.MassNotifier.DriverCount; bitIndex++)
                                        {
                                            if (this.driversMuted[deviceIndex][bitIndex] != driversMuted[bitIndex])
                                            {
                                                bitChanged = true;
                                                break;
                                            }
                                        }

                                        if (bitChanged == false)
                                        {
                                            break;
                                        }

                                        // The stored mask becomes the value the property returned,
                                        // and later passes compare against it through the same bit
                                        // indexer.
                                        this.driversMuted[deviceIndex] = driversMuted;

                                        if (mnsFields.Contains(jsonClass))
                                        {
                                            // If jsonClass exists, then add new values to existing jsonClass
                                            ((Hashtable)mnsFields[jsonClass]).Add(propertyName, areaList);
                                        }
                                        else
                                        {
                                            // differencesHashtable is still empty at this point;
                                            // clearing it keeps the new MnsState table limited to
                                            // this one key.
                                            differencesHashtable.Clear();
                                            differencesHashtable.Add(propertyName, areaList);
                                            mnsFields.Add(jsonClass, differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region DriversActive

                                // Same flow as DriversMuted, applied to the DriversActive mask and
                                // the driversActive snapshot list.
                                case ("DriversActive"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        BitMask32 driversActive = telvotecMnsDevice.MassNotifier.DriversActive;

                                        if (driversActive == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": MassNotifier.DriversActive == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.driversActive.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.driversActive.Count");
                                            break;
                                        }

                                        areaList = driversActive.ToArrayList(telvotecMnsDevice.MassNotifier.DriverCount);

                                        bool bitChanged = false;
                                        for (int bitIndex = 0; bitIndex < telvotecMnsDevice.MassNotifier.DriverCount; bitIndex++)
                                        {
                                            if (this.driversActive[deviceIndex][bitIndex] != driversActive[bitIndex])
                                            {
                                                bitChanged = true;
                                                break;
                                            }
                                        }

                                        if (bitChanged == false)
                                        {
                                            break;
                                        }

                                        this.driversActive[deviceIndex] = driversActive;


                                        if (mnsFields.Contains(jsonClass))
                                        {
                                            // If jsonClass exists, then add new values to existing jsonClass
                                            ((Hashtable)mnsFields[jsonClass]).Add(propertyName, areaList);
                                        }
                                        else
                                        {
                                            differencesHashtable.Clear();
                                            differencesHashtable.Add(propertyName, areaList);
                                            mnsFields.Add(jsonClass, differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region DriversFaulted

                                // Same flow as DriversMuted, applied to the DriversFaulted mask
                                // and the driversFaulted snapshot list.
                                case ("DriversFaulted"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        BitMask32 driversFaulted = telvotecMnsDevice.MassNotifier.DriversFaulted;

                                        if (driversFaulted == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": MassNotifier.DriversFaulted == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.driversFaulted.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.driversFaulted.Count");
                                            break;
                                        }

                                        areaList = driversFaulted.ToArrayList(telvotecMnsDevice.MassNotifier.DriverCount);

                                        bool bitChanged = false;
                                        for (int bitIndex = 0; bitIndex < telvotecMnsDevice.MassNotifier.DriverCount; bitIndex++)
                                        {
                                            if (this.driversFaulted[deviceIndex][bitIndex] != driversFaulted[bitIndex])
                                            {
                                                bitChanged = true;
                                                break;
                                            }
                                        }

                                        if (bitChanged == false)
                                        {
                                            break;
                                        }

                                        this.driversFaulted[deviceIndex] = driversFaulted;
                                        if (mnsFields.Contains(jsonClass))
                                        {
                                            // If jsonClass exists, then add new values to existing jsonClass
                                            ((Hashtable)mnsFields[jsonClass]).Add(propertyName, areaList);
                                        }
                                        else
                                        {
                                            differencesHashtable.Clear();
                                            differencesHashtable.Add(propertyName, areaList);
                                            mnsFields.Add(jsonClass, differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region AmpsFaulted

                                // Amplifier faults use a BitMask16 and AmplifierCount in place of
                                // DriverCount; otherwise the flow matches the driver masks.
                                case ("AmpsFaulted"):
                                    {
                                        jsonClass = "MnsState";
                                        telvotecMnsDevice = obj as ITelvotecMnsDevice;

                                        if ((telvotecMnsDevice == null) || (telvotecMnsDevice.HasMassNotifier == false))
                                        {
                                            break;
                                        }

                                        BitMask16 ampsFaulted = telvotecMnsDevice.MassNotifier.AmpsFaulted;

                                        if (ampsFaulted == null)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": MassNotifier.AmpsFaulted == null");
                                            break;
                                        }

                                        if (deviceIndex >= this.ampsFaulted.Count)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": deviceIndex >= this.ampsFaulted.Count");
                                            break;
                                        }

                                        areaList = ampsFaulted.ToArrayList(telvotecMnsDevice.MassNotifier.AmplifierCount);

                                        bool bitChanged = false;
                                        for (int bitIndex = 0; bitIndex < telvotecMnsDevice.MassNotifier.AmplifierCount; bitIndex++)
                                        {
                                            if (this.ampsFaulted[deviceIndex][bitIndex] != ampsFaulted[bitIndex])
                                            {
                                                bitChanged = true;
                                                break;
                                            }
                                        }

                                        if (bitChanged == false)
                                        {
                                            break;
                                        }

                                        this.ampsFaulted[deviceIndex] = ampsFaulted;

                                        if (mnsFields.Contains(jsonClass))
                                        {
                                            // If jsonClass exists, then add new values to existing jsonClass
                                            ((Hashtable)mnsFields[jsonClass]).Add(propertyName, areaList);
                                        }
                                        else
                                        {
                                            differencesHashtable.Clear();
                                            differencesHashtable.Add(propertyName, areaList);
                                            mnsFields.Add(jsonClass, differencesHashtable);
                                        }

                                        break;
                                    }

                                #endregion

                                #region Reconnecting

                                // Reconnecting is sent at the top level as the current boolean.
                                // Once a device with ReconnectLostConnection has its per-device
                                // flag set, further Reconnecting flags send nothing until the
                                // ConnectionState case sees Connected and clears the flag. A true
                                // reading sets the flag; a false reading is sent without changing
                                // it.
                                case ("Reconnecting"):
                                    {
                                        jsonClass = String.Empty;
                                        if ((telvotec.ReconnectLostConnection == true) && (this.telvotecReconnecting[deviceIndex] == true))
                                        {
                                            // No need to send any kind of value to Telvotec Control Center
                                            break;
                                        }

                                        if (telvotec.Reconnecting == true)
                                        {
                                            this.telvotecReconnecting[deviceIndex] = true;
                                        }

                                        mnsFields.Add(propertyName, telvotec.Reconnecting);
                                        break;
                                    }

                                #endregion

                                #region SatelliteStatus

                                case ("SatelliteStatus"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.SatelliteStatus);
                                        break;
                                    }

                                #endregion

                                #region Status

                                case ("Status"):
                                    {
                                        // Status text is reduced to Disconnected while the device
                                        // is reconnecting or not connected. It is sent only when
                                        // the reduced text differs from telvotecStatus for this
                                        // device.
                                        jsonClass = String.Empty;
                                        // This first check compares the raw device text with the
                                        // stored text, which may already be the reduced
                                        // Disconnected. Equal values end the case without touching
                                        // the snapshot.
                                        if (this.telvotecStatus[deviceIndex] == telvotec.Status)
                                        {
                                            break;
                                        }

                                        string statusString = telvotec.Status;
                                        // ReconnectLostConnection together with the per-device
                                        // reconnecting flag marks a reconnect in progress. In that
                                        // state, as when NotConnected is true, the raw text is
                                        // replaced.
                                        if ((telvotec.ReconnectLostConnection && this.telvotecReconnecting[deviceIndex]) ||
                                            (telvotec.NotConnected == true))
                                        {
                                            statusString = "Disconnected";
                                        }

                                        // Example: the stored text is Disconnected, and the device
                                        // reports some other text while NotConnected is true. The
                                        // raw check above passes, the text is reduced to
                                        // Disconnected, this comparison finds no change and
                                        // nothing is sent; the stored value is rewritten with the
                                        // same text.
                                        if (this.telvotecStatus[deviceIndex] != statusString)
                                        {
                                            mnsFields.Add(propertyName, statusString);
                                        }

                                        this.telvotecStatus[deviceIndex] = statusString;

                                        break;
                                    }

                                #endregion

                                #region Activity

                                // Activity is added on every flag, with no connection check and no
                                // comparison.
                                case ("Activity"):
                                    {
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.Activity);
                                        break;
                                    }

                                #endregion

                                #region RemoteIpAddress

                                case ("RemoteIpAddress"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.RemoteIpAddress);
                                        break;
                                    }

                                #endregion

                                #region IpGatewayAddress

                                case ("IpGatewayAddress"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.IpGatewayAddress);
                                        break;
                                    }

                                #endregion

                                #region SubnetMask

                                case ("SubnetMask"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.SubnetMask);
                                        break;
                                    }

                                #endregion

                                #region DhcpConfiguration

                                case ("DhcpConfiguration"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        mnsFields.Add(propertyName, telvotec.DhcpConfiguration);
                                        break;
                                    }

                                #endregion

                                #region FileTransferStatus

                                // File transfer status exists only on the concrete
                                // TelvotecMnsDeviceGen2 type; other devices skip it. Its value is
                                // sent as the Hashtable produced by ToHashtable.
                                case ("FileTransferStatus"):
                                    {
                                        if (telvotec.NotConnected == true)
                                        {
                                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": telvotec.NotConnected == true");
                                            break;
                                        }
                                        jsonClass = String.Empty;
                                        telvotecMnsDeviceGen2 = obj as TelvotecMnsDeviceGen2;
                                        if (telvotecMnsDeviceGen2 == null)
                                        {
                                            break;
                                        }

                                        mnsFields.Add(propertyName, telvotecMnsDeviceGen2.MassNotifier.FileTransferStatus.ToHashtable());
                                        break;
                                    }

                                #endregion

                                // Property names with no matching case are traced at Information
                                // level and produce no output.
                                default:
                                    {
                                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, this.className + nameofMethod + ": propertyName: " + propertyName);
                                        break;
                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception in one property case is logged with its message, and
                            // the loop moves on to the next name. Fields already added to
                            // mnsFields before the throw remain and are still sent.
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod + ": " + ex.Message);
                        }
                    }

                    // A device contributes to the message only if at least one field was added
                    // during this pass.
                    if ((mnsFields != null) && (mnsFields.Count > 0))
                    {
                        Hashtable ht = new Hashtable();
                        // Each device is wrapped in its own single-key table keyed by its Guid
                        // text. The resulting list is shaped like [{guid1: fields1}, {guid2:
                        // fields2}].
                        ht.Add(telvotec.Guid.ToString(), mnsFields);
                        objectList.Add(ht);
                    }
                }

                // The encoded message has the form {DevicePropertyChanged: [ {guid: fields}, ...
                // ]}, built once per pass for every device with output.
                if (objectList.Count > 0)
                {
                    // A batch covering more than one device is only traced at Verbose level; it is
                    // sent the same way as a single-device batch.
                    if (objectList.Count > 1)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, this.className + nameofMethod);
                    }

                    Hashtable jsonFields = new Hashtable();
                    jsonFields.Add("DevicePropertyChanged", objectList);

                    string response = Json.JsonEncode(jsonFields);

                    // When encoding yields nothing, the pass logs and sends nothing, and the
                    // heartbeat counter is not reset.
                    if (String.IsNullOrEmpty(response))
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.className + nameofMethod);
                    }
                    else
                    {
                        // Any change message that is sent resets the idle count, so heartbeats go
                        // out only after a run of passes with no changes.
                        this.counter = 0;

                        this.SendStreamData(response);
                    }
                }
                else
                {
                    // A HeartBeatCount of zero or less turns the heartbeat off. Otherwise a
                    // heartbeat goes out after HeartBeatCount * 2 consecutive idle passes. For
                    // example, with HeartBeatCount 5 one is sent on the tenth idle pass, and
                    // counting then starts again from zero.
                    if (this.HeartBeatCount > 0)
                    {
                        this.counter++;
                        if (this.counter >= (this.HeartBeatCount * 2))
                        {
                            // Send the current time in the form of yyyyMMdd-HHmmss.fff
                            this.counter = 0;

                            Hashtable jsonFields = new Hashtable();
                            // DateTime.Now gives local time, and the message has a single key, HB.
                            jsonFields.Add("HB", DateTime.Now.ToString("yyyyMMdd-HHmmss.fff"));

                            string response = Json.JsonEncode(jsonFields);

                            // Unlike the change path, the encoded heartbeat is sent without an
                            // empty check.
                            this.SendStreamData(response);
                        }
                    }
                }

                // Clearing runs for every index, including devices that were skipped, cut off by
                // the DeviceCount check or not connected. A flagged change that produced no output
                // is therefore not retried, and it is reported only if it is flagged again.
                for (int deviceIndex = 0; deviceIndex < this.devicePropertyChangedFields.Count; deviceIndex++)
                {
                    // Done with all properties, so clear them
                    this.devicePropertyChangedFields[deviceIndex].Clear();
                }
            }

            // The restart is skipped if timer became null while this pass was running.
            if (this.timer != null)
            {
                this.timer.Start();
            }
        }
    }
}
