using System;
using System.Linq;
using AudioAmplifierLibrary.Devices;
using AudioAmplifierLibrary.Protocol.Sam;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.AudioAmplifierLibrary
{
    /// <summary>
    /// The SAM amplifier serial device: mono cannot open its serial port, so its port is swapped for
    /// a TCP control port to the scripted SAM peer on 127.0.0.1, and its own protocol code runs over it.
    /// </summary>
    public class AudioAmplifierSerialDeviceTests
    {
        [Fact]
        public void SerialDeviceReadsIdAndStatusAndSetsTheAttenuation()
        {
            global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
            using (AudioAmplifierNetworkDeviceTests.ScriptedAmplifier amplifier = new AudioAmplifierNetworkDeviceTests.ScriptedAmplifier { Gain = -60 })
            using (AudioAmplifierSerialDevice device = new AudioAmplifierSerialDevice())
            {
                device.StatusTimerInterval = 0;
                device.ResponseTimeoutTimerInterval = 500;
                device.ResponseTimeoutRetries = 0;
                device.MuteOnClose = false;
                device.InterfacePort = TestWait.TcpPortTo(amplifier.Port);
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");
                Assert.Equal("XYZVENDSAM,V1.4b", device.DeviceVersion);
                Assert.Equal(-60, device.Gain);
                Assert.False(device.Mute);

                device.Gain = -30;
                Assert.True(TestWait.Until(() => device.Gain == -30 && amplifier.Gain == -30), "set attenuation not taken");
                Assert.Equal(new byte[] { GetIdRequest.GET_ID_REQUEST, GetStatusRequest.GET_STATUS_REQUEST, SetAttenuationRequest.SET_ATTENUATION_REQUEST },
                    amplifier.Requests.Select(request => request.Command).ToArray());
            }
        }
    }
}
