using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix.SipClient.Responses;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixControllerTests
    {
        // The controllers are internal; BarixStreamingDevice creates them, as here: first the
        // generic controller that finds the firmware, then the firmware's controller from it.
        private static T create<T>(string name, params object[] arguments)
        {
            Type type = typeof(IAudioControllerDevice).Assembly.GetType("AudioStreamerLibrary.Devices." + name, true);
            return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
        }

        private static bool waitFor(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Job: control a Barix streamer: on connect the controller sends the discover command over
        /// TCP and takes the firmware, name and MAC address from the EXSTREAMER reply.
        /// </summary>
        [Theory]
        [InlineData("TELVOTEC Custom Firmware", ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)]
        [InlineData("Streaming Client", ExstreamerFirmwareType.Streaming_Client_Firmware)]
        [InlineData("Exstreamer", ExstreamerFirmwareType.Standard_Firmware)]
        public void Connect_DiscoversFirmware(string firmwareType, ExstreamerFirmwareType expected)
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { FirmwareType = firmwareType, DhcpHostName = "speaker7" })
            {
                IAudioControllerDevice controller = create<IAudioControllerDevice>("BarixControlDevice");
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(waitFor(() => controller.StartupComplete));
                    Assert.Equal("c=65535", streamer.Commands[0]);
                    Assert.Equal(expected, controller.ExstreamerFirmware);
                    Assert.Equal("speaker7", controller.DeviceName);
                    Assert.Equal("0008E1010203", controller.MacAddress);
                    Assert.Equal("01.07", controller.DeviceVersion);
                }
                finally
                {
                    controller.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: control a streamer with the SIP client firmware: the SIP controller, made from a
        /// controller that knows the firmware, asks for the device status and takes the
        /// registration and I/O state from the reply.
        /// </summary>
        [Fact]
        public void SipClient_ConnectReadsStatus()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { Inputs = 0x05, Relays = 0x01 })
            {
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.SIP_Client_Firmware);
                IBarixControllerSipClient controller = create<IBarixControllerSipClient>("BarixControllerSipClient", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(waitFor(() => controller.StartupComplete));
                    Assert.Equal("getstatus", streamer.Commands[0]);
                    Assert.Equal("1001", controller.UserId);
                    Assert.Equal(BarixSipClientResponse.ConnectionStateType.registered, controller.SipConnectionState);
                    Assert.Equal(0x05, controller.Inputs);
                    Assert.Equal(0x01, controller.Relays);
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }
    }
}
