using System;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace RouterLibrary.Protocol.MikroTik
{
	/// <summary>
	/// MikroTik discovery response class. This class contains broadcast data that was
	/// returned as a response from a broadcast request.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class MikroTikDiscoveryResponse : DiscoveryResponse
	{
		private const string className = "MikroTikBroadcastResponse";

		public string MacAddressRaw { get; protected set; }

		public string RouterOsVersion { get; protected set; }

		public string Platform { get; protected set; }

		public string SoftwareId { get; protected set; }

		public string RouterBoardVersion { get; protected set; }

		public string Age { get; protected set; }

		public string Ipv6 { get; protected set; }

		public string Unpack { get; protected set; }

		public string Uptime { get; protected set; }


		/// <summary>
		/// MikroTik discovery response constructor. This constructor parses the received
		/// Mikrotik discovery response bytes into response properties.
		/// </summary>
		/// <param name="ipAddress">IpAddress of Mikrotik device responding</param>
		/// <param name="data">(byte[]) response byte array containing raw response from device</param>
		/// <param name="length">(int) data length</param>
		public MikroTikDiscoveryResponse(IPAddress ipAddress, byte[] data, int length)
		{
			//entered constructor
			string methodName = "::MikroTikBroadcastResponse(IPAddress, byte[], int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			int i;

			// build response text (debugging)
			for (i = 0; i < length; i++)
			{
				// Only the first length bytes are traced, but parsing below walks the whole data
				// array.
				Message += data[i].ToString("X02");
			}

			//declare local variables for processing byte stream
			string physAddrText = string.Empty;

			List<string> strings = new List<string>();

			try
			{
				// record response source ip address
				IpAddress = ipAddress.ToString();

				//start processing the bytes, this section is different from a  normal Mikrotik response
				for (i = 7; i < data.Length; )
				{
					//since bytes can be any value 0 - 255 we first look for a NULL which indicates another type number
					int propertyLength = data[i];
					// A zero byte marks an entry whose length is found two bytes further on. Its
					// bytes are collected as hex into physAddrText and never added to strings.
					if (0 == propertyLength)
					{
						//advance past the type value
						i += 2;
						if (i >= data.Length)
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Could not process MikroTik Broadcast response: index (" + i + ") >= data.Length (" + data.Length + "), Message: " + Message);
							break;
						}
						//get the next value which is the length of the item
						propertyLength = data[i++];
						// A zero length here ends parsing, because it would never advance the
						// index.
						if (propertyLength <= 0)
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Could not process MikroTik Broadcast response: propertyLength <= 0, index: " + i + ", Message: " + Message);
							break;
						}
						//is this property length going to reach outside the array?
						if ((i + propertyLength) > data.Length)
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Could not process MikroTik Broadcast response: index + propertyLength (" + (i + propertyLength) + ") > data.Length (" + data.Length + "), Message: " + Message);
							break;
						}

						//we have a valid property, copy it into memory
						byte[] propertyText = new byte[propertyLength];
						Array.Copy(data, i, propertyText, 0, propertyLength);

						// iterate trough it and make 2-digit hex string words of it
						for (int x = 0; x < propertyLength; x++)
						{
							physAddrText += CommonUtilities.ByteToHexText(propertyText[x]);
						}
						// advance the data bytes array index past the type shift length value
						i += propertyLength;
					}
					// else this is a type identifier byte
					else
					{
						//proceed to the next
						i++;

						//is this property length going to reach outside the array?
						if ((i + propertyLength) > data.Length)
						{
							Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Could not process MikroTik Broadcast response: index + propertyLength (" + (i + propertyLength) + ") > data.Length (" + data.Length + ")");
							break;
						}

						//we have a valid property, copy it into memory
						byte[] stringBytes = new byte[propertyLength];
						Array.Copy(data, i, stringBytes, 0, propertyLength);

						// The position in strings decides the meaning of a field, so skipping or
						// reordering entries shifts every later property.
						if (0 == strings.Count)
						{
							// first string contains the unique MAC formatted ID
							PhysicalAddress phyAddress = new PhysicalAddress(stringBytes);
							MacAddressRaw = phyAddress.ToString();
							strings.Add(MacAddressRaw);

							//the first string property is the unique ID number, format its first 6 bytes
							MacAddress = stringBytes[0].ToString("X02") + ":" +
												stringBytes[1].ToString("X02") + ":" +
												stringBytes[2].ToString("X02") + ":" +
												stringBytes[3].ToString("X02") + ":" +
												stringBytes[4].ToString("X02") + ":" +
												stringBytes[5].ToString("X02");
						}
						else if (4 == strings.Count)
						{
							//this property is an Ipv6 address, for some reason, it needs to be delt with as a "character encoded" byte array
							string ipV6String = string.Empty;

							// iterate trough it and make 2-digit hex string words of it
							for (int x = 0; x < propertyLength; x++)
							{
								ipV6String += CommonUtilities.ByteToHexText(stringBytes[x]);
							}

							strings.Add(ipV6String);
						}
						else
						{
							strings.Add(Encoding.ASCII.GetString(stringBytes));
						}

						// Skips the value plus three more bytes, taken here as the header of the
						// next entry.
						int shift = propertyLength + 3;
						i += shift;

					}
				}

				//now build this into something more meaningful
				if (strings.Count >= 7)
				{
					DeviceName = strings[1];
					RouterOsVersion = strings[2];
					Platform = strings[3];
					SoftwareId = strings[5];
					RouterBoardVersion = strings[6];
				}
				else
				{
					Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventFilter.Device, className + methodName + ": properties count: " + strings.Count + ", Message: " + Message);
				}

				string outputMessage = IpAddress + ", ";

				foreach (string str in strings)
				{
					outputMessage += str + ", ";
				}

				if (!string.IsNullOrEmpty(physAddrText))
				{
					outputMessage += physAddrText + ", ";

				}

				// Removes the trailing comma; outputMessage always contains one because it starts
				// with the address followed by ", ".
				outputMessage = outputMessage.Remove(outputMessage.LastIndexOf(','));

				Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventFilter.Device, className + methodName + ": properties: " + outputMessage);
			}
			catch (Exception ex)
			{
				MacAddress = string.Empty;
				DeviceName = string.Empty;
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Could not process MikroTik Broadcast response. " + ex.Message);
			}
		}

		protected internal override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			MacAddressRaw = string.Empty;
			DeviceDescription = "MikroTik Router";
			// This is the default control port recorded for discovered devices.
			ControlPort = 8728;
			DeviceName = string.Empty;
			RouterOsVersion = string.Empty;
			Platform = string.Empty;
			SoftwareId = string.Empty;
			RouterBoardVersion = string.Empty;
			Age = string.Empty;
			Ipv6 = string.Empty;
			Unpack = string.Empty;
			Uptime = string.Empty;
		}
	}
}
