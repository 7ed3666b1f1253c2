/*
 * Builds and reads the 0x23 message, which carries a NIC index, a flag byte and three IPv4
 * addresses: an IP address, a netmask and a default gateway. Every property reads or writes the
 * inherited Data buffer at a fixed offset, so the message bytes are the only state the class
 * keeps. The event-args constructor fills the whole payload and then writes the checksum. The
 * IDeviceMessage constructor only checks that byte 1 is COMMAND, and each field is decoded later,
 * when its property is read. GetUpdateNetworkConfigurationEventArgs turns the bytes back into
 * event args, so args go to a message and back, with each address as dotted text.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Net;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    /// <summary>
    /// Payload of 18 bytes: NIC index at 4, flags at 5, then three IPv4 addresses of 4 bytes each
    /// at 6, 10 and 14. The checksum follows at 18.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetNetworkConfiguration : MassNotificationCommand
    {
        #region ::CONSTANTS:

        /// <summary>
        /// Each flag tells the device to apply the matching address field; addresses whose flag is
        /// clear are still sent, as 0.0.0.0.
        /// </summary>
        public enum ConfigurationFlagsType : byte
        {
            /// <summary>
            /// The literals 0x01, 0x02 and 0x04 used by the Update properties and by the args
            /// constructor repeat these values, so a change here must be made there too. For
            /// example, a flag byte of 0x05 asks for the address and the gateway but not the
            /// netmask.
            /// </summary>
            UpdateIpAddress = 0x01,
            UpdateNetmask = 0x02,
            UpdateDefaultGateway = 0x04
        }

        private const string className = "SetNetworkConfiguration";

        public const byte COMMAND = 0x23;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        /// <summary>
        /// The payload starts at offset 4. It follows the header, whose byte 1 the message
        /// constructor checks against COMMAND. The NIC index and the flags take one byte each, and
        /// each address takes four.
        /// </summary>
        private const int indexOfNicIndex = 4;
        private const int indexOfConfigurationFlags = 5;
        private const int indexOfIpAddress = 6;
        private const int indexOfNetmask = 10;
        private const int indexOfDefaultGateway = 14;

        public Byte NicIndex
        {
            get { return Data[indexOfNicIndex]; }
            set { Data[indexOfNicIndex] = value; }
        }
        public Byte ConfigurationFlags
        {
            get { return Data[indexOfConfigurationFlags]; }
            set { Data[indexOfConfigurationFlags] = value; }
        }

        /// <summary>
        /// Tests only bit 0x01, so any other bits in the flag byte do not change the result.
        /// </summary>
        public bool UpdateIpAddress
        {
            get { return (ConfigurationFlags & 0x01) == 0x01; }
        }
        public IPAddress IpAddress
        {
            get
            {
                // The bytes are taken in the order they sit in Data, so 192, 168, 1, 10 at offsets
                // 6 to 9 give 192.168.1.10.
                return new IPAddress(new Byte[] { Data[indexOfIpAddress + 0], Data[indexOfIpAddress + 1], Data[indexOfIpAddress + 2], Data[indexOfIpAddress + 3] });
            }
            // Only the first four address bytes are copied, so an IPv6 address would be silently
            // truncated, while an array shorter than 4 throws.
            set
            {
                byte[] bytes = value.GetAddressBytes();
                Data[indexOfIpAddress + 0] = bytes[0];
                Data[indexOfIpAddress + 1] = bytes[1];
                Data[indexOfIpAddress + 2] = bytes[2];
                Data[indexOfIpAddress + 3] = bytes[3];
            }
        }

        public bool UpdateNetmask
        {
            get { return (ConfigurationFlags & 0x02) == 0x02; }
        }
        public IPAddress Netmask
        {
            get
            {
                return new IPAddress(new byte[] { Data[indexOfNetmask + 0], Data[indexOfNetmask + 1], Data[indexOfNetmask + 2], Data[indexOfNetmask + 3] });
            }
            set
            {
                // Copies the first four address bytes, just like the IpAddress setter, so the same
                // length limits apply.
                byte[] bytes = value.GetAddressBytes();
                Data[indexOfNetmask + 0] = bytes[0];
                Data[indexOfNetmask + 1] = bytes[1];
                Data[indexOfNetmask + 2] = bytes[2];
                Data[indexOfNetmask + 3] = bytes[3];
            }
        }

        public bool UpdateDefaultGateway
        {
            get { return (ConfigurationFlags & 0x04) == 0x04; }
        }
        public IPAddress DefaultGateway
        {
            get
            {
                return new IPAddress(new byte[] { Data[indexOfDefaultGateway + 0], Data[indexOfDefaultGateway + 1], Data[indexOfDefaultGateway + 2], Data[indexOfDefaultGateway + 3] });
            }
            set
            {
                byte[] bytes = value.GetAddressBytes();
                Data[indexOfDefaultGateway + 0] = bytes[0];
                Data[indexOfDefaultGateway + 1] = bytes[1];
                Data[indexOfDefaultGateway + 2] = bytes[2];
                Data[indexOfDefaultGateway + 3] = bytes[3];
            }
        }
        #endregion
        #region ::CTORS:

        public SetNetworkConfiguration() : base(COMMAND)
        {
            string methodName = "::SetNetworkConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            CreateMessageString();
        }

        /// <summary>
        /// Sets each flag bit and its address together, so a set flag always comes with an address
        /// and a clear flag with 0.0.0.0. IPAddress.Parse throws FormatException on malformed text.
        /// </summary>
        public SetNetworkConfiguration(UpdateNetworkConfigurationEventArgs e) : base(COMMAND, 18)
        {
            string methodName = "::SetNetworkConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // The cast keeps only the low eight bits of a larger integer index, so an index of 256
            // would be sent as 0.
            NicIndex = (byte)e.NicIndex;

            if (e.UpdateIpAddress)
            {
                // The flag byte is changed in place with |= and &=, so bits outside 0x07 that are
                // already in Data stay as they are.
                ConfigurationFlags |= 0x01;
                IpAddress = IPAddress.Parse(e.IpAddress);
            }
            else
            {
                // ~0x01 is the int -2. The unchecked cast narrows it to 0xFE, which clears bit 0
                // and leaves the other bits alone.
                ConfigurationFlags &= unchecked((byte)~0x01);
                IpAddress = IPAddress.Any;
            }

            if (e.UpdateSubnetMask)
            {
                ConfigurationFlags |= 0x02;
                Netmask = IPAddress.Parse(e.SubnetMask);
            }
            else
            {
                ConfigurationFlags &= unchecked((byte)~0x02);
                Netmask = IPAddress.Any;
            }

            if (e.UpdateGateway)
            {
                ConfigurationFlags |= 0x04;
                DefaultGateway = IPAddress.Parse(e.Gateway);
            }
            else
            {
                ConfigurationFlags &= unchecked((byte)~0x04);
                DefaultGateway = IPAddress.Any;
            }

            // The checksum must be written last, after every payload byte is set, or it would
            // cover stale data.
            this.Checksum = MassNotificationConstants.CalculateChecksum(this.Data, 0, this.DataLength);
            UpdateDebugMessage();
        }

        public SetNetworkConfiguration(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::SetNetworkConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // Only the command byte is checked here. A message that is too short to hold the
            // payload fails later, when a property indexes past its end.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:

        public UpdateNetworkConfigurationEventArgs GetUpdateNetworkConfigurationEventArgs()
        {
            string methodName = "::GetUpdateConfigurationEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            return new UpdateNetworkConfigurationEventArgs(
               NicIndex,
               UpdateIpAddress, IpAddress.ToString(),
               UpdateNetmask, Netmask.ToString(),
               UpdateDefaultGateway, DefaultGateway.ToString()
               );
        }
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
