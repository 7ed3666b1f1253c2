/*
 * Keeps a device list that holds only Telvotec device objects. It turns discovery responses and
 * saved XML or JSON data into concrete device classes. At construction it replaces the inherited
 * Discovery object with a TelvotecDeviceDiscovery. When a background scan finishes,
 * HandleDiscoveryCompleted classifies each response and copies the Guid of any known device with
 * the same MAC, IP and type. It then rebuilds the visible discovered list only if the scanned set
 * differs from what is already shown. Devices added directly as objects pass through
 * VerifyTelvotecGuid, which draws new Guids until none in DeviceList is equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;

using AudioStreamerLibrary.Protocol.Barix;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

using IoDeviceLibrary.Protocol.Lantronix;

namespace ObneVex.Devices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceManager : DeviceManager
    {
        /// <summary>
        /// Every trace message starts with this prefix followed by the method name.
        /// </summary>
        const string className = "TelvotecDeviceManager";

        #region Properties

        /// <summary>
        /// Null when nothing is selected or when the selected device does not implement
        /// ITelvotecDevice.
        /// </summary>
        public ITelvotecDevice SelectedTelvotec
        {
            get
            {
                // The as cast gives null instead of throwing, so a foreign or missing selection
                // reads as null.
                return SelectedDevice as ITelvotecDevice;
            }
        }
        #endregion

        #region Construction

        public TelvotecDeviceManager()
            : base()
        {
            string methodName = "::TelvotecDeviceManager";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            // Swaps in the Telvotec-specific discovery, so every scan this manager runs produces
            // responses that the type checks in HandleDiscoveryCompleted know how to map.
            initializeProperties();
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Only devices implementing ITelvotecBase are accepted. isTelvotecGuidUnique casts every
        /// DeviceList entry to that interface, so a foreign device in the list would make that loop
        /// throw.
        /// </summary>
        public override void AddDevice(ICommunicationsDevice device)
        {
            string methodName = "::AddDevice(CommonLibrary.Devices.ICommunicationsDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            // A device of the wrong type is rejected before anything in the list changes.
            ITelvotecBase telvotec = device as ITelvotecBase;
            if (telvotec == null)
            {
                throw new NotSupportedException("Invalid device type");
            }

            // This can overwrite the Guid of the caller's object with a fresh one when it clashes
            // with a listed device. The caller may therefore get back a device with a different
            // Guid from the one it passed in.
            VerifyTelvotecGuid(telvotec);

            base.AddDevice(device);
        }
        /// <summary>
        /// Builds a device from a discovery response using only the first-generation classifier, so
        /// any type other than MNS or IO becomes an Rx device. The result goes straight to
        /// base.AddDevice, so the Guid check in the other overload is not applied on this path.
        /// </summary>
        public override void AddDevice(IDiscoveryResponse discoveryResponse)
        {
            string methodName = "::AddDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            TelvotecDeviceTypes deviceType = TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse);
            ITelvotecBase telvotec = null;

            if (deviceType == TelvotecDeviceTypes.TELVOTEC_MNS)
            {
                telvotec = new TelvotecMnsDevice(discoveryResponse);
            }
            else if (deviceType == TelvotecDeviceTypes.TELVOTEC_IO)
            {
                telvotec = new TelvotecIoDevice(discoveryResponse);
            }
            else
            {
                telvotec = new TelvotecRxDevice(discoveryResponse);
            }

            base.AddDevice(telvotec);
        }

        /// <summary>
        /// Runs when the discovery background worker finishes. Cancellation and worker errors are
        /// only logged, and the list shown to the user stays as it was.
        /// </summary>
        protected override void HandleDiscoveryCompleted(RunWorkerCompletedEventArgs e)
        {
            string methodName = "::HandleDiscoveryCompleted";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            if (e.Cancelled)
            {
                // User cancelled, probably logged out!
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.METHOD_EXIT, className + methodName + ": Background worker cancelled by user.");
            }
            else if (e.Error != null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.METHOD_DATA, className + methodName + ": An error occurred in the background worker.");
            }
            else if (Discovery.DiscoveryResponseList.Count <= 0 && DiscoveredDevices.Count > 0)
            {
                // Take care of removing the devices if the URL response list is empty
                ClearDiscoveredDevices();
                OnPropertyChanged("DiscoveredDevices");
            }
            else
            {
                // Holds one new device object per non-null response, in response order. This
                // becomes the new shown list if replacement is needed.
                List<ICommunicationsDevice> devicesToAdd = new List<ICommunicationsDevice>();

                // Check to see if new devices were discovered
                foreach (IDiscoveryResponse discoveryResponse in DiscoveryResponseList)
                {
                    if (discoveryResponse == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.METHOD_PARAMETERS, className + methodName + ":discoveryResponse == null");
                        continue;
                    }

                    // NXT's publish MCB-TELVOTEC type. Hence we always call TelvotecNxtDevice.GetTelvotecDeviceType()
                    // first; if it turns out to be a GEN-1 we then call TelvotecNetworkDevice.GetTelvotecDeviceType().

                    ITelvotecBase telvotecDevice = null;
                    // The NXT classifier runs first. NXT maps to TelvotecNxtDevice, Ixvilix_Edge
                    // to TelvotecMnsDeviceGen2 and IO to TelvotecIoDevice. Every other result
                    // falls back to choosing by response type.
                    TelvotecDeviceTypes deviceType = TelvotecNxtDevice.GetTelvotecDeviceType(discoveryResponse);

                    if (deviceType == TelvotecDeviceTypes.TELVOTEC_NXT)
                    {
                        telvotecDevice = new TelvotecNxtDevice(discoveryResponse);
                    }
                    else if (deviceType == TelvotecDeviceTypes.Ixvilix_Edge)
                    {
                        telvotecDevice = new TelvotecMnsDeviceGen2(discoveryResponse);
                    }
                    else if (deviceType == TelvotecDeviceTypes.TELVOTEC_IO)
                    {
                        telvotecDevice = new TelvotecIoDevice(discoveryResponse);
                    }
                    else
                    {
                        // For a BarixDiscoveryResponse the first-generation classifier picks IO,
                        // and any other result becomes MNS. A Lantronix response always becomes an
                        // IO device, and any remaining response type becomes an Rx device.
                        if (discoveryResponse is BarixDiscoveryResponse)
                        {
                            deviceType = TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse);

                            if (deviceType == TelvotecDeviceTypes.TELVOTEC_IO)
                            {
                                telvotecDevice = new TelvotecIoDevice(discoveryResponse);
                            }
                            else
                            {
                                telvotecDevice = new TelvotecMnsDevice(discoveryResponse);
                            }
                        }
                        else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
                        {
                            telvotecDevice = new TelvotecIoDevice(discoveryResponse);
                        }
                        else
                        {
                            telvotecDevice = new TelvotecRxDevice(discoveryResponse);
                        }
                    }

                    // Check for a MacAddress to device match in the reference (i.e. previously discovered) device list
                    for (int i = 0; i < DeviceCount; i++)
                    {
                        ITelvotecBase discoveredDeviceTelvotec = DeviceList[i] as ITelvotecBase;

                        if (discoveredDeviceTelvotec == null)
                        {
                            continue;
                        }

                        if (discoveredDeviceTelvotec.MacAddress == telvotecDevice.MacAddress &&
                            discoveredDeviceTelvotec.RemoteIpAddress == telvotecDevice.RemoteIpAddress &&
                            discoveredDeviceTelvotec.TelvotecType == telvotecDevice.TelvotecType)
                        {
                            // We found a device that matched the MacAddress
                            telvotecDevice.Guid = discoveredDeviceTelvotec.Guid;
                            break;
                        }
                    }

                    devicesToAdd.Add(telvotecDevice);
                }

                // Different counts go straight to replacement. With equal counts, say 3 shown and
                // 3 found, each new device must match a shown device on MAC, IP and type. If even
                // one finds no match, the whole shown list is replaced.
                if (devicesToAdd.Count == DiscoveredDevices.Count)
                {
                    bool replaceVisibleDiscoveryList = false;

                    for (int newCounter = 0; newCounter < devicesToAdd.Count; newCounter++)
                    {
                        ITelvotecBase newTelvotec = devicesToAdd[newCounter] as ITelvotecBase;

                        if (newTelvotec == null)
                        {
                            replaceVisibleDiscoveryList = true;
                            break;
                        }

                        bool found = false;
                        for (int discoveredCounter = 0; discoveredCounter < DiscoveredDevices.Count; discoveredCounter++)
                        {
                            ITelvotecBase discoveredTelvotec = DiscoveredDevices[discoveredCounter] as ITelvotecBase;

                            if (discoveredTelvotec == null)
                            {
                                replaceVisibleDiscoveryList = true;
                                // Setting the outer counter past its limit ends the outer loop as
                                // well after this break. A shown entry that is not a Telvotec
                                // device therefore forces replacement at once.
                                newCounter = devicesToAdd.Count;
                                break;
                            }

                            if (discoveredTelvotec.MacAddress == newTelvotec.MacAddress
                                && discoveredTelvotec.RemoteIpAddress == newTelvotec.RemoteIpAddress
                                && discoveredTelvotec.TelvotecType == newTelvotec.TelvotecType)
                            {
                                // Copying the Guid here matters only when replacement still
                                // happens later. In that case the matched new devices keep the
                                // shown devices' Guids when they are re-added.
                                newTelvotec.Guid = discoveredTelvotec.Guid;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            replaceVisibleDiscoveryList = true;
                            break;
                        }
                    }

                    // Returning here skips the PropertyChanged notification, so subscribers hear
                    // only about scans that change the shown set.
                    if (!replaceVisibleDiscoveryList)
                    {
                        // We have discovered the same devices - bail
                        // no need to bother the user with this information
                        return;
                    }
                }

                // Add the found devices to the device manager

                // Remove all the devices that were discovered
                ClearDiscoveredDevices();

                // The shown list has just been cleared and is rebuilt in full from devicesToAdd,
                // in response order.
                foreach (ICommunicationsDevice device in devicesToAdd)
                {
                    AddDiscoveredDevice(device);
                }

                // Notify any subscribers any devices were added
                OnPropertyChanged("DiscoveredDevices");
            }
        }

        /// <summary>
        /// Reads the first element it meets. The Rx and legacy device tags give a TelvotecRxDevice,
        /// and the two MNS tags give a TelvotecMnsDevice. Any other element name is logged and
        /// leaves the result null. After ReadXml returns, the loop keeps reading and stops at the
        /// first end element it meets. This path recognizes only the Rx and MNS tags, while the
        /// JSON path also knows Gen2, IO and NXT.
        /// </summary>
        protected override ICommunicationsDevice GetDeviceFromXml(string data)
        {
            string methodName = "::GetDeviceFromXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            ICommunicationsDevice device = null;

            try
            {
                StringReader stringReader = new StringReader(data);
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if ((reader.Name == "TelvotecRxDevice") || (reader.Name == "TelvotecDevice"))
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.METHOD_ENTRY, className + methodName + ": " + reader.Name);
                                device = new TelvotecRxDevice();
                                device.ReadXml(reader);

                            }
                            else if (reader.Name == "TelvotecMnsDevice" || reader.Name == "TelvotecMassNotificationDevice")
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.METHOD_ENTRY, className + methodName + ": " + reader.Name);
                                device = new TelvotecMnsDevice();
                                device.ReadXml(reader);

                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.METHOD_DATA, className + methodName);
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.METHOD_DATA, e.ToString());
                // Parse failures are logged and then passed on to the caller instead of returning
                // null.
                throw e;
            }

            return device;
        }
        /// <summary>
        /// Each top-level key names a device class, and its value is a nested Hashtable that the
        /// new device fills itself from. If several keys are recognized, the last one enumerated
        /// wins, and Hashtable enumeration order is not defined. A key that is not a string, or a
        /// value that is not a Hashtable, fails its cast; the exception is logged and rethrown.
        /// </summary>
        protected override ICommunicationsDevice GetDeviceFromJson(Hashtable hashtable)
        {
            string methodName = "::GetDeviceFromJson";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            if (hashtable == null)
            {
                // A null table gives a null device without logging an error. An empty table also
                // returns null, because the loop body never runs.
                return null;
            }

            ICommunicationsDevice device = null;

            try
            {
                foreach (DictionaryEntry entry in hashtable)
                {
                    String key = (string)entry.Key;

                    if ((key == "TelvotecRxDevice") || (key == "TelvotecDevice"))
                    {
                        device = new TelvotecRxDevice();
                        device.FromHashtable((Hashtable)entry.Value);
                    }
                    else if (key == "TelvotecMnsDevice" || key == "TelvotecMassNotificationDevice")
                    {
                        device = new TelvotecMnsDevice();
                        device.FromHashtable((Hashtable)entry.Value);
                    }
                    else if (key == "TelvotecMnsDeviceGen2" || key == "TelvotecMnsDeviceGen2")
                    {
                        device = new TelvotecMnsDeviceGen2();
                        device.FromHashtable((Hashtable)entry.Value);
                    }
                    else if (key == "TelvotecIoDevice" || key == "TelvotecIoDevice")
                    {
                        device = new TelvotecIoDevice();
                        device.FromHashtable((Hashtable)entry.Value);
                    }
                    else if (key == "TelvotecNxtDevice" || key == "TelvotecNxtDevice")
                    {
                        device = new TelvotecNxtDevice();
                        device.FromHashtable((Hashtable)entry.Value);
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.METHOD_DATA, className + methodName);
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.METHOD_DATA, e.ToString());
                throw e;
            }

            return device;
        }
        /// <summary>
        /// Leaves the Guid unchanged if no entry in DeviceList has it. Otherwise it assigns
        /// Guid.NewGuid repeatedly until the check passes. Called from AddDevice before the device
        /// joins the list, so the device is never compared with itself.
        /// </summary>
        protected void VerifyTelvotecGuid(ITelvotecBase telvotec)
        {
            string methodName = "::VerifyTelvotecGuid";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            // Generate new Guids until the device's Guid is unique in the device list
            while (!isTelvotecGuidUnique(telvotec))
            {
                UInt32 data_v = 0;

                telvotec.Guid = Guid.NewGuid();

                Guid new_id = telvotec.Guid;

                byte[] bytes_v = new_id.ToByteArray();

                for (int i = 0; i < 4; i++)
                {
                    data_v += (UInt32)bytes_v[i] << (8 * i);
                }

                data_v &= 0x7FFFFFFF;
            }
        }

        #endregion

        #region Private helper routines

        /// <summary>
        /// Called only from the constructor. The discovery object set here is the one whose
        /// responses HandleDiscoveryCompleted later classifies.
        /// </summary>
        void initializeProperties()
        {
            string methodName = "::initializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            this.Discovery = new TelvotecDeviceDiscovery();
        }

        /// <summary>
        /// Compares the Guid with every entry in DeviceList and returns false at the first equal
        /// one. An empty list returns true.
        /// </summary>
        private bool isTelvotecGuidUnique(ITelvotecBase telvotec)
        {
            string methodName = "::IsTelvotecGuidUnique";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + methodName);

            foreach (ITelvotecBase tempTelvotec in this.DeviceList)
            {
                if (tempTelvotec.Guid == telvotec.Guid)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
