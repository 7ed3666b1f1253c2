/*
 * Serves the web server's JSON device requests: it changes a device's network and location
 * settings, sets driver mute states, adds a new device, and builds the hashtable that becomes a
 * device's JSON reply. modifyDeviceV1 and muteDeviceV1 look up a device in
 * DeviceManager.DeviceList by the Guid held under "Uid" or "Guid" and apply the requested changes.
 * They then pass the device's list index and the grown field list to getDeviceHashtableV1. That
 * method picks the addDeviceInfo, addDeviceMnsState, addDeviceVolume and addAmplifiers helpers
 * according to the device's interface, and each helper writes into the same reply hashtable. For
 * MNS-style devices the helpers also store copies of the notifier's status into the per-index
 * arrays mnsStatus, mnsStatusDetails, mnsAudioFilePlaybackStatus and powerModuleDetailedStatus, so
 * the index must lie within DeviceManager.DeviceCount. Any failure that is not already the
 * library's own exception is traced and rethrown as UNKNOWN_ERROR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ObneVex.Utilities;
using MassNotificationLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Servers;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Devices;
using NAudio.Telvotec.AudioIo;
using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol;
using System.Net;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using AudioStreamerLibrary.Devices;
using MassNotificationLibrary.Protocol;
using NAudio.Telvotec.Devices;
using MassNotificationLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        #region Private methods

        /// <summary>
        /// Modify a device.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="fields">The fields.</param>
        /// <returns></returns>
        /// <exception cref="ObneVex.Utilities.TelvotecException">
        /// </exception>
        private string modifyDeviceV1(Hashtable hashtable, List<string> fields)
        {
            // Joined with className to prefix every trace message from this method.
            string methodName = "::modifyDeviceV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            // A null field list is replaced so the Contains and Add calls below work. A non-null
            // list belongs to the caller and is extended in place, because the names added here
            // also tell getDeviceHashtableV1 which properties to put in the reply.
            if (fields == null)
            {
                fields = new List<string>();
            }

            // Stays empty when no device in the list has the requested guid, so an unknown guid
            // returns an empty string instead of throwing.
            string s = string.Empty;

            try
            {
                // Parse the guid value from the string.
                int deviceCount = DeviceManager.DeviceCount;
                // Declared outside the loop because its value at the matching device is the list
                // index that getDeviceHashtableV1 and the helpers use for the per-index status
                // arrays.
                int i = 0;
                // "Uid" is checked first and "Guid" is the fallback. When neither key is present,
                // MISSING_PARAMETER_GUID is thrown, and the first catch traces it and rethrows it
                // unchanged.
                string key = "Uid";

                if (!hashtable.ContainsKey(key))
                {
                    key = "Guid";
                    if (!hashtable.ContainsKey(key))
                    {
                        // The key must bey there!
                        throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_PARAMETER_GUID, "No Uid or Guid");
                    }
                }

                // A value that is not a string fails the cast, and a badly formed string makes the
                // Guid constructor throw FormatException. Both end in the general catch and become
                // UNKNOWN_ERROR.
                Guid guid = new Guid((string)hashtable[key]);

                // Iterate through the device list.
                for (; i < deviceCount; i++)
                {
                    // List entries that do not implement the network device interface are skipped,
                    // while the index still counts them.
                    ITelvotecNetworkDevice device = DeviceManager.DeviceList[i] as ITelvotecNetworkDevice;
                    if (device == null)
                    {
                        continue;
                    }

                    if (device.Guid != guid)
                    {
                        continue;
                    }

                    // Puts "Uid" in the reply fields unless the key used for the lookup is already
                    // listed, so the reply identifies the device.
                    if (!fields.Contains(key))
                    {
                        fields.Add("Uid");
                    }

                    // Get the fields to change.

                    // IP Address
                    bool addressChanged = false;
                    // Each setting starts from the device's current value, so UpdateConfiguration
                    // receives unchanged values for any keys the request leaves out.
                    string ipAddress = device.RemoteIpAddress;

                    // Every supplied setting follows the same steps: its name is added to the
                    // reply fields so the new value is echoed back, the value is read, and
                    // addressChanged is set.
                    if (hashtable.ContainsKey("IpAddress"))
                    {
                        if (!fields.Contains("IpAddress"))
                        {
                            fields.Add("IpAddress");
                        }

                        // The direct string cast means a non-string value throws
                        // InvalidCastException, which is reported as UNKNOWN_ERROR.
                        ipAddress = (string)hashtable["IpAddress"];
                        addressChanged = true;
                    }

                    // Subnet Mask
                    string subnetMask = device.SubnetMask;
                    if (hashtable.ContainsKey("SubnetMask"))
                    {
                        if (!fields.Contains("SubnetMask"))
                        {
                            fields.Add("SubnetMask");
                        }

                        subnetMask = (string)hashtable["SubnetMask"];
                        addressChanged = true;
                    }

                    // Gateway Address
                    string gatewayAddress = device.IpGatewayAddress;
                    if (hashtable.ContainsKey("IpGatewayAddress"))
                    {
                        if (!fields.Contains("IpGatewayAddress"))
                        {
                            fields.Add("IpGatewayAddress");
                        }

                        gatewayAddress = (string)hashtable["IpGatewayAddress"];
                        addressChanged = true;
                    }

                    // DeviceName
                    string deviceName = device.DeviceName;
                    if (hashtable.ContainsKey("Name"))
                    {
                        if (!fields.Contains("Name"))
                        {
                            fields.Add("Name");
                        }

                        // The name is grouped with the address settings, so a rename alone also
                        // triggers UpdateConfiguration.
                        deviceName = (string)hashtable["Name"];
                        addressChanged = true;
                    }

                    // Address configuration.
                    AddressConfigurationType addressConfiguration = device.DhcpConfiguration;
                    if (hashtable.ContainsKey("DhcpConfiguration"))
                    {
                        if (!fields.Contains("DhcpConfiguration"))
                        {
                            fields.Add("DhcpConfiguration");
                        }

                        // A decoded JSON value arrives either as a name or as a number. A name
                        // goes through case-sensitive Enum.Parse, which throws ArgumentException
                        // on an unknown name. A number is truncated to int, so 1.0 becomes enum
                        // value 1. A value of any other type keeps the current setting but still
                        // sets addressChanged.
                        if (hashtable["DhcpConfiguration"] is string)
                        {
                            addressConfiguration = (AddressConfigurationType)Enum.Parse(typeof(AddressConfigurationType), (string)hashtable["DhcpConfiguration"]);
                        }
                        else if (hashtable["DhcpConfiguration"] is double)
                        {
                            addressConfiguration = (AddressConfigurationType)(int)(double)hashtable["DhcpConfiguration"];
                        }

                        addressChanged = true;
                    }

                    // Location properties don't require a rebind!
                    // Latitude
                    if (hashtable.ContainsKey("Latitude"))
                    {
                        if (!fields.Contains("Latitude"))
                        {
                            fields.Add("Latitude");
                        }

                        // The location is written straight to the device without a
                        // reconfiguration. The unboxing cast accepts only a boxed double.
                        device.Latitude = (double)hashtable["Latitude"];
                    }

                    // Longitude
                    if (hashtable.ContainsKey("Longitude"))
                    {
                        if (!fields.Contains("Longitude"))
                        {
                            fields.Add("Longitude");
                        }

                        device.Longitude = (double)hashtable["Longitude"];
                    }

                    if (hashtable.ContainsKey("SpeakerType"))
                    {
                        if (!fields.Contains("SpeakerType"))
                        {
                            fields.Add("SpeakerType");
                        }

                        // SpeakerType accepts a name or a number through the getSpeakerType
                        // overloads. Any other value type is only traced, and the field name stays
                        // in the reply list.
                        if (hashtable["SpeakerType"] is string)
                        {
                            device.SpeakerType = getSpeakerType((string)hashtable["SpeakerType"]);
                        }
                        else if (hashtable["SpeakerType"] is double)
                        {
                            device.SpeakerType = getSpeakerType((double)hashtable["SpeakerType"]);
                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": invalid SpeakerTypes dic.Value: " + hashtable["SpeakerType"]);
                        }
                    }

                    // Device Type cannot be changed.

                    // If the values were changed, we want to restart the network connections.
                    if (addressChanged)
                    {
                        // Called once, after every key has been read, so a request that changes
                        // several address settings causes only one reconfiguration.
                        device.UpdateConfiguration(ipAddress, subnetMask, deviceName, gatewayAddress, addressConfiguration);
                    }

                    // Built after the changes are applied, so the JSON reply shows the new values,
                    // limited to the requested fields.
                    Hashtable info = getDeviceHashtableV1(device, i, fields);
                    s = Json.JsonEncode(info);

                    // Stops at the first device whose guid matches.
                    break;
                }
            }
            catch (TelvotecException telvotecEx)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": " + telvotecEx.Message);
                // Rethrown as is, so the caller sees the original error code.
                throw;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": " + ex.Message);
                // Any other failure, such as a bad cast or parse, is reported as UNKNOWN_ERROR and
                // carries the original message.
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            return s;
        }

        /// <summary>
        /// Mutes a device.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="errorList">List of exceptions that occurred.</param>
        /// <returns></returns>
        private string muteDeviceV1(Hashtable hashtable, List<string> fields, List<TelvotecException> errorList)
        {
            // Joined with className to prefix every trace message from this method.
            string methodName = "::muteDeviceV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (fields == null)
            {
                fields = new List<string>();
            }

            // Stays empty when no device matches, or when the Drivers value is not a list and the
            // device loop is left before the reply is built.
            string s = string.Empty;

            try
            {
                // Parse the guid value from the string.
                int deviceCount = DeviceManager.DeviceCount;
                int i = 0;
                string key = "Uid";

                // Unlike modifyDeviceV1, a missing id is added to errorList instead of being
                // thrown at this point.
                if (!hashtable.ContainsKey(key))
                {
                    key = "Guid";
                    if (!hashtable.ContainsKey(key))
                    {
                        // The key must be there!
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_PARAMETER_GUID, "No Uid or Guid"));
                    }
                }

                Guid guid = new Guid((string)hashtable[key]);

                // Iterate through the device list.
                for (; i < deviceCount; i++)
                {
                    ITelvotecNetworkDevice device = DeviceManager.DeviceList[i] as ITelvotecNetworkDevice;
                    if (device == null)
                    {
                        continue;
                    }

                    if (device.Guid != guid)
                    {
                        continue;
                    }

                    if (!fields.Contains(key))
                    {
                        fields.Add("Uid");
                    }

                    // Drivers must be a JSON array of booleans, where the position of each entry
                    // is the driver number and sets that bit in the mute mask.
                    if (hashtable.ContainsKey("Drivers"))
                    {
                        if (!(hashtable["Drivers"] is ArrayList))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": object type not supported");
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DRIVERS_ARRAY, "Drivers must be an array of booleans", guid.ToString()));
                            // Leaves the device loop itself, so no reply is built and the method
                            // returns an empty string.
                            break;
                        }

                        // The mute state is applied to sub-device 0, taken as the mass
                        // notification device.
                        TelvotecMassNotificationDevice mns = device.GetDevice(0) as TelvotecMassNotificationDevice;
                        // The mask starts with every bit clear, so only the listed true entries
                        // set bits. For example, [true, false, true] sets bits 0 and 2 and leaves
                        // all others clear.
                        BitMask32 muteBits = new BitMask32(0);

                        ArrayList driverList = hashtable["Drivers"] as ArrayList;
                        for (int j = 0; j < driverList.Count; j++)
                        {
                            // A non-boolean entry is recorded and stops the scan, but the bits
                            // already set are still sent by SetDriverMuteState below.
                            if (!(driverList[j] is bool))
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": object type not supported");
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DRIVER, "Invalid driver mute state: " + driverList[j].ToString(), guid.ToString()));
                                break;
                            }

                            // An entry past the mask's bit count stops the scan in the same way,
                            // and the earlier bits are still applied.
                            if (j >= muteBits.Count)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": object type not supported");
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DRIVER, "Driver number out of range: " + key, guid.ToString()));
                                break;
                            }

                            muteBits[j] = (bool)driverList[j];
                        }

                        // The whole mask is applied in one call after the scan.
                        mns.SetDriverMuteState(muteBits);
                    }
                    else
                    {
                        // A request without Drivers is recorded as MISSING_DRIVERS, but the
                        // device's reply is still built below.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": object type not found");
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_DRIVERS, "Missing driver number", guid.ToString()));
                    }

                    // The reply reflects the device after the mute call and is limited to the
                    // requested fields.
                    Hashtable info = getDeviceHashtableV1(device, i, fields);
                    s = Json.JsonEncode(info);

                    break;
                }
            }
            catch (TelvotecException telvotecEx)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": " + telvotecEx.Message);
                throw;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": " + ex.Message);
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            return s;
        }

        /// <summary>
        /// Adds the device.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <returns></returns>
        /// <exception cref="ObneVex.Utilities.TelvotecException">
        /// </exception>
        private string addDeviceV1(Hashtable hashtable)
        {
            // Joined with className to prefix every trace message from this method.
            string methodName = "::addDeviceV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            string s = string.Empty;

            try
            {
                ITelvotecBase device;
                // The device is built from the request before the duplicate check, so a duplicate
                // is disposed instead of being added.
                device = deviceFromHashtableV1(hashtable);

                // Ensure this device is not yet in the list; find it's guid value.
                // Treat any device with the same guid as a duplicate.
                // Any device with the same address as one already existing should
                // be considered a duplicate.
                foreach (ICommunicationsDevice info in DeviceManager.DeviceList)
                {
                    // Entries that do not implement the base interface are skipped.
                    ITelvotecBase testDevice = info as ITelvotecBase;
                    if (testDevice == null)
                        continue;

                    // A device with the same guid is a duplicate. The method returns an empty
                    // string without adding or saving anything.
                    if (testDevice.Guid == device.Guid)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ":TELVOTEC device already in list: " + ((ICommunicationsDevice)device).ToString());
                        device.Dispose();
                        device = null;

                        return string.Empty;
                    }
                    else if (testDevice.RemoteIpAddress == device.RemoteIpAddress &&
                        testDevice.DeviceName == device.DeviceName &&
                        testDevice.TelvotecType == device.TelvotecType &&
                        testDevice.Latitude == device.Latitude &&
                        testDevice.Longitude == device.Longitude)
                    {
                        // Second duplicate rule: address, name, type, latitude and longitude must
                        // all be equal. The coordinates are compared exactly as doubles.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ":TELVOTEC device already in list: " + ((ICommunicationsDevice)device).ToString());
                        device.Dispose();
                        device = null;

                        return string.Empty;
                    }
                }

                // Clear also empties the caller's request object. The variable is then pointed at
                // a new table that describes the created device.
                hashtable.Clear();

                // The reply is built with no field filter, and the four identity properties are
                // added explicitly afterwards.
                string[] restricted = { "ConnectionState", "Latitude", "Longitude", "SpeakerType" };
                hashtable = parseFieldsHashtable(device, null, restricted);
                addSinglePropertyToHashtable(hashtable, null, "Uid", "Guid", device.Guid);
                addSinglePropertyToHashtable(hashtable, null, "Name", "DeviceName", device.DeviceName);
                addSinglePropertyToHashtable(hashtable, null, "Type", null, device.TelvotecType);
                addSinglePropertyToHashtable(hashtable, null, "IpAddress", null, string.IsNullOrEmpty(device.RemoteIpAddress) ? IPAddress.Any.ToString() : device.RemoteIpAddress);

                // Return the new device as json
                s = Json.JsonEncode(hashtable);

                // The JSON is encoded before the device is registered, so the reply shows the
                // device as constructed. The device is added and then the list is saved, so the
                // saved list includes it.
                DeviceManager.AddDevice((ICommunicationsDevice)device);

                // Update the device list file.
                DeviceManager.SaveDeviceList();
            }
            catch (TelvotecException)
            {
                // The library's own errors pass through without an extra trace.
                throw;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Information, className + methodName + ": " + ex.Message);
                // Any other failure is traced and reported as UNKNOWN_ERROR with the original
                // message.
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            return s;
        }

        #region HashtableUtilities

        /// <summary>
        /// Builds the reply hashtable for one device. The requested fields are checked against
        /// legalFields, with "Amp" given as an extra argument, and the loop at the end turns each
        /// field starting with "Amp" into amplifier data. A device that is not connected gets only
        /// its base properties and ConnectionState. A connected one can also get MnsState, RxState
        /// or IoState, Volume and amplifier entries, depending on its interface.
        /// </summary>
        private Hashtable getDeviceHashtableV1(ITelvotecNetworkDevice telvotec, int index, List<string> fields)
        {
            string methodName = "::getDeviceHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);
            Hashtable hashtable = new Hashtable();

            // A null device gives an empty table instead of an exception.
            if (telvotec == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
                return hashtable;
            }

            string[] legalFields = { @"SubnetMask", @"IpGatewayAddress", @"Longitude", @"Latitude", @"SatelliteStatus", @"SpeakerType", @"Status", @"Activity", @"MacAddress", @"Uid", @"Guid", @"Name", @"DeviceName", @"Type", @"IpAddress", @"ConnectionState", @"MnsState", @"Volume" };
            AssertAreValidFields(fields, legalFields, "Amp");

            string[] restrictedFields = { @"SubnetMask", @"IpGatewayAddress" };
            string[] mandatoryFields = { @"SubnetMask", @"IpGatewayAddress", @"Longitude", @"Latitude", @"SatelliteStatus", @"SpeakerType", @"Status", @"Activity", @"MacAddress" };
            // Despite its name, this is true when the device is not connected. In that case only
            // SubnetMask and IpGatewayAddress are passed as the third argument, and the method
            // returns right after ConnectionState.
            bool containsMandatoryFields = telvotec.ConnectionState != ConnectionStateType.Connected;
            var retrievedFields = containsMandatoryFields ? restrictedFields : mandatoryFields;

            hashtable = parseFieldsHashtable(telvotec, fields, retrievedFields);
            addSinglePropertyToHashtable(hashtable, fields, "Uid", "Guid", telvotec.Guid);
            addSinglePropertyToHashtable(hashtable, fields, "Name", "DeviceName", telvotec.DeviceName);
            addSinglePropertyToHashtable(hashtable, fields, "Type", null, telvotec.TelvotecType);
            addSinglePropertyToHashtable(hashtable, fields, "IpAddress", null, string.IsNullOrEmpty(telvotec.RemoteIpAddress) ? IPAddress.Any.ToString() : telvotec.RemoteIpAddress);

            if (shouldAddField(fields, "ConnectionState"))
            {
                string conState = telvotec.ConnectionState.ToString();
                // Cannot_Connect is reported as Not_Connected, so clients see a single
                // disconnected state.
                if (conState == ConnectionStateType.Cannot_Connect.ToString())
                {
                    conState = ConnectionStateType.Not_Connected.ToString();
                }
                hashtable.Add(@"ConnectionState", conState);
            }

            // A device that is not connected gets no state, volume or amplifier data.
            if (containsMandatoryFields)
                return hashtable;

            // The interfaces are tested in the order MNS, Rx, IO, so a device implementing more
            // than one gets the first match.
            if (shouldAddField(fields, "MnsState"))
            {
                if (telvotec is ITelvotecMnsDevice)
                {
                    addDeviceInfoToHashtableV1(hashtable, telvotec as ITelvotecMnsDevice, index);
                }
                else if (telvotec is ITelvotecRxDevice)
                {
                    addDeviceInfoToHashtableV1(hashtable, telvotec as ITelvotecRxDevice, index);
                }
                else if (telvotec is ITelvotecIoDevice)
                {
                    addDeviceInfoToHashtableV1(hashtable, telvotec as ITelvotecIoDevice, index);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": device type not supported");
                }
            }

            // The MNS and Rx helpers already add "Volume", and Hashtable.Add throws
            // ArgumentException on a repeated key, hence the Contains check. Volume is added here
            // when MnsState was not requested.
            if (shouldAddField(fields, "Volume") && !hashtable.Contains("Volume"))
                addDeviceVolumeToHashtableV1(hashtable, telvotec);

            // Add the fields which were not common to both types.
            if (fields != null && fields.Count > 0)
            {
                foreach (string field in fields)
                {
                    // Each field such as "Amp3" appends one entry to MnsState's Amplifiers list,
                    // and only for MNS devices.
                    if (field.StartsWith("Amp"))
                    {
                        if (telvotec is ITelvotecMnsDevice)
                        {
                            addAmplifiersInfoToHashtableV1(hashtable, telvotec as ITelvotecMnsDevice, index, field);
                        }
                        else if (telvotec is ITelvotecRxDevice)
                        {
                            // Do nothing.
                            // See: addDeviceMnsStateToHashtableV1()
                        }
                        else if (telvotec is ITelvotecIoDevice)
                        {
                            // Do nothing.
                            // See: addDeviceMnsStateToHashtableV1()
                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ": device type not supported");
                        }
                    }
                }
            }

            return hashtable;
        }

        /// <summary>
        /// Adds the device information to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The device.</param>
        /// <param name="index">The index.</param>
        private void addDeviceInfoToHashtableV1(Hashtable hashtable, ITelvotecMnsDevice device, int index)
        {
            // Every guard only traces and adds nothing. The index is checked because the MNS
            // helper writes the per-index status arrays.
            string methodName = "::addDeviceInfoToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else
            {
                // Volume is added first, then the type-specific MnsState block.
                addDeviceVolumeToHashtableV1(hashtable, device);
                addDeviceMnsStateToHashtableV1(hashtable, device, index);
            }
        }


        /// <summary>
        /// Adds the device MNS state to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The device.</param>
        /// <param name="index">The index.</param>
        private void addDeviceMnsStateToHashtableV1(Hashtable hashtable, ITelvotecMnsDevice device, int index)
        {
            // Joined with className to prefix every trace message from this method.
            string methodName = "::addDeviceMnsStateToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
                device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U ||
                device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                // For the 360X, MNS_7U and Streamer types the state comes from the audio streamer.
                // When the streamer is not the expected streaming device type, nothing is added.
                Hashtable mnsInfo = new Hashtable();

                BarixStreamingDevice telvotec = device.AudioStreamer as BarixStreamingDevice;
                if (telvotec == null)
                {
                    return;
                }

                // MnsState
                bool audioActive = false;

                Hashtable flags = new Hashtable();
                // With the custom firmware controller, audio counts as active while it plays a
                // live stream or a local file. AmpsOn comes from PIO17 on every type except
                // Streamer, and AcPowerOn comes from PIO11 only on MNS_7U.
                if (telvotec.AudioController is IBarixControllerCustomTelvotecFirmware)
                {
                    IBarixControllerCustomTelvotecFirmware mns = telvotec.AudioController as IBarixControllerCustomTelvotecFirmware;
                    if (mns.Status == BarixCustomFirmwareStatus.playing_live_stream
                        || mns.Status == BarixCustomFirmwareStatus.playing_local_file)
                    {
                        audioActive = true;
                    }

                    if (!(device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer))
                    {
                        flags.Add("AmpsOn", mns.PIO17);
                    }

                    if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
                    {
                        flags.Add("AcPowerOn", mns.PIO11);
                    }
                }
                else if (telvotec.AudioController is IAudioStreamerDevice)
                {
                    // With a generic streamer controller, audio counts as active in any state
                    // other than Stopped.
                    IAudioStreamerDevice mns = telvotec.AudioController as IAudioStreamerDevice;
                    if (mns.AudioStreamState != AudioStreamerLibrary.AudioIo.AudioStateType.Stopped)
                    {
                        audioActive = true;
                    }
                }
                // AudioOn is always present and stays false when the controller matches neither
                // interface.
                flags.Add("AudioOn", audioActive);

                flags.Add("MuteOn", telvotec.Mute);
                flags.Add("RepeatOn", telvotec.Repeat);
                mnsInfo.Add("StatusFlags", flags);

                // Attenuation is the complement of the volume percentage, so a volume of 75 gives
                // an attenuation of 25.
                mnsInfo.Add("Attenuation", 100.0 - telvotec.VolumePercentage);
                mnsInfo.Add("EndpointVolume", telvotec.VolumePercentage);

                if (device.StreamPlaybackActive)
                {
                    // PlaybackStatus is included only while stream playback is active.
                    mnsInfo.Add("PlaybackStatus", device.AudioStreamer.AudioStreamProperties.ToHashtable());
                }

                mnsInfo.Add("Latitude", device.Latitude);
                mnsInfo.Add("Longitude", device.Longitude);
                hashtable.Add("MnsState", mnsInfo);
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || device.TelvotecType == TelvotecDeviceTypes.Ixvilix_Edge)
            {
                // The MNS and Ixvilix_Edge types read their state from the MassNotifier.
                Hashtable mnsInfo = new Hashtable();

                // I am doing this so someone does not change the properties can change them
                // before I put them in the list.  This is only here because I'm still unsure of
                // multi threaded safety.
                mnsStatus[index] = new StatusType(device.MassNotifier.Status);

                Hashtable statusFlags = device.MassNotifier.Status.ToHashtable();
                foreach (DictionaryEntry entry in statusFlags)
                {
                    // Status entries are merged flat into mnsInfo, together with the StatusDetails
                    // entries below. A key present in both would make Hashtable.Add throw
                    // ArgumentException.
                    mnsInfo.Add(entry.Key, entry.Value);
                }

                // The driver bitmasks become boolean lists with DriverCount entries, one per
                // driver.
                mnsInfo.Add("DriversMuted", device.MassNotifier.DriversMuted.ToArrayList(device.MassNotifier.DriverCount));
                mnsInfo.Add("DriversActive", device.MassNotifier.DriversActive.ToArrayList(device.MassNotifier.DriverCount));

                mnsStatusDetails[index] = new StatusDetailsType(device.MassNotifier.StatusDetails);
                statusFlags = device.MassNotifier.StatusDetails.ToHashtable();
                foreach (DictionaryEntry entry in statusFlags)
                {
                    mnsInfo.Add(entry.Key, entry.Value);
                }

                // Each remote audio file is described by its own hashtable in the AudioFiles list.
                ArrayList audioFileList = new ArrayList();
                foreach (AudioFileInfoType file in device.RemoteAudioFiles)
                {
                    audioFileList.Add(file.ToHashtable());
                }

                mnsInfo.Add("AudioFiles", audioFileList);

                // Remote file playback is checked before stream playback. Both branches report and
                // store the notifier's AudioFilePlaybackStatus.
                if (device.RemotePlaybackActive)
                {
                    mnsInfo.Add("PlaybackStatus", device.MassNotifier.AudioFilePlaybackStatus.ToHashtable());
                    mnsAudioFilePlaybackStatus[index] = new AudioFilePlaybackStatusType(device.MassNotifier.AudioFilePlaybackStatus);
                }
                else if (device.StreamPlaybackActive)
                {
                    mnsInfo.Add("PlaybackStatus", device.MassNotifier.AudioFilePlaybackStatus.ToHashtable());
                    mnsAudioFilePlaybackStatus[index] = new AudioFilePlaybackStatusType(device.MassNotifier.AudioFilePlaybackStatus);
                }

                // Get all of the values and copy them localy.  This is to prevent multithreaded issues
                // with the c++/cli interface.
                powerModuleDetailedStatus[index] = device.MassNotifier.PowerModuleDetailedStatus.Clone();

                // The reply uses the live power module status, converted again, while the clone
                // above goes into the per-index array.
                statusFlags = device.MassNotifier.PowerModuleDetailedStatus.ToHashtable();
                mnsInfo.Add("PowerModuleDetailedStatus", statusFlags);

                hashtable.Add("MnsState", mnsInfo);
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":mns.TelvotecType not supported");
            }
        }

        /// <summary>
        /// Adds the device volume to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The device.</param>
        private void addDeviceVolumeToHashtableV1(Hashtable hashtable, ITelvotecNetworkDevice device)
        {
            // Volume is stored as a string. Devices that are neither MNS nor Rx add nothing, and
            // Add throws when "Volume" is already present.
            string methodName = "::addDeviceVolumeToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (device is ITelvotecMnsDevice)
            {
                hashtable.Add("Volume", ((ITelvotecMnsDevice)device).VolumePercentage.ToString());
            }
            else if (device is ITelvotecRxDevice)
            {
                hashtable.Add("Volume", ((ITelvotecRxDevice)device).VolumePercentage.ToString());
            }
        }

        /// <summary>
        /// Appends one amplifier entry to MnsState's Amplifiers list for each call, creating
        /// MnsState and Amplifiers when they are missing, so calls for "Amp1" and then "Amp2" build
        /// a single list. The fault flag is read from the DeviceFaults table in the notifier
        /// status, looked up by the amplifier id. The 360X type adds nothing.
        /// </summary>
        private void addAmplifiersInfoToHashtableV1(Hashtable hashtable, ITelvotecMnsDevice device, int index, string amplifierId)
        {
            string methodName = "::addAmplifiersInfoToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
            {
                return;
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || device.TelvotecType == TelvotecDeviceTypes.Ixvilix_Edge)
            {
                Hashtable mnsInfo;
                if (hashtable.ContainsKey("MnsState"))
                    mnsInfo = hashtable["MnsState"] as Hashtable;
                else
                    mnsInfo = new Hashtable();

                // As in the MNS state helper, the per-index status copy is refreshed while the
                // reply reads the live status.
                mnsStatus[index] = new StatusType(device.MassNotifier.Status);
                Hashtable statusFlags = device.MassNotifier.Status.ToHashtable();

                ArrayList ampInfo;
                if (mnsInfo.ContainsKey("Amplifiers"))
                    ampInfo = mnsInfo["Amplifiers"] as ArrayList;
                else
                    ampInfo = new ArrayList();

                Hashtable deviceInfo = statusFlags["DeviceFaults"] as Hashtable;

                bool ampMute = false;
                // A missing key or a non-boolean value gives a null bool?, which counts as no
                // fault.
                bool ampFault = (deviceInfo[amplifierId] as bool?).GetValueOrDefault();
                // ampMute is always false here, so playing is simply active audio with no fault.
                // For example, active audio and a fault flag of true give playing = false.
                bool ampPlaying = device.AudioActive && !ampMute && !ampFault;

                Hashtable table = new Hashtable();
                table.Add("id", amplifierId);
                table.Add("mute", ampMute);
                table.Add("fault", ampFault);
                table.Add("playing", ampPlaying);
                ampInfo.Add(table);

                // The list and the MnsState table are attached only when they were newly created.
                // Existing ones were changed in place.
                if (!mnsInfo.ContainsKey("Amplifiers"))
                    mnsInfo.Add("Amplifiers", ampInfo);

                if (!hashtable.ContainsKey("MnsState"))
                    hashtable.Add("MnsState", mnsInfo);

            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":mns.TelvotecType not supported");
            }
        }

        /// <summary>
        /// Adds the device information to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The rx.</param>
        /// <param name="index">The index.</param>
        private void addDeviceInfoToHashtableV1(Hashtable hashtable, ITelvotecRxDevice device, int index)
        {
            // Same guard order as the MNS overload. On success it adds the volume and then
            // RxState.
            string methodName = "::addDeviceInfoToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else
            {
                addDeviceVolumeToHashtableV1(hashtable, device);
                addDeviceMnsStateToHashtableV1(hashtable, device, index);
            }
        }


        /// <summary>
        /// Adds the device MNS state to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The rx.</param>
        /// <param name="index">The index.</param>
        private void addDeviceMnsStateToHashtableV1(Hashtable hashtable, ITelvotecRxDevice device, int index)
        {
            // Joined with className to prefix every trace message from this method.
            string methodName = "::addDeviceMnsStateToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
            {
                return;
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
            {

                Hashtable rxInfo = new Hashtable();

                // Only TELVOTEC_RX devices get RxState, holding the volume percentage. The 360X
                // and Custom types add nothing.
                rxInfo.Add("VolumePercentage", device.VolumePercentage);

                hashtable.Add("RxState", rxInfo);
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // do nothing.
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":rx.TelvotecType not supported");
            }
        }

        /// <summary>
        /// Adds the device information to hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        /// <param name="device">The IO Device.</param>
        /// <param name="index">The index.</param>
        private void addDeviceInfoToHashtableV1(Hashtable hashtable, ITelvotecIoDevice device, int index)
        {
            // Same guard order as the other overloads. The index is checked even though this
            // overload writes no per-index data.
            string methodName = "::addDeviceInfoToHashtableV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceOutputTypes.Verbose, className + methodName);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":hashtable == null");
            }
            else if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device == null");
            }
            else if (index < 0 || index >= DeviceManager.DeviceCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":device index out of range");
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.TELVOTEC_IO)
            {
                // TELVOTEC_IO devices get an empty IoState table, and Custom devices get nothing.
                Hashtable ioInfo = new Hashtable();

                hashtable.Add("IoState", ioInfo);
            }
            else if (device.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // do nothing.
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceOutputTypes.Warning, className + methodName + ":io.TelvotecType not supported");
            }
        }
        //
        // Device type parsing utilities
        //

        TelvotecDeviceTypes getTelvotecType(double telvotecType)
        {
            // JSON numbers arrive as doubles and are truncated toward zero, so 2.9 becomes 2. Any
            // int converts to the enum, including values that name no member.
            return (TelvotecDeviceTypes)(int)telvotecType;
        }

        TelvotecDeviceTypes getTelvotecType(string telvotecType)
        {
            // Case-sensitive parse by member name, which also accepts a numeric string and throws
            // ArgumentException for an unknown name.
            return (TelvotecDeviceTypes)Enum.Parse(typeof(TelvotecDeviceTypes), telvotecType);
        }

        SpeakerTypes getSpeakerType(double speakerType)
        {
            // Same truncating conversion as getTelvotecType, so 1.0 gives speaker type 1.
            return (SpeakerTypes)(int)speakerType;
        }

        SpeakerTypes getSpeakerType(string speakerType)
        {
            // Same parse rules as getTelvotecType, with the same ArgumentException for an unknown
            // name. modifyDeviceV1 turns that into UNKNOWN_ERROR.
            return (SpeakerTypes)Enum.Parse(typeof(SpeakerTypes), speakerType);
        }

        #endregion

        #endregion

    }
}
