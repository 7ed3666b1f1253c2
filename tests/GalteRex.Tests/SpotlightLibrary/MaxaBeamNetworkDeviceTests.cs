/*
 * Drives MaxaBeamNetworkDevice over TCP against a MaxaBeamStandIn built with a laser flag and a
 * firmware version. Each connected test waits for StartupComplete before issuing any command.
 * Property writes take effect asynchronously. The pattern is: write the property, wait until the
 * device reads the new value back, then check what the MaxaBeamStandIn recorded. The final test
 * uses a device that never connects, to check which calls are refused and which are only stored.
 */
using System;
using GalteRex.Tests.IoDeviceLibrary;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Protocol.MaxaBeam;
using Stubs.SpotlightLibrary;
using Xunit;

namespace GalteRex.Tests.SpotlightLibrary
{
    /// <summary>
    /// The MaxaBeam spotlight over TCP on 127.0.0.1, talking to the MaxaBeam stand-in: startup,
    /// power, beam level, zoom (spot/flood) and strobe, as the spotlight toolbar drives them.
    /// </summary>
    public class MaxaBeamNetworkDeviceTests
    {
        [Fact]
        public void StartupReadsVersionBeamTemperatureAndZoom()
        {
            // A non-laser unit reporting version 3.5.
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), spotlight.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");
                // The float 3.5f surfaces as the version string "3.5".
                Assert.Equal("3.5", device.DeviceVersion);
                Assert.False(device.IsLaser);
                Assert.False(device.PowerState);
                Assert.Equal(SpotlightStateType.Off, device.SpotlightState);
                // Temperature has its own wait, so it need not be known by StartupComplete. The
                // expected string, including its degree sign and space, must match exactly.
                Assert.True(TestWait.Until(() => device.Temperature == "25˚ C"), "temperature not taken: " + device.Temperature);
            }
        }

        [Fact]
        public void PowerBeamZoomAndStrobeFollowTheSpotlight()
        {
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), spotlight.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");

                device.PowerState = true;
                Assert.True(TestWait.Until(() => device.PowerState), "power not on");
                // Powering on a non-laser unit sends the beam level it has stored, which here is
                // Low.
                Assert.Equal("Low", spotlight.BeamLevel);

                device.BeamLevel = BeamLevelType.High;
                Assert.True(TestWait.Until(() => device.BeamLevel == BeamLevelType.High), "beam level not taken");
                Assert.Equal("High", spotlight.BeamLevel);

                device.ZoomPosition = 40;
                Assert.True(TestWait.Until(() => device.ZoomPosition == 40), "zoom position not taken");
                device.GoToFullProgrammedFloodPosition();
                // The flood position sets ZoomPosition from 40 to 0 at once on the device. The
                // MaxaBeamStandIn only reaches 0 later, hence the wait on the next line.
                Assert.Equal(0, device.ZoomPosition);
                Assert.True(TestWait.Until(() => spotlight.ZoomPosition == 0), "flood position not sent");

                device.StrobeState = StrobeStateType.OnAt10Hz;
                Assert.True(TestWait.Until(() => device.StrobeRate == 10), "strobe rate not taken");
                Assert.Equal(StrobeStateType.OnAt10Hz, device.StrobeState);
                // While strobing at 10 Hz, the MaxaBeamStandIn reports its beam level as "Strobe".
                Assert.Equal("Strobe", spotlight.BeamLevel);

                device.PowerState = false;
                Assert.True(TestWait.Until(() => !device.PowerState), "power not off");
                // Power off is reported back as the beam level "Off".
                Assert.Equal("Off", spotlight.BeamLevel);
            }
        }

        [Fact]
        public void ALaserAnsweringTheVersionEndsStartupAtOnce()
        {
            using (MaxaBeamStandIn laser = new MaxaBeamStandIn(0, true, 1.2f))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), laser.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");
                Assert.True(device.IsLaser);
                // A laser is recognised from its version answer, and its description comes from
                // DEVICE_DESCRIPTION_LASER.
                Assert.Equal(MaxaBeamDevice.DEVICE_DESCRIPTION_LASER, device.DeviceDescription);

                // A laser is switched on at Normal, whatever beam level is stored.
                device.PowerState = true;
                Assert.True(TestWait.Until(() => device.PowerState), "power not on");
                Assert.Equal("Normal", laser.BeamLevel);
            }
        }

        /// <summary>
        /// The same 23 Hz request maps to OnAt49Hz on version 3.5 but to OnAtRateXX on version 4.0.
        /// </summary>
        [Theory]
        [InlineData(3.5f, StrobeStateType.OnAt49Hz)]
        [InlineData(4.0f, StrobeStateType.OnAtRateXX)]
        public void AStrobeRateOf23HzIsTheFixed49HzRateOnVersion35Only(float version, StrobeStateType expected)
        {
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, version))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), spotlight.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");
                device.PowerState = true;
                Assert.True(TestWait.Until(() => device.PowerState), "power not on");

                device.StrobeRate = 23;
                Assert.True(TestWait.Until(() => device.SpotlightState == SpotlightStateType.Strobe), "strobe not reported");
                // The device keeps StrobeRate at the requested 23, whichever state the version
                // maps it to.
                Assert.Equal(23, device.StrobeRate);
                Assert.True(TestWait.Until(() => device.StrobeState == expected), "strobe state: " + device.StrobeState);
                // Strobing leaves the beam level reported as Normal.
                Assert.Equal(BeamLevelType.Normal, device.BeamLevel);
            }
        }

        [Fact]
        public void AStrobePercentageOnAnOlderUnitIsKeptApartFromTheRate()
        {
            // Version 2.0 is treated as an older unit.
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 2.0f))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), spotlight.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");
                device.PowerState = true;
                Assert.True(TestWait.Until(() => device.PowerState), "power not on");

                device.StrobePercentage = 50;
                Assert.Equal(50, device.StrobePercentage);
                // Setting the percentage to 50 stores 50 and leaves StrobeRate at 1; the rate is
                // not derived from the percentage.
                Assert.Equal(1, device.StrobeRate);

                device.StrobeState = StrobeStateType.OnAtRateXX;
                // Choosing the rate-based strobe afterwards sends the stored rate 1, not the
                // percentage.
                Assert.True(TestWait.Until(() => spotlight.StrobeRate == 1), "strobe rate not sent");
            }
        }

        [Fact]
        public void ValuesOutOfRangeOrWithoutConnectionAreRefused()
        {
            using (MaxaBeamNetworkDevice device = new MaxaBeamNetworkDevice())
            {
                device.StatusTimerInterval = 0;
                // Not connected: zoom commands are refused.
                Assert.Throws<InvalidOperationException>(() => device.ZoomIn());
                Assert.Throws<InvalidOperationException>(() => device.GoToPositionXX(10));
                // Power off: strobe commands are refused, but settings are stored for power on.
                Assert.Throws<InvalidOperationException>(() => device.StrobeOnAt5Hz());
                device.StrobeRate = 20;
                Assert.Equal(20, device.StrobeRate);
                // A rate of 20 is accepted and stored while power is off. STROBE_RATE_MAXIMUM + 1
                // is refused with a range error, not a state error.
                Assert.Throws<ArgumentOutOfRangeException>(() => device.StrobeRate = MaxaBeamDevice.STROBE_RATE_MAXIMUM + 1);
                // The percentage range is checked before the power state.
                Assert.Throws<ArgumentOutOfRangeException>(() => device.StrobeOnAtPercentageXX(MaxaBeamDevice.STROBE_PERCENTAGE_MINIMUM - 1));
                // One past ZOOM_POSITION_MAXIMUM throws a range error even though zoom commands on
                // this unconnected device throw InvalidOperationException. So the setter's range
                // check comes first.
                Assert.Throws<ArgumentOutOfRangeException>(() => device.ZoomPosition = MaxaBeamDevice.ZOOM_POSITION_MAXIMUM + 1);
            }
        }
    }
}
