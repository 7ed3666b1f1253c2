/*
 * Serves the device and remote audio routes of the web information server: listing and filtering
 * devices, fetching one by Guid, deleting one or many, modifying, muting, setting attenuation,
 * adding devices, and deleting or writing audio files on devices. Each handler traces its call,
 * decodes the JSON body with Json.JsonDecode, checks its shape, and hands each JSON object to a
 * per-device helper that returns an encoded fragment. The fragments are joined with commas inside
 * brackets and posted with status 200 through PostWebListenerClientResponse. Failures are thrown
 * as TelvotecException, often carrying the list of per-item errors collected along the way. The
 * handlers share DeviceList, DeviceCount and DeviceManager and find devices by their position in
 * that list, so removing or adding a device shifts what later indices refer to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using static CommonLibrary.Debugging;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Servers;
using ObneVex.Devices;
using ObneVex.Utilities;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Web;
using System.Management;
using CommonLibrary.Utilities;
using System.Reflection;

namespace ObneVex.Devices
{
	public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
	{
        /// <summary>
        /// Returns the string form of one device field for query filtering; a key in neither list
        /// throws UNKNOWN_PARAMETER.
        /// </summary>
        private string getDeviceValue(Object obj, String key) 
        {
            // Reading these keys requires the runtime type of obj to have a public property with
            // exactly this name, because GetProperty matches case-sensitively. Key matching is
            // exact as well, so "devicename" falls through to the explicit branches below and ends
            // in UNKNOWN_PARAMETER.
            String[] reflectionStrings = {
                "DeviceName", "MacAddress", "SatelliteStatus", "SpeakerType", "Status", "SubnetMask", "IpGatewayAddress", "Longitude", "Latitude", "Activity"
            };

            // These keys are read by reflection as a property of the same name; the rest need the
            // ITelvotecNetworkDevice cast below.
            if (reflectionStrings.Contains(key))
            {
                PropertyInfo pi = obj.GetType().GetProperty(key);
                // The result is the ToString of the boxed property value, so enum properties give
                // their member name and numeric ones give their default string form.
                return pi.GetValue(obj).ToString();
            }
                
            // The hard cast throws InvalidCastException for an object that is not an
            // ITelvotecNetworkDevice, before the key is checked. devicesGetV1 only passes objects
            // that already passed an is-check.
            ITelvotecNetworkDevice nlradDevice = (ITelvotecNetworkDevice)obj;

            // The comparisons are exact and case-sensitive. "Uid" and "Guid" both read the Guid,
            // and "Name" returns the same DeviceName that the reflection path gives for
            // "DeviceName".
            if (key.Equals("ConnectionState"))
            {
                // Cannot_Connect is reported as Not_Connected, so a ConnectionState query for
                // Not_Connected matches both states.
                ConnectionStateType connectionState = nlradDevice.ConnectionState;
                if (connectionState == ConnectionStateType.Cannot_Connect)
                {
                    connectionState = ConnectionStateType.Not_Connected;
                }
                // For example, a device in Cannot_Connect returns "Not_Connected" here, so it
                // matches a filter of ConnectionState=Not_Connected.
                return connectionState.ToString();
            }
            else if (key.Equals("Uid") || key.Equals("Guid"))
                return nlradDevice.Guid.ToString();
            else if (key.Equals("Type"))
                return nlradDevice.TelvotecType.ToString();
            else if (key.Equals("Name"))
                return nlradDevice.DeviceName;
            else if (key.Equals("IpAddress"))
                return nlradDevice.RemoteIpAddress;
            else
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_PARAMETER, "Unknown parameter: " + key);
        }

		/// <summary>
		/// Lists every network device that matches all of the query-string filters, shaped by
		/// getDeviceHashtableV1 according to fields. Matching is delegated to isInQueries, which is
		/// given getDeviceValue as the lookup for each query key.
		/// </summary>
		public void devicesGetV1(List<String> fields, NameValueCollection queries)
		{
			string method = "::devicesGetV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

			// This list holds the keys read by reflection plus the keys with their own branches in
			// getDeviceValue. A key added here without a matching case in getDeviceValue throws
			// UNKNOWN_PARAMETER while the devices are being filtered.
			String[] queryStrings = {
				"ConnectionState", "Uid", "Guid", "DeviceName", "MacAddress", "Type", "Name", 
                "SatelliteStatus", "SpeakerType", "Status", "IpAddress", "SubnetMask", "IpGatewayAddress", "Longitude", "Latitude", "Activity"
			};

			// Query keys must come from queryStrings; each is matched through getDeviceValue.
			AssertAreValidQueries(queries, queryStrings);
			
			// The JSON array is built by string concatenation, one encoded hashtable followed by a
			// comma per matching device.
			string payload = "[";
			// al collects the same hashtables that are encoded into payload.
			ArrayList al = new ArrayList();
			// Devices that are not ITelvotecNetworkDevice are skipped and never appear in the
			// result.
			for(int i=0; i<DeviceCount; i++) {

				if(!(DeviceList[i] is ITelvotecNetworkDevice))
					continue;
				
				ITelvotecNetworkDevice nlradDevice = (ITelvotecNetworkDevice)DeviceList[i];

                // getDeviceValue is passed as a method group, so every query key is resolved per
                // device through it, including the mapping of Cannot_Connect to Not_Connected.
                if (isInQueries(nlradDevice, queries, queryStrings, getDeviceValue))
                {
					// i is the device's index in DeviceList, passed along with the device.
					Hashtable hashTable = getDeviceHashtableV1(nlradDevice, i, fields);
					al.Add(hashTable);
					payload = payload + Json.JsonEncode(hashTable) + ",";
				}
			}
			// Drops the trailing comma; with no match the payload is still "[" and becomes "[]".
			if(payload[payload.Length - 1] == ',') {
				payload = payload.Substring(0, payload.Length - 1);				
			}
			payload += "]";

			// Results are posted in DeviceList order, since the loop walks the list by index.
			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", payload);	
		}

		/// <summary>
		/// Scans DeviceList by index and posts the first network device whose Guid equals
		/// telvotecGuid, then returns. A device that is not an ITelvotecNetworkDevice is never
		/// matched even if its Guid is equal, and the request then ends in GUID_NOT_FOUND.
		/// </summary>
		private void devicesIdGetV1(Guid telvotecGuid, List<String> fields)
		{
			string method = "::devicesIdGetV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

			for(int i=0; i<DeviceCount; i++) {
				
				if(!(DeviceList[i] is ITelvotecNetworkDevice))
					continue;
				
				ITelvotecNetworkDevice nlradDevice = (ITelvotecNetworkDevice)DeviceList[i];
				if(nlradDevice.Guid != telvotecGuid)
					continue;

				string payload = String.Empty;
				Hashtable hashTable = getDeviceHashtableV1(nlradDevice, i, fields);
				// The response is a single JSON object rather than the one-element array that
				// devicesGetV1 would give for the same device.
				payload = Json.JsonEncode(hashTable);
				
				PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", payload);	
				return;
			}
						
			// Reached only when no network device in the list carries the Guid.
			throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found");
		}

		/// <summary>
		/// Removes the first device whose Guid matches and returns its fields as they were before
		/// removal.
		/// </summary>
		private Hashtable devicesDelete(Guid telvotecGuid)
		{
			string method = "::devicesDelete";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

			string resp = String.Empty;
			for(int i=0; i<DeviceCount; i++) {

				// The as-cast to ITelvotecBase accepts a wider set of devices than the GET routes,
				// which require ITelvotecNetworkDevice.
				ITelvotecBase tlradDevice = DeviceList[i] as ITelvotecBase;
				if(tlradDevice == null || tlradDevice.Guid != telvotecGuid)
					continue;

				// ConnectionState is left out of the returned fields.
				String[] ignoreFields = {
					"ConnectionState"					
				};

				// The hashtable is built before RemoveDevice, while the device and its index are
				// still valid.
				Hashtable hashTable = parseFieldsHashtable(tlradDevice, null, ignoreFields);
								
				// The identity fields Uid, Name, Type and IpAddress are added on top of whatever
				// parseFieldsHashtable produced for the device.
				addSinglePropertyToHashtable(hashTable, null, "Uid", "Guid", tlradDevice.Guid);
                addSinglePropertyToHashtable(hashTable, null, "Name", "DeviceName", tlradDevice.DeviceName);
                addSinglePropertyToHashtable(hashTable, null, "Type", null, tlradDevice.TelvotecType);
				addSinglePropertyToHashtable(hashTable, null, "IpAddress", null, 
					String.IsNullOrEmpty(tlradDevice.RemoteIpAddress) ? System.Net.IPAddress.Any.ToString() : tlradDevice.RemoteIpAddress);

				// Removing entry i shifts every later device down one index. The method returns
				// straight after, so the loop never goes on with the shifted indices.
				DeviceManager.RemoveDevice(i);
				// Saved right after removal so the stored list matches the list in memory.
				DeviceManager.SaveDeviceList();

                // The caller receives the hashtable built before removal, so the response still
                // describes the device that no longer exists.
                return hashTable;
			}
			// resp is never assigned, so reaching this point always throws GUID_NOT_FOUND.
			if (String.IsNullOrEmpty(resp))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found");
            }

            return null;
		}

		/// <summary>
		/// Deletes one device by the Guid from the route and posts the removed device's fields as a
		/// JSON object. A missing Guid propagates GUID_NOT_FOUND from devicesDelete, and nothing is
		/// posted.
		/// </summary>
		private void devicesDeleteV1(Guid telvotecGuid)
		{
			Hashtable hashTable = devicesDelete(telvotecGuid);
			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", Json.JsonEncode(hashTable));	
		}

		/// <summary>
		/// Deletes several devices named in a body such as {"Uids":[{"Uid":"..."},{"Uid":"..."}]}.
		/// Each listed device is removed and saved as it is reached, and every per-item problem is
		/// collected in errorList and not thrown at once. The response is a JSON array of the
		/// removed devices' field hashtables.
		/// </summary>
		private void devicesDeleteV1(string requestString)
		{
			string method = "::devicesDeleteV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);
			
			string decodeString = string.Empty;
            List<TelvotecException> errorList = new List<TelvotecException>();

            if (String.IsNullOrEmpty(requestString))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }
            
            // The type checks below expect JSON objects to decode to Hashtable and JSON arrays to
            // ArrayList.
            object requestObject = Json.JsonDecode(requestString);

			if(!(requestObject is Hashtable))
			{
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
			}
			
			ArrayList removedDevices = new ArrayList();
			
			Hashtable devices = requestObject as Hashtable;
			decodeString = string.Empty;
			// key starts as the outer property name and is reused further down to hold each
			// lowercased inner key.
			string key = "Uids";
            
            // ContainsKey is case-sensitive, so an outer "uids" is rejected here, even though the
            // inner keys are lowercased further down.
            if (!devices.ContainsKey(key)) {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": object type not supported");
				throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects");
            }

            object uidObject = devices[key];

            // A Uids value that is null, a string or an object fails this check with the same
            // MISSING_GUID_ARRAY error as a missing key.
            if (!(uidObject is ArrayList))
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": object type not supported");
				throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects");
            }

            ArrayList uids = uidObject as ArrayList;

            // Each element must be an object such as {"Uid": "..."}; each bad element adds an
            // error and the loop goes on.
            foreach (object uid in uids)
            {
                if (!(uid is Hashtable))
                {
                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                        className + method + ": object type not supported");
                    errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                    continue;
                }

                Hashtable uidInfo = uid as Hashtable;

                // Every key of an element is handled separately. For example,
                // {"Uid":"a","UID":"b"} holds two distinct keys that both lowercase to "uid", so
                // both devices are deleted.
                foreach (object entry in uidInfo)
                {
                    if (!(entry is DictionaryEntry))
                    {
                        TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                            className + method + ": object type not supported");
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                        continue;
                    }

                    System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)entry;

                    if (!(de.Key is String))
                    {
                        TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                            className + method + ": object type not supported");
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                        continue;
                    }

                    // Keys are lowercased, so "Uid", "UID" and "uid" are all accepted.
                    key = ((string)de.Key).ToLower();
                    switch (key)
                    {
                        case "uid":
                            {
                                try
                                {
                                    // A malformed Guid string throws FormatException and is
                                    // recorded as UNKNOWN_ERROR by the general catch below.
                                    Guid thisGuid = new Guid((string)de.Value);
                                    // Each deletion takes effect and is saved at once; a later
                                    // error in the same request does not bring it back.
                                    removedDevices.Add(devicesDelete(thisGuid));
                                }
                                catch (TelvotecException lex)
                                {
                                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                        className + method + ": exception: " + lex.Message);
                                    // devicesDelete's GUID_NOT_FOUND ends up here. A Uid listed
                                    // twice therefore deletes the device the first time and adds
                                    // an error the second time, which fails the whole request.
                                    errorList.Add(lex);
                                }
                                catch(Exception e)
                                {
                                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                        className + method + ": exception: " + e.Message);
                                    errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, e.Message));
                                }
                                break;
                            }
                        default:
                            {
                                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                    className + method + ": key not supported: " + key);
                                // Unknown inner keys are recorded with the lowercased name, so
                                // "Id" is reported as "Key not supported: id".
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.KEY_NOT_SUPPORTED, "Key not supported: " + key));
                            }
                            break;
                    }
                }
            }


			// Any error fails the whole request, even though the other listed devices have already
			// been removed.
			if(errorList.Count > 0)
				throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DELETING_DEVICE, "Error deleting devices", errorList);

			// The removed devices are encoded in request order, one hashtable per successful
			// deletion.
			decodeString = Json.JsonEncode(removedDevices);
			
			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);	
	    }

		/// <summary>
		/// Modifies devices from a body that is either one JSON object or an array of objects,
		/// passing each object with fields to modifyDeviceV1. Each call returns an encoded
		/// fragment, and these are posted as they come back. An exception from modifyDeviceV1 stops
		/// the loop, and no response is posted by this method.
		/// </summary>
		private void devicesPutV1(string requestString, List<String> fields)
		{
			string method = "::devicesPutV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

            if (String.IsNullOrEmpty(requestString))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }
            
            object requestObject = Json.JsonDecode(requestString);

			string decodeString;
			// A single object returns one JSON object; an array returns a JSON array of results.
			if(requestObject is Hashtable) {
				// A single object yields an unbracketed result, so the shape of the response
				// mirrors the shape of the request.
				decodeString = modifyDeviceV1(requestObject as Hashtable, fields);
			}
			else if(requestObject is ArrayList) {
				decodeString = "[";
				ArrayList deviceArray = requestObject as ArrayList;
                // An empty array is rejected, while an array with no objects in it returns "[]".
                if (deviceArray.Count <= 0)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty array list");
                }
				// Elements that are not objects are skipped without an error.
				foreach(object obj in deviceArray) {
					if(obj is Hashtable) {
						// Each element's result is appended with a trailing comma. The check below
						// strips only the last one.
						decodeString = decodeString + modifyDeviceV1(obj as Hashtable, fields)+ ",";
					}
				}
				// If the array held no objects, decodeString is still "[" and ends up as "[]".
				if(decodeString[decodeString.Length - 1] == ',') {
					decodeString = decodeString.Substring(0, decodeString.Length - 1);				
				}
				decodeString += "]";
			}
			else {
				throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
			}

			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);
		}

        /// <summary>
        /// Mutes devices from one JSON object or an array of objects through muteDeviceV1, which is
        /// given the shared list for per-device failures. Every element is attempted before the
        /// list is checked, so a single failure discards all the fragments already built, and the
        /// whole request fails.
        /// </summary>
        private void devicesMuteV1(string requestString, List<String> fields)
        {
            string method = "::devicesMuteV1";

            TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
                    className + method);

            if (String.IsNullOrEmpty(requestString))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }

            // Per-device failures from muteDeviceV1 collect here, despite the name.
            List<TelvotecException> mutedDevices = new List<TelvotecException>();

            object requestObject = Json.JsonDecode(requestString);

            string decodeString;
            if (requestObject is Hashtable)
            {
                // The same list is passed to every call, so failures from all elements add up in
                // one place.
                decodeString = muteDeviceV1(requestObject as Hashtable, fields, mutedDevices);
            }
            else if (requestObject is ArrayList)
            {
                decodeString = "[";
                ArrayList deviceArray = requestObject as ArrayList;
                // As in devicesPutV1, an empty array is rejected, while an array of non-objects
                // yields "[]" if nothing fails.
                if (deviceArray.Count <= 0)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty array list");
                }
                foreach (object obj in deviceArray)
                {
                    if (obj is Hashtable)
                    {
                        // Non-object elements are skipped and add nothing to either the result or
                        // the failure list.
                        decodeString = decodeString + muteDeviceV1(obj as Hashtable, fields, mutedDevices) + ",";
                    }
                }
                if (decodeString[decodeString.Length - 1] == ',')
                {
                    decodeString = decodeString.Substring(0, decodeString.Length - 1);
                }
                decodeString += "]";
            }
            else
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }
            // Any collected failure replaces the whole response with one ERROR_MUTING_DRIVERS
            // exception.
            if(mutedDevices.Count > 0)
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_MUTING_DRIVERS, "Error muting drivers", mutedDevices);

            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);
        }

        /// <summary>
        /// Sets the volume of Gen2 MNS devices from a body such as {"Attenuation": -30, "Uids":
        /// [...]}, with Attenuation given in the range -100..0. The target devices come from a
        /// "uids" entry through getUids, or from every device the group manager returns when that
        /// entry is missing. Devices that cannot take the volume are collected as errors and fail
        /// the request once all devices have been processed.
        /// </summary>
        private void devicesPutAttenuationV1(string requestString)
        {
            string method = "::devicesPutAttenuationV1";

            TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
                    className + method);

            if (String.IsNullOrEmpty(requestString))
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": null requestString");
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }

            // Checked before the body is parsed, so a bad body is never reported while the device
            // manager is disconnected.
            if (!DeviceManager.Connected)
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");
            }

            object requestObject = Json.JsonDecode(requestString);
            
            // The as-cast yields null for a JSON array or any other non-object body, and this is
            // reported as INVALID_REQUEST_FORMAT.
            Hashtable reqHashtable = requestObject as Hashtable;
            if (null == reqHashtable)
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": No Hashtable");
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }

            // The Attenuation key is matched case-sensitively, while the uids key further down is
            // matched after lowercasing.
            if (!reqHashtable.Contains("Attenuation"))
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": Missing Attenuation parameter");
                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_ATTENUATION, "Missing Attenuation parameter");
            }

            int attenuation = 0;
            // JSON numbers decode as Double, so the value is cast from Double and any fraction is
            // dropped; -30.7 becomes -30.
            attenuation = (int)(Double)reqHashtable["Attenuation"];

            // The range -100..0 maps onto a volume of 0..100 percent at the assignment below.
            if (attenuation < -100 || attenuation > 0)
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": Attenuation must be between - 100 and 0");
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_ATTENUATION, "Attenuation must be between -100 and 0");
            }

            string decodeString = string.Empty;
            string retObject = string.Empty;
            List<string> uidsList = null;
            // Hashtable enumeration order is not defined, so which key is used is unspecified if
            // several keys lowercase to "uids".
            foreach (object obj in reqHashtable)
            {
                if (!(obj is DictionaryEntry))
                {
                    continue;
                }
                DictionaryEntry de = (DictionaryEntry)obj;
                if (!(de.Key is String))
                {
                    continue;
                }
                string key = ((string)de.Key).ToLower();
                if (key == "uids")
                {
                    // Only the first key that lowercases to "uids" is used; retObject is added to
                    // decodeString below.
                    uidsList = getUids(de, out retObject);
                    break;
                }
            }

            // With no "uids" entry the attenuation goes to every device the group manager returns.
            if (null == uidsList)
            {
                uidsList = TelvotecGroupManager.GetDeviceUids();
            }

            decodeString += retObject;

            List<TelvotecException> errorList = new List<TelvotecException>();

            // Uids are compared with Guid.ToString(), which gives lowercase hyphenated text. An
            // uppercase or brace-wrapped uid therefore matches no device, and a uid with no device
            // adds no error.
            foreach (string uid in uidsList)
            {
                // Devices are taken from DeviceManager.DeviceList here, and each uid is checked
                // against the whole list.
                foreach(ICommunicationsDevice dev in DeviceManager.DeviceList)
                {
                    ITelvotecDevice telvotecDev = dev as ITelvotecDevice;
                    if (null == telvotecDev) {
                        continue;
                    }
                    if (telvotecDev.Guid.ToString() != uid)
                    {
                        continue;
                    }
                    // Only a Gen2 MNS device with a connected mass notifier can take a volume; any
                    // other matching device adds an error for its Guid.
                    TelvotecMnsDeviceGen2 mnsDev = telvotecDev as TelvotecMnsDeviceGen2;
                    if (null == mnsDev || !mnsDev.MassNotifierConnected)
                    {
                        // The error is added and the inner loop carries on with the remaining
                        // devices. Only a successful assignment breaks out of it.
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED, "Mass notifier not connected", telvotecDev.Guid.ToString()));
                    }
                    else
                    {
                        // Attenuation subtracts from full volume: -30 gives 70 percent, -100 gives
                        // 0, 0 gives 100.
                        telvotecDev.VolumePercentage = 100 + attenuation;
                        // Stops at the first device with this Guid that accepted the volume, so
                        // each uid sets at most one device.
                        break;
                    }
                }
            }

            if (errorList.Count > 0)
            {
                // The first error sets the code and message of the thrown exception; the full list
                // travels with it.
                throw new TelvotecException(errorList[0].ErrorCode, errorList[0].ErrorMessage, errorList);
            }

            string ret = string.Empty;
            // On success the response body is an empty string, not a list of the updated devices.
            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", ret);
        }

		/// <summary>
		/// Adds devices from one JSON object or an array of objects through addDeviceV1, then
		/// connects whatever was added. An empty body stands for one default device. The response
		/// holds the encoded result of each add, and connection failures are only traced.
		/// </summary>
		private void devicesPostV1(string requestString)
		{
			string method = "::devicesPostV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

            // The count is taken before any add; the difference later tells whether the list grew.
            int oldDeviceCount = DeviceCount;

            if (String.IsNullOrEmpty(requestString))
            {
                // An empty body is replaced by the serialized form of a default TelvotecMnsDevice,
                // so it adds one device with default settings.
                TelvotecMnsDevice mns = new TelvotecMnsDevice();
                requestString = mns.Stringify();
                // Only the serialized string is kept, so the temporary device is disposed at once
                // and never added to the list itself.
                mns.Dispose();
                mns = null;
            }
            
            object requestObject = Json.JsonDecode(requestString);

			string decodeString;
			if(requestObject is Hashtable) {
				// addDeviceV1 is expected to append to DeviceList, and the count comparison below
				// depends on that.
				decodeString = addDeviceV1(requestObject as Hashtable);
			} else if(requestObject is ArrayList) {
				decodeString = "[";
				// Unlike the PUT and mute routes, an empty array is not rejected here. "[]" adds
				// nothing, skips the connect step and returns "[]".
				ArrayList deviceArray = requestObject as ArrayList;
				foreach(object obj in deviceArray) {
					if(obj is Hashtable) {
						decodeString = decodeString + addDeviceV1(obj as Hashtable)+ ",";
					}
				}
				if(decodeString[decodeString.Length - 1] == ',') {
					decodeString = decodeString.Substring(0, decodeString.Length - 1);				
				}
				decodeString += "]";
			} else {
				throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
			}

            // If the count is unchanged, for example because every add failed or the array held no
            // objects, nothing is connected.
            if(oldDeviceCount != DeviceCount)
            {
                //device list updated
                try
                {
                    // A disconnected manager is connected as a whole, which covers the new devices
                    // too.
                    if (!DeviceManager.Connected)
                    {
                        DeviceManager.Connect();
                    }
                    else
                    {
                        // Only indices from the old count upward are connected, which relies on
                        // new devices being appended to the end of DeviceList.
                        for (int i = oldDeviceCount; i < DeviceCount; i++)
                        {
                            DeviceManager.DeviceList[i].Connect();
                        }
                    }
                }
                catch (Exception e)
                {
                    // A connection failure does not fail the request. The added devices stay in
                    // the list, and the client still receives 200 with their results.
                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                        className + method + ": " + e.Message);
                }
            }

			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);	
	    }

		/// <summary>
		/// Returns the same device hashtable as devicesIdGetV1 for the matching Guid.
		/// </summary>
		private void audioRemoteFilesIdGetV1(Guid telvotecGuid, List<String> fields)
		{
			string method = "::audioRemoteFilesIdGetV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

			// The scan and match rules are those of devicesIdGetV1: the first network device with
			// an equal Guid is posted, and no match throws GUID_NOT_FOUND.
			for(int i=0; i<DeviceCount; i++) {
				
				if(!(DeviceList[i] is ITelvotecNetworkDevice))
					continue;
				
				ITelvotecNetworkDevice nlradDevice = (ITelvotecNetworkDevice)DeviceList[i];
				if(nlradDevice.Guid != telvotecGuid)
					continue;

				string payload = String.Empty;
				Hashtable hashTable = getDeviceHashtableV1(nlradDevice, i, fields);
				payload = Json.JsonEncode(hashTable);
				
				PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", payload);	
				return;
			}
						
			throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found");
		}

		/// <summary>
		/// Deletes an audio file, named by FileName, from devices, with a body such as
		/// {"FileName":"a.wav","Uids":[{"Uid":"..."}]}. Each uid goes to deleteDeviceAudioFilesV1,
		/// which returns a fragment and adds any failure to errorList. Malformed entries and
		/// unknown keys are recorded as errors, and any error fails the whole request.
		/// </summary>
		private void audioRemoteFilesDeleteV1(string requestString, List<String> fields)
		{
			string method = "::audioRemoteFilesDeleteV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

            if (String.IsNullOrEmpty(requestString))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }
            
            object requestObject = Json.JsonDecode(requestString);

			if(!(requestObject is Hashtable))
			{
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
			}
			Hashtable reqHashtable = requestObject as Hashtable;
			
			if (!reqHashtable.ContainsKey("FileName"))
            {
				throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_FILENAME, "Missing FileName parameter");
            }
			// The cast throws InvalidCastException if FileName is a JSON number or other
			// non-string value. A JSON null passes the cast and is caught by the empty check that
			// follows.
			string audioFileName = (string)reqHashtable["FileName"];

            if (String.IsNullOrEmpty(audioFileName))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_FILENAME, "FileName parameter is null or empty");
            }

			string decodeString = string.Empty;
			string key = "Uids";
			decodeString = "[";
            List<TelvotecException> errorList = new List<TelvotecException>();
            // With no "Uids" the Hashtable indexer yields null, so the helper is called once with
            // a null uid.
            if (!reqHashtable.ContainsKey(key))
            {
                decodeString = decodeString + deleteDeviceAudioFilesV1((string)(reqHashtable[key]), audioFileName, errorList) + ",";
            }
            else
            {
                // When Uids is present it is expected to be an array. The as-cast yields null for
                // any other value, and the foreach cannot enumerate that.
                ArrayList uids = reqHashtable[key] as ArrayList;

                foreach (object obj in uids)
                {
                    if (!(obj is Hashtable))
                    {
                        TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                            className + method + ": object type not supported");
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                        continue;
                    }

                    Hashtable uidInfo = obj as Hashtable;

                    foreach (object entry in uidInfo)
                    {
                        if (!(entry is DictionaryEntry))
                        {
                            TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                className + method + ": object type not supported");
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                            continue;
                        }

                        System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)entry;

                        if (!(de.Key is String))
                        {
                            TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                className + method + ": object type not supported");
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                            continue;
                        }

                        // key now holds the lowercased entry key for the switch below.
                        key = ((string)de.Key).ToLower();
                        switch (key)
                        {
                            case "uid":
                                {
                                    // A non-string Uid value fails this cast with
                                    // InvalidCastException, which is not collected in errorList.
                                    decodeString = decodeString + deleteDeviceAudioFilesV1((string)(de.Value), audioFileName, errorList) + ",";
                                }
                                break;
                            default:
                                {
                                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                        className + method + ": key not supported: " + key);
                                    // key is the lowercased name, so an entry "Id" is reported as
                                    // "Key not supported: id".
                                    errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.KEY_NOT_SUPPORTED, "Key not supported: " + key));
                                }
                                break;
                        }
                    }
                }
            }
            // Errors are checked before the comma is trimmed, so a failure returns no partial
            // list.
            if (errorList.Count > 0)
            {
                // Fragments already produced for devices that succeeded are discarded, and only
                // the error list is returned.
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DELETING_AUDIO, "Error deleting audio data from devices.", errorList);
            }
            // The string always starts with "[", so this check never indexes an empty string.
            if (decodeString[decodeString.Length - 1] == ',')
            {
                decodeString = decodeString.Substring(0, decodeString.Length - 1);
            }
            decodeString += "]";

            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);
		}

		/// <summary>
		/// Writes an audio file, produced from the request by createAudioFileFromResource, to the
		/// devices listed under Uids, with an optional Description. Each uid goes to
		/// modifyDeviceAudioFilesV1, which returns a fragment and records failures in errorList.
		/// The fragments are joined into a JSON array.
		/// </summary>
		private void audioRemoteFilesPostV1(string requestString, List<String> fields)
		{
			string method = "::audioRemoteFilesPostV1";

			TRACE_EVENT(TraceEventType.Verbose, TraceEventBits.TELVOTEC_API_CALLS,
					className + method);

            Hashtable reqHashtable = null;
            // Parses the request and produces the audio file; a null reqHashtable means the body
            // was not a JSON object.
            string audioFileName = createAudioFileFromResource(requestString, out reqHashtable);
            if (null == reqHashtable)
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": No Hashtable");
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }

			string decodeString = string.Empty;
            List<TelvotecException> errorList = new List<TelvotecException>();
			string key = "Uids";
            string description = string.Empty;
            // Description is optional and defaults to empty.
            if (reqHashtable.ContainsKey("Description"))
            {
                // The cast throws InvalidCastException if Description is not a JSON string.
                description = (string)reqHashtable["Description"];
            }
			// With no "Uids" a null uid goes to the helper, as in audioRemoteFilesDeleteV1.
			if(!reqHashtable.ContainsKey(key))
			{
                // The opening bracket is added here, on this branch, and on the other branch
                // before the loop, so decodeString always starts with "[".
                decodeString = "[" + modifyDeviceAudioFilesV1((string)(reqHashtable[key]), audioFileName, errorList, description) + ",";
			}
			else
			{
                decodeString = "[";
				// When present, Uids is expected to be an array. The as-cast yields null for any
				// other value, and the foreach cannot enumerate that.
				ArrayList uids = reqHashtable[key] as ArrayList;

				foreach(object obj in uids)
				{
					// Unlike the delete path, malformed entries and unknown keys here are only
					// traced and add no error.
					if(!(obj is Hashtable))
					{
                        TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                            className + method + ": object type not supported");
					    continue;
					}

					Hashtable uidInfo = obj as Hashtable;
					
                    foreach(object entry in uidInfo) 
                    {
                        if(!(entry is DictionaryEntry)) {
                            TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                className + method + ": object type not supported");
                            continue;
                        }

                        System.Collections.DictionaryEntry de = (System.Collections.DictionaryEntry)entry;
            			
                        if(!(de.Key is String)) {
                            TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                className + method + ": object type not supported");
                            continue;
                        }
            			
                        key = ((string)de.Key).ToLower();
                        switch(key) 
                        {
                            case "uid":
                                {
                                    // As in the delete path, a non-string Uid value throws
                                    // InvalidCastException instead of adding an error.
                                    decodeString = decodeString + modifyDeviceAudioFilesV1((string)(de.Value), audioFileName, errorList, description) + ",";
                                }
                                break;
                            default:
                                {
                                    TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                                        className + method + ": key not supported: " + key);
                                }
                                break;
                        }
                    }
				}
			}

            // Only failures reported by modifyDeviceAudioFilesV1 fail the request.
            if (errorList.Count > 0)
            {
                TRACE_EVENT(TraceEventType.Warning, TraceEventBits.WARNINGS,
                    className + method + ": Error writing audio data to devices.");
                // Fragments for devices that succeeded are dropped, and the response carries only
                // the collected errors.
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO, "Error writing audio data to devices.", errorList);
            }
			// Because the string begins with "[", the length check always passes here. A request
			// whose Uids array holds no usable entries returns "[]".
			if(decodeString.Length > 0 && decodeString[decodeString.Length - 1] == ',') {
				decodeString = decodeString.Substring(0, decodeString.Length - 1);
			}
            decodeString += "]";

			PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", decodeString);
	    }
    }
}
