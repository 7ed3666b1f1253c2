/*
 * Connects a Barix streaming device to the simulator, gives it a position and heading, and checks
 * that map properties built from it carry its connection state, volume, location and tooltip.
 * Equality with the streamer fails once the streamer moves and holds again after
 * InitializeProperties reads it anew.
 */
using AudioStreamerControls.UserControls;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;
using GalteRex.Tests.AudioStreamerLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerControls
{
    public class DeviceMapPropertiesTests
    {
        /// <summary>
        /// Job: the streamer's device-map properties. A streamer connected to the Barix stand-in is
        /// shown on the map at its place and heading, connected, with its volume; the properties
        /// stop matching the streamer once it moves, and match again when read anew.
        /// </summary>
        [Fact]
        public void MapProperties_FollowConnectedStreamer()
        {
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                // The finally block disposes the streamer before the simulator's using block ends,
                // so the streamer's connection closes while its peer is still listening.
                try
                {
                    TestAudio.Connect(streamer, speaker);
                    Assert.True(streamer.StartupComplete);
                    // Position and heading are set before the properties are built, so the
                    // constructor reads these values.
                    streamer.Latitude = 40.5;
                    streamer.Longitude = -75.25;
                    streamer.Heading = 90.0;

                    AudioStreamerDeviceMapProperties properties = new AudioStreamerDeviceMapProperties(streamer);

                    Assert.Equal(ConnectionStateType.Connected, properties.ConnectionState);
                    Assert.Equal(streamer.VolumePercentage, properties.VolumePercentage);
                    Assert.True(properties.VolumePercentage >= 0);
                    Assert.Equal(40.5, properties.Location.Latitude);
                    Assert.Equal(-75.25, properties.Location.Longitude);
                    Assert.Equal(90.0, properties.Location.Course);
                    Assert.Equal(streamer.ToString(), properties.ToolTip);
                    // The cast selects the Equals overload that compares with a device, not with
                    // another properties object as on the next line.
                    Assert.True(properties.Equals((ILocationDevice)streamer));
                    Assert.True(properties.Equals(new AudioStreamerDeviceMapProperties(streamer)));

                    // After this change the properties still hold latitude 40.5, so they no longer
                    // match the streamer at 41.0.
                    streamer.Latitude = 41.0;
                    Assert.False(properties.Equals((ILocationDevice)streamer));
                    properties.InitializeProperties(streamer);
                    Assert.True(properties.Equals((ILocationDevice)streamer));
                }
                finally
                {
                    streamer.Dispose();
                }
            }
        }
    }
}
