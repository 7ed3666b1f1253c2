/*
 * Checks how the network device handles the unit's IP configuration reply, using a simulator
 * subclass that answers the network configuration query itself. The first test checks that the
 * device has already stored the reply's values when it raises the related change notifications.
 * The second test checks that a reply arriving after the response timeout is still applied. Each
 * test takes a free port, makes the unit listen on it over loopback TCP, connects the device,
 * polls for the expected state, and closes the device and then the unit in a finally block. The
 * unit's IpAddress and ReplyDelay fields are changed by the test while the unit is running.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using MassNotificationLibrary.Simulators;
using Xunit;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// The network mass notification device reads the unit's IP configuration after its first
    /// configuration reply. The library's simulator refuses that query, so the unit here is the
    /// simulator answering it with the protocol's own reply.
    /// </summary>
    public class MassNotificationNetworkConfigurationTests
    {
        /// <summary>
        /// The MAC address the unit always reports; the first test expects it, followed by a space
        /// and the IP address, in each captured notification.
        /// </summary>
        private const string MAC_ADDRESS = "00:1A:2B:3C:4D:5E";

        /// <summary>
        /// Swaps the simulator's interface for a loopback TCP listener and handles only the network
        /// configuration command itself; every other command goes to the base simulator unchanged.
        /// </summary>
        private sealed class ConfiguredUnit : TelvotecMassNotificationSimulator
        {
            public volatile string IpAddress = "10.1.2.3";
            /// <summary>Milliseconds the unit takes to answer the query.</summary>
            public volatile int ReplyDelay;

            /// <summary>
            /// The base runs first so the simulator's own properties are in place, then
            /// InterfacePort is replaced; the casts below rely on the new port implementing
            /// IInterfaceSocketListener.
            /// </summary>
            protected override void InitializeProperties()
            {
                base.InitializeProperties();
                InterfacePort = new InterfaceSocketListener();
                ((IInterfaceSocketListener)InterfacePort).NetworkProtocol = NetworkProtocolType.TCP;
                ((IInterfaceSocketListener)InterfacePort).Loopback = true;
            }

            /// <summary>
            /// The tests call this before the device connects, so the listener is already up when
            /// the device dials in.
            /// </summary>
            public void Connect(string ipAddress, int port)
            {
                ((IInterfaceSocketListener)InterfacePort).Connect(ipAddress, port);
            }

            protected override MassNotificationResponse ProcessReceivedCommand(MassNotificationCommand command)
            {
                // Only this command is delayed and answered here; with ReplyDelay left at 0 the
                // reply goes out at once.
                if (command.CommandCode == MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION)
                {
                    // For example, with a response timeout of 1000 ms the second test sets 2000 ms
                    // here, so the reply comes after the device has stopped waiting for it.
                    Thread.Sleep(ReplyDelay);
                    // The global-qualified name selects the response type from the Responses
                    // namespace, not a command type; the mask and gateway are fixed, and only the
                    // IP address varies.
                    return new global::MassNotificationLibrary.Protocol.Telvotec.Responses.GetNetworkConfiguration(IpAddress, "255.255.255.0", "10.1.2.1", MAC_ADDRESS);
                }
                return base.ProcessReceivedCommand(command);
            }
        }

        /// <summary>
        /// Each change the reply raises already finds the new values, the MAC address included.
        /// </summary>
        [Fact]
        public void NetworkConfigurationReplyIsStoredBeforeItsChangesAreRaised()
        {
            int port = IoDeviceLibrary.TestWait.FreePort();
            using (ConfiguredUnit unit = new ConfiguredUnit())
            using (TelvotecMassNotificationNetworkDevice device = new TelvotecMassNotificationNetworkDevice())
            {
                unit.Connect("127.0.0.1", port);
                Dictionary<string, string> seen = new Dictionary<string, string>();
                // The handler reads the device's properties at the moment each notification fires.
                // If a value were stored only after its event, the captured string would still
                // hold the old value.
                device.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "MacAddress" || e.PropertyName == "IpGatewayAddress")
                    {
                        // Only the latest string per property name is kept; the lock guards the
                        // dictionary against the assertions below.
                        lock (seen) seen[e.PropertyName] = device.MacAddress + " " + device.InternalIpAddress;
                    }
                };
                try
                {
                    device.Connect("127.0.0.1", port);
                    DateTime end = DateTime.Now.AddSeconds(5);
                    // Polls every 20 ms for up to 5 s. On timeout it simply falls through, and a
                    // name that never fired makes the dictionary lookup below throw
                    // KeyNotFoundException.
                    while (DateTime.Now < end && !(device.StartupComplete && seen.Count == 2))
                    {
                        Thread.Sleep(20);
                    }
                    lock (seen)
                    {
                        Assert.Equal(MAC_ADDRESS + " 10.1.2.3", seen["MacAddress"]);
                        Assert.Equal(MAC_ADDRESS + " 10.1.2.3", seen["IpGatewayAddress"]);
                    }
                    Assert.Equal("255.255.255.0", device.SubnetMask);
                }
                finally
                {
                    device.Close("test done");
                    unit.Close("test done");
                }
            }
        }

        /// <summary>
        /// A unit that answers after the device stopped waiting (it retries no command) sends the
        /// reply unasked; the device still takes the new address from it.
        /// </summary>
        [Fact]
        public void NetworkConfigurationAnsweredLateIsStillApplied()
        {
            int port = IoDeviceLibrary.TestWait.FreePort();
            using (ConfiguredUnit unit = new ConfiguredUnit())
            using (TelvotecMassNotificationNetworkDevice device = new TelvotecMassNotificationNetworkDevice())
            {
                unit.Connect("127.0.0.1", port);
                try
                {
                    device.Connect("127.0.0.1", port);
                    Assert.True(IoDeviceLibrary.TestWait.Until(() => device.StartupComplete && device.InternalIpAddress == "10.1.2.3"));
                    // No status query may follow the late reply onto the wire.
                    device.StatusTimerDisabled = true;

                    unit.IpAddress = "10.1.2.4";
                    // Twice the response timeout guarantees that the reply arrives after the
                    // device has given up on the query; the cast drops any fraction of the
                    // interval.
                    unit.ReplyDelay = (int)device.ResponseTimeoutTimerInterval * 2;
                    device.QueryNetworkConfiguration(0);
                    // The message shows the address the device still holds if the late reply was
                    // not applied.
                    Assert.True(IoDeviceLibrary.TestWait.Until(() => device.InternalIpAddress == "10.1.2.4"), "late reply: " + device.InternalIpAddress);
                }
                finally
                {
                    device.Close("test done");
                    unit.Close("test done");
                }
            }
        }
    }
}
