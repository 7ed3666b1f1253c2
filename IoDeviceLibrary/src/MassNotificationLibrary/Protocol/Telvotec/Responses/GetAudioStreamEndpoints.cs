/*
 * Carries a NIC index byte followed by a packed list of IPv4 endpoints, six bytes each: four
 * address bytes then a little-endian port. One constructor decodes those records from a received
 * response into NetworkDeviceEndPoint objects. Another encodes a list of URL strings, sizing the
 * payload first through the static getLength so the base can allocate it before the records and
 * checksum are written. A parameterless constructor makes an empty message with no payload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class GetAudioStreamEndpoints : MassNotificationResponse
    {
        private const string className = "GetMulticastAudioEndpoints";

        private const byte COMMAND = 41;
        private const int indexOfNicIndex = 4;
        private const int indexOfMulticastEndpoints = 5;
        
        public byte NicIndex
        {
            // The NIC index is the single byte at offset 4, right before the endpoint records.
            get { return Data[indexOfNicIndex]; }
            set { Data[indexOfNicIndex] = value; }
        }
        
        private List<NetworkDeviceEndPoint> audioStreamEndpoints;
        public ReadOnlyCollection<NetworkDeviceEndPoint> AudioStreamEndpoints
        {
            // AsReadOnly wraps the internal list rather than copying it, so callers see its
            // contents but cannot add to or remove from it.
            get { return audioStreamEndpoints?.AsReadOnly(); }
        }
        
        public GetAudioStreamEndpoints(MassNotificationResponse response) : base(response, COMMAND)
        {
            const string methodName = "::GetMulticastAudioEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();
            //this parses the multicast endpoint data to get the list of URIs
            int startIndex = indexOfMulticastEndpoints;
            // Records are read six bytes at a time from offset 5 for as long as startIndex stays
            // below DataLength - 1.
            while (startIndex < DataLength - 1)
            {
                byte[] ip = new byte[] { Data[startIndex], Data[startIndex + 1], Data[startIndex + 2], Data[startIndex + 3] };
                IPAddress localIp = new IPAddress(ip);
                int port = Data[startIndex + 4] | (Data[startIndex + 5] << 8);
                NetworkDeviceEndPoint endpoint = new NetworkDeviceEndPoint(localIp, port);
                this.audioStreamEndpoints.Add(endpoint);
                startIndex += 6;
            }
            UpdateDebugMessage();
        }

        public GetAudioStreamEndpoints() : base(COMMAND, 0)
        {
            const string methodName = "::GetMulticastAudioEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();
            UpdateDebugMessage();
        }

        public GetAudioStreamEndpoints(ReadOnlyCollection<string> urls, int nicIndex = 0) : base(COMMAND, getLength(urls))
        {
            const string methodName = "::GetMulticastAudioEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();
            NicIndex = (byte)nicIndex;
            // Byte offset relative to indexOfMulticastEndpoints, advanced by six for each URL that
            // parses.
            int startIndex = 0;
            foreach (string narrowcastUrl in urls)
            {
                try
                {
                    NetworkDeviceEndPoint networkEndpoint = NetworkDeviceEndPoint.Parse(narrowcastUrl);
                    // A zero port is only traced at verbose level; the endpoint is still encoded.
                    if (networkEndpoint.Port == 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
                    }
                    byte[] ip = networkEndpoint.Address.GetAddressBytes();
                    Data[indexOfMulticastEndpoints + startIndex++] = ip[0];
                    Data[indexOfMulticastEndpoints + startIndex++] = ip[1];
                    Data[indexOfMulticastEndpoints + startIndex++] = ip[2];
                    Data[indexOfMulticastEndpoints + startIndex++] = ip[3];
                    Data[indexOfMulticastEndpoints + startIndex++] = (byte)networkEndpoint.Port;
                    Data[indexOfMulticastEndpoints + startIndex++] = (byte)(networkEndpoint.Port >> 8);
                    audioStreamEndpoints.Add(networkEndpoint);
                }
                catch (Exception ex)
                {
                    // A URL that fails to parse is logged and skipped with nothing written for it,
                    // so the records stay contiguous and match the count getLength made from the
                    // same list.
                    Debugging.TRACE_EVENT(TraceEventType.Error, LogLevels.logError, className + methodName + ": " + ex.Message);
                }
            }
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }

        /// <summary>
        /// Static because it runs inside the base-constructor call, before any instance member can
        /// be used. It must accept exactly the URLs the constructor accepts, so the allocated
        /// length fits the records written.
        /// </summary>
        private static int getLength(ReadOnlyCollection<string> urls)
        {
            const string methodName = "::getLength";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);

            int length = 0;
            int narrowcastEndpointCount = 0;
            foreach (string narrowcastUrl in urls)
            {
                try
                {
                    NetworkDeviceEndPoint networkEndpoint = NetworkDeviceEndPoint.Parse(narrowcastUrl);
                    if (networkEndpoint.Port == 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
                    }
                    ++narrowcastEndpointCount;
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, LogLevels.logError, className + methodName + ": " + ex.Message);
                }
            }
            // Six bytes per parsed endpoint plus one for NicIndex; for example, three URLs with
            // one unparsable give 2 * 6 + 1 = 13.
            length = narrowcastEndpointCount * 6 + 1;
            return length;
        }
    }
}
