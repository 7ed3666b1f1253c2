/*
 * Resets per-device state and serves device-discovery queries for this web information server.
 * initializeProperties stops the timer and takes lockDevicePropertyChanged. It then rebuilds a set
 * of parallel lists so that each holds one default entry per device index, and restarts the timer.
 * initializeList supplies each empty, presized list. getDiscoveredDevicesArrayList filters
 * DeviceManager.DiscoveredDevices by the request's query parameters and returns one field
 * collection per matching device. getString turns control characters into spaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;

using RouterLibrary.Protocol.MikroTik;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Servers;
using CommonLibrary.Protocol;
using PanTiltLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec;
using VideoStreamerLibrary.Protocol.Axis;
using StatusType = MassNotificationLibrary.Protocol.Telvotec.StatusType;
using IoDeviceLibrary.Protocol;
using NAudio.Telvotec.AudioIo;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : global::CommonLibrary.Servers.WebInformationServer
    {

        #region Private methods

        private void initializeProperties()
        {
            const String methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The timer stays stopped while the lists are rebuilt and is started again at the end,
            // and only if it exists.
            counter = 0;
            if (timer != null)
            {
                timer.Stop();
            }

            // Clearing and refilling happen under one lock, so code that takes the same lock never
            // sees a list that is half rebuilt.
            lock (lockDevicePropertyChanged)
            {
                initializeList<Boolean>(ref telvotecReconnecting);
                initializeList<List<string>>(ref devicePropertyChangedFields);

                initializeList<SystemResourcePrintFieldsType>(ref mikrotikSystemResourcePrintFields);

                initializeList<MediaFieldsType>(ref axisMediaFields);
                initializeList<NetworkFieldsType>(ref axisNetworkFields);
                initializeList<StatusFieldsType>(ref axisStatusFields);

                initializeList<List<SoftLimitType>>(ref panTiltSoftLimits);
                // Built once as a template; each device index gets its own new List copied from it
                // inside the loop.
                List<SoftLimitType> newSoftLimits = new List<SoftLimitType>(4) 
                {
                    new SoftLimitType(),
                    new SoftLimitType(),
                    new SoftLimitType(),
                    new SoftLimitType() 
                };

                initializeList<ConnectionStateType>(ref telvotecConnectionState);
                initializeList<string>(ref telvotecStatus);

                initializeList<StatusType>(ref mnsStatus);
                initializeList<StatusDetailsType>(ref mnsStatusDetails);
                initializeList<AudioFilePlaybackStatusType>(ref mnsAudioFilePlaybackStatus);
                initializeList<BatteryDetailedStatusType>(ref mnsBatteryDetailedStatus);
                initializeList<IPowerModuleDetailedStatusType>(ref powerModuleDetailedStatus);
                initializeList<CpuDetailedStatusType>(ref cpuDetailedStatus);
                initializeList<BitMask32>(ref driversMuted);
                initializeList<BitMask32>(ref driversActive);
                initializeList<BitMask32>(ref driversFaulted);
                initializeList<BitMask16>(ref ampsFaulted);

                // Each pass appends exactly one entry to every list, so afterwards every list has
                // Count equal to DeviceCount and position i in each refers to the same device. For
                // example, DeviceCount 3 gives three entries per list, and DeviceCount 0 leaves
                // them all empty.
                for (int index = 0; index < DeviceCount; index++)
                {
                    telvotecReconnecting.Add(false);
                    devicePropertyChangedFields.Add(new List<string>());

                    mikrotikSystemResourcePrintFields.Add(new SystemResourcePrintFieldsType());

                    axisMediaFields.Add(new MediaFieldsType());
                    axisNetworkFields.Add(new NetworkFieldsType());
                    axisStatusFields.Add(new StatusFieldsType());

                    // A separate four-entry soft-limit list is added for every device index.
                    panTiltSoftLimits.Add(new List<SoftLimitType>(newSoftLimits));
                    // Defaults for a device not yet heard from: Not_Connected, an empty status
                    // text and zero-valued bit masks.
                    telvotecConnectionState.Add(ConnectionStateType.Not_Connected);
                    telvotecStatus.Add(String.Empty);
                    mnsStatus.Add(new StatusType());
                    mnsStatusDetails.Add(new StatusDetailsType());
                    mnsAudioFilePlaybackStatus.Add(new AudioFilePlaybackStatusType());
                    mnsBatteryDetailedStatus.Add(new BatteryDetailedStatusType());
                    // The list is typed by the interface IPowerModuleDetailedStatusType, and the
                    // concrete PowerModuleDetailedStatusType is what fills each slot.
                    powerModuleDetailedStatus.Add(new PowerModuleDetailedStatusType());
                    cpuDetailedStatus.Add(new CpuDetailedStatusType());
                    driversMuted.Add(new BitMask32(0));
                    driversActive.Add(new BitMask32(0));
                    driversFaulted.Add(new BitMask32(0));
                    ampsFaulted.Add(new BitMask16(0));
                }
            }

            if (timer != null)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Taken by ref so that a null field can be replaced with a new list; an existing list
        /// keeps its identity and is only emptied.
        /// </summary>
        private void initializeList<T>(ref List<T> list)
        {
            if (list == null)
            {
                // MakeGenericType closes List<> over T, so Activator.CreateInstance yields an
                // empty List<T>.
                var listGenericType = typeof(List<>).MakeGenericType(new Type[] { typeof(T) });
                list = (List<T>)Activator.CreateInstance(listGenericType);
            }
            list.Clear();
            // This must follow Clear, because setting Capacity below the current Count throws
            // ArgumentOutOfRangeException. Presizing to DeviceCount lets the loop's appends run
            // without regrowth.
            list.Capacity = DeviceCount;
        }

        /// <summary>
        /// Query parameters combine as AND: a device is returned only if every given parameter
        /// matches it exactly. For example, Type=X&amp;Name=Y keeps only devices whose type text is
        /// X and whose name is Y.
        /// </summary>
        private ArrayList getDiscoveredDevicesArrayList(List<string> fields, NameValueCollection queries)
        {
            const String methodName = "::getDiscoveredDevicesArrayList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            ArrayList arraylist = new ArrayList();
            for (int index = 0; index < DeviceManager.DiscoveredDevices.Count; index++)
            {
                // Discovered entries that do not implement ITelvotecBase are skipped.
                var device = DeviceManager.DiscoveredDevices[index] as ITelvotecBase;
                if (device == null)
                {
                    continue;
                }

                bool isQueryValid = true;
                // With null or empty queries, every discovered ITelvotecBase device is included.
                if (queries != null && 0 < queries.Count)
                {
                    foreach (string query in queries)
                    {
                        if (query == "Guid" || query == "Uid")
                        {
                            // Both Guid and Uid are compared with the device Guid. The query text
                            // is parsed with new Guid, which throws FormatException if it is not a
                            // valid GUID.
                            if (device.Guid != new Guid(queries[query]))
                            {
                                isQueryValid = false;
                                break;
                            }
                        }
                        else if (query == "MacAddress")
                        {
                            if (device.MacAddress != queries[query])
                            {
                                isQueryValid = false;
                                break;
                            }
                        }
                        else if (query == "Type")
                        {
                            // The type is compared through its ToString text, so the query must
                            // equal that text exactly, including case.
                            if (device.TelvotecType.ToString() != queries[query])
                            {
                                isQueryValid = false;
                                break;
                            }
                        }
                        else if (query == "Name")
                        {
                            if (device.DeviceName != queries[query])
                            {
                                isQueryValid = false;
                                break;
                            }
                        }
                        else if (query == "IpAddress")
                        {
                            if (device.RemoteIpAddress != queries[query])
                            {
                                isQueryValid = false;
                                break;
                            }
                        }
                        else
                        {
                            // An unrecognised parameter aborts the whole request rather than being
                            // ignored. The exception is raised only when at least one
                            // ITelvotecBase device is checked.
                            throw new ArgumentException("Unknown parameter: " + query);
                        }
                    }
                }
                if (isQueryValid == false)
                {
                    continue;
                }

                string[] requiredFields =
                {
                    "Uid",
                    "Guid",
                    "Name",
                    "DeviceName",
                    "Type",
                    "IpAddress",
                    "MacAddress"
                };
                // The requested fields are checked against these names inside the loop, once per
                // matching device; when no device matches, the check is not reached.
                AssertAreValidFields(fields, requiredFields, null);

                string[] ignoreFields =
                {
                    "MacAddress"
                };

                // MacAddress is passed as the ignore list, so it is not among the fields
                // parseFieldsHashtable collects. The calls that follow add the Uid/Guid,
                // Name/DeviceName, Type and IpAddress entries.
                var deviceFields = parseFieldsHashtable(device, null, ignoreFields);
                addSinglePropertyToHashtable(deviceFields, null, "Uid", "Guid", device.Guid);
                addSinglePropertyToHashtable(deviceFields, null, "Name", "DeviceName", device.DeviceName);
                addSinglePropertyToHashtable(deviceFields, null, "Type", null, device.TelvotecType);
                // An empty or null remote address is reported as IPAddress.Any, whose text form is
                // 0.0.0.0.
                addSinglePropertyToHashtable(deviceFields, null, "IpAddress", null, String.IsNullOrEmpty(device.RemoteIpAddress) ? IPAddress.Any.ToString() : device.RemoteIpAddress);

                arraylist.Add(deviceFields);
            }

            return arraylist;
        }

        private String getString(String value)
        {
            const String methodName = "::getString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Null and empty input both return String.Empty, so callers never receive null.
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            String returnValue = String.Empty;
            for (int index = 0; index < value.Length; index++)
            {
                char character = value[index];
                // Only code points below 0x20 are replaced, such as tab, carriage return and line
                // feed, so the length is preserved. For example, "a\tb" becomes "a b", while DEL
                // (0x7F) and all higher characters pass through unchanged.
                if (character < 0x20)
                {
                    character = ' ';
                }
                returnValue += character;
            }
            return returnValue;
        }

        #endregion Private methods

    }
}
