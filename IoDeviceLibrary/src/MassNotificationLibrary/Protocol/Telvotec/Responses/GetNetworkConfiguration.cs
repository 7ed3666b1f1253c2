/*
 * Reads and writes a network configuration record at fixed offsets in the inherited Data buffer,
 * under command byte 0x24. The record holds a DHCP flag, an interface index, an IPv4 address, a
 * subnet mask, a gateway and a six-byte MAC. Each property getter builds its value from Data and
 * each setter writes straight back into it, so Data is the only state the properties share. The
 * string-based constructor fills every field through those setters and then computes the checksum
 * over Data. The other two constructors wrap a received response or start an empty message.
 */
using System;
using System.Diagnostics;
using System.Net;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetNetworkConfiguration : MassNotificationResponse
    {
        private const string className = "GetNetworkConfiguration";

        private const byte COMMAND = 0x24;

        /// <summary>
        /// Layout in Data: flags at 4-5, NIC index at 6, address at 7-10, mask at 11-14, gateway at
        /// 15-18, MAC at 19-24. These total 21 bytes (2+1+4+4+4+6), the length the string-based
        /// constructor passes to its base.
        /// </summary>
        private const int indexOfConfigurationFlags = 0x04;
        private const int indexOfNicIndex = 6;

        private const int indexOfIpAddress = 7;
        private const int indexOfSubnetMask = 11;
        private const int indexOfIpGatewayAddress = 15;
        private const int indexOfMacAddress = 19;

        public enum ConfigurationFlagsType : UInt16
        {
            DhcpEnabled = 0x0001
        }

        /// <summary>
        /// Little-endian word: Data[4] is the low byte and Data[5] the high byte. For example,
        /// Data[4]=0x01 and Data[5]=0x02 read as 0x0201, and setting 0x0201 writes the two bytes
        /// back the same way.
        /// </summary>
        public ushort ConfigurationFlags
        {
            get { return (UInt16)(Data[indexOfConfigurationFlags + 0] | (Data[indexOfConfigurationFlags + 1] << 8)); }
            set
            {
                Data[indexOfConfigurationFlags + 0] = (byte)(value);
                Data[indexOfConfigurationFlags + 1] = (byte)(value >> 8);
            }
        }

        public bool DhcpEnabled
        {
            // True only when bit 0x0001 is set in ConfigurationFlags, so 0x0201 gives true and
            // 0x0200 gives false.
            get { return (((ConfigurationFlags & (UInt32)ConfigurationFlagsType.DhcpEnabled) == (UInt32)ConfigurationFlagsType.DhcpEnabled)); }
        }

        public byte NicIndex
        {
            get { return Data[indexOfNicIndex]; }
            set { Data[indexOfNicIndex] = value; }
        }

        public IPAddress IpAddress
        {
            get
            {
                // Builds a new four-byte address from Data[7..10]; SubnetMask and IpGatewayAddress
                // follow the same pattern at their own offsets.
                IPAddress address = new IPAddress(new byte[] {
                                                        Data[indexOfIpAddress + 0], Data[indexOfIpAddress + 1],
                                                        Data[indexOfIpAddress + 2], Data[indexOfIpAddress + 3]
                                                });
                return (address);
            }
            set
            {
                // Only the first four bytes returned by GetAddressBytes are stored, so an IPv4
                // address is expected; a null value throws before Data is touched.
                byte[] address = value.GetAddressBytes();
                Data[indexOfIpAddress + 0] = address[0];
                Data[indexOfIpAddress + 1] = address[1];
                Data[indexOfIpAddress + 2] = address[2];
                Data[indexOfIpAddress + 3] = address[3];
            }
        }

        public IPAddress SubnetMask
        {
            get
            {
                IPAddress mask = new IPAddress(new byte[] {
                                                        Data[indexOfSubnetMask + 0], Data[indexOfSubnetMask + 1],
                                                        Data[indexOfSubnetMask + 2], Data[indexOfSubnetMask + 3]
                                                });
                return (mask);
            }
            set
            {
                byte[] mask = value.GetAddressBytes();
                Data[indexOfSubnetMask + 0] = mask[0];
                Data[indexOfSubnetMask + 1] = mask[1];
                Data[indexOfSubnetMask + 2] = mask[2];
                Data[indexOfSubnetMask + 3] = mask[3];
            }
        }

        public IPAddress IpGatewayAddress
        {
            get
            {
                IPAddress ip = new IPAddress(new byte[] {
                                                        Data[indexOfIpGatewayAddress + 0], Data[indexOfIpGatewayAddress + 1],
                                                        Data[indexOfIpGatewayAddress + 2], Data[indexOfIpGatewayAddress + 3]
                                                });
                return (ip);
            }
            set
            {
                byte[] ip = value.GetAddressBytes();
                Data[indexOfIpGatewayAddress + 0] = ip[0];
                Data[indexOfIpGatewayAddress + 1] = ip[1];
                Data[indexOfIpGatewayAddress + 2] = ip[2];
                Data[indexOfIpGatewayAddress + 3] = ip[3];
            }
        }

        public byte[] MacAddress
        {
            get
            {
                // Returns a fresh copy of Data[19..24], so writing into the returned array leaves
                // Data unchanged; changes must go through the setter.
                byte[] mac = new byte[] {
                            Data[indexOfMacAddress + 0], Data[indexOfMacAddress + 1], Data[indexOfMacAddress + 2],
                            Data[indexOfMacAddress + 3], Data[indexOfMacAddress + 4], Data[indexOfMacAddress + 5]
                        };

                return (mac);
            }
            set
            {
                // The length check runs before any write, so a rejected value leaves Data
                // unchanged.
                if ((value == null) || (value.Length != 6)) { throw new ArgumentOutOfRangeException(); }

                Data[indexOfMacAddress + 0] = value[0];
                Data[indexOfMacAddress + 1] = value[1];
                Data[indexOfMacAddress + 2] = value[2];
                Data[indexOfMacAddress + 3] = value[3];
                Data[indexOfMacAddress + 4] = value[4];
                Data[indexOfMacAddress + 5] = value[5];
            }
        }

        /// <summary>
        /// Adopts an existing response under this command byte; the checksum is not recomputed
        /// here.
        /// </summary>
        public GetNetworkConfiguration(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string _METHOD_NAME = "::GetNetworkConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            UpdateDebugMessage();
        }

        public GetNetworkConfiguration()
            : base(COMMAND, 0)
        {
            string _METHOD_NAME = "::GetNetworkConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            UpdateDebugMessage();
        }

        public GetNetworkConfiguration(string ipAddress, string netmask, string defaultGateway, string macAddress, bool dhcpEnabled = false, int nicIndex = 0) :
            base(COMMAND, 21)
        {
            string _METHOD_NAME = "::GetNetworkConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            UInt16 flag;
            // Sets or clears only the DHCP bit, so the flag matches dhcpEnabled whatever Data held
            // before.
            if (dhcpEnabled)
            {
                ConfigurationFlags |= (UInt16)ConfigurationFlagsType.DhcpEnabled;
            }
            else
            {
                flag = (UInt16)ConfigurationFlagsType.DhcpEnabled;
                ConfigurationFlags &= (UInt16)~flag;
            }

            if (String.IsNullOrEmpty(ipAddress))
            {
                ipAddress = IPAddress.Any.ToString();
            }
            IpAddress = IPAddress.Parse(ipAddress);

            if (String.IsNullOrEmpty(netmask))
            {
                netmask = IPAddress.Any.ToString();
            }
            SubnetMask = IPAddress.Parse(netmask);

            if (String.IsNullOrEmpty(defaultGateway))
            {
                defaultGateway = IPAddress.Any.ToString();
            }
            IpGatewayAddress = IPAddress.Parse(defaultGateway);

            // Each group is read as hex without a prefix, and at most six groups fit ba. For
            // example, "0A:FF" gives 0x0A and 0xFF, followed by four zero bytes.
            string[] sa = macAddress.Split(':');

            byte[] ba = new byte[6];

            int i;
            for (i = 0; i < sa.Length; i++)
            {
                // A group that is not valid hex leaves ba[i] at zero, the value new byte[6] starts
                // with.
                try
                {
                    ba[i] = byte.Parse(sa[i], System.Globalization.NumberStyles.HexNumber);
                }

                catch (Exception)
                {
                    MacAddress[i] = 0;
                }
            }

            // Pads the groups that were not supplied with zeros, so a short string still yields
            // six bytes.
            for (; i < ba.Length; i++)
            {
                ba[i] = 0;
            }

            MacAddress = ba;

            // The cast keeps only the low byte: 257 becomes 1.
            NicIndex = (byte)nicIndex;

            // This must stay the last change to Data. The checksum covers Data from 0 to
            // DataLength and none of the setters above update it, so a later field write would
            // leave it stale.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
