/*
 * Exercises the map navigator and its picture box against maps stored in the application settings.
 * Tests that touch those settings first record SettingUpgrade, the saved map list and, where
 * needed, the map index. They then turn SettingUpgrade off and, in finally, restore and save the
 * recorded values, so a failing assertion still leaves the settings as they were. Each test map
 * has two anchors tying pixels to latitude and longitude, and the coordinate tests check both
 * directions of the conversion. Navigator subclasses the navigator only to reach its protected
 * picture box.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using global::CommonControls;
using global::CommonControls.Components;
using global::CommonControls.UserControls.Map;
using global::CommonLibrary.BaseTypes;
using Xunit;
using Settings = global::CommonControls.Properties.Settings;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// The map navigator: it lists the saved maps, opens the user's map, places coordinates on the
    /// map image through the map's anchors, and saves the chosen map.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MapNavigatorTests
    {
        private sealed class Navigator : UserControlMapDeviceNavigator
        {
            /// <summary>
            /// Gives tests the protected picture box so they can call its coordinate conversions
            /// directly.
            /// </summary>
            public PictureBoxMapImage Picture { get { return pictureBoxMapImage; } }
        }

        /// <summary>
        /// The first anchor ties the pixel first to firstPlace and the second ties second to
        /// secondPlace; each PointD is latitude then longitude, as the coordinate assertions read
        /// them.
        /// </summary>
        private static MapProperties map(string name, Point first, PointD firstPlace, Point second, PointD secondPlace)
        {
            MapProperties properties = new MapProperties();
            properties.Name = name;
            properties.AddMapAnchorPoint(new MapAnchorType(first, firstPlace));
            properties.AddMapAnchorPoint(new MapAnchorType(second, secondPlace));
            return properties;
        }

        [Fact]
        public void OpensTheSavedMapAndPlacesCoordinatesThroughItsAnchors()
        {
            // The current values are taken before anything changes, so finally can put them back.
            bool upgrade = global::CommonLibrary.DataManager.Instance.SettingUpgrade;
            StringCollection savedMaps = Settings.Default.SettingMapProperties;
            int savedIndex = Settings.Default.SettingMapIndex;
            try
            {
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = false;
                ApplicationDataManager.Instance.SaveMaps(new List<MapProperties>
                {
                    map("coast", new Point(0, 0), new PointD(41.0, -76.0), new Point(100, 100), new PointD(40.0, -75.0)),
                    map("inland", new Point(0, 0), new PointD(40.0, -75.0), new Point(200, 100), new PointD(39.0, -74.0)),
                });
                // Index 1 points at "inland", which LoadOptionSettings is expected to open.
                Settings.Default.SettingMapIndex = 1;

                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (Navigator navigator = new Navigator())
                    {
                        navigator.Dock = DockStyle.Fill;
                        form.Controls.Add(navigator);
                        form.Show();
                        navigator.LoadOptionSettings();

                        Assert.Equal(1, navigator.MapIndex);
                        Assert.Equal("inland", navigator.Picture.MapProperties.Name);
                        // 0.01 degrees of latitude and 0.005 of longitude per pixel, from the
                        // top left corner at 40 N, 75 W.
                        Assert.Equal(new Point(100, 50), navigator.Picture.CoordinateToPoint(39.5, -74.5));
                        // Worked the other way: pixel (200, 100) is the second anchor, so 40 -
                        // 0.01 × 100 = 39 and -75 + 0.005 × 200 = -74, matched to six decimals.
                        SpatialCoordinatesDataType place = navigator.Picture.PointToCoordinate(new Point(200, 100));
                        Assert.Equal(39.0, place.Latitude, 6);
                        Assert.Equal(-74.0, place.Longitude, 6);

                        // Changing MapIndex swaps the picture's map at once; SaveMapSettings then
                        // writes index 0 back to the settings.
                        navigator.MapIndex = 0;
                        Assert.Equal("coast", navigator.Picture.MapProperties.Name);
                        navigator.SaveMapSettings();
                        Assert.Equal(0, Settings.Default.SettingMapIndex);
                    }
                });
                // After Run returns, the shared data manager still holds both saved maps in the
                // order they were saved.
                Assert.Equal(2, ApplicationDataManager.Instance.Maps.Count);
                Assert.Equal("coast", ApplicationDataManager.Instance.Maps[0].Name);
            }
            finally
            {
                // Runs even when an assertion fails, and saves, so the saved maps and index the
                // test replaced are written back.
                Settings.Default.SettingMapProperties = savedMaps;
                Settings.Default.SettingMapIndex = savedIndex;
                Settings.Default.Save();
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = upgrade;
            }
        }

        /// <summary>
        /// The map paints before a device manager is attached, as on the main window's Map tab:
        /// it shows the map without devices and no failure.
        /// </summary>
        [Fact]
        public void PaintsTheMapBeforeADeviceManagerIsAttached()
        {
            UiThread.Run(() =>
            {
                // Failures while painting can be delivered to Application.ThreadException rather
                // than thrown out of Refresh. The handler records such a failure, and it is
                // asserted null after the handler is removed.
                System.Exception failure = null;
                System.Threading.ThreadExceptionEventHandler record = (sender, e) => failure = e.Exception;
                Application.ThreadException += record;
                try
                {
                    using (Form form = new Form())
                    using (Navigator navigator = new Navigator())
                    {
                        navigator.Dock = DockStyle.Fill;
                        form.Controls.Add(navigator);
                        form.Show();
                        // Refresh paints at once with no device manager attached; DoEvents pumps
                        // any queued messages so a later failure still reaches the handler.
                        navigator.Picture.Refresh();
                        Application.DoEvents();
                    }
                }
                finally
                {
                    // ThreadException is a static event, so the handler is taken off in finally to
                    // keep it from outliving the test.
                    Application.ThreadException -= record;
                }
                Assert.Null(failure);
            });
        }

        /// <summary>
        /// The device picker opens on the manager's selected device, which it lists among the
        /// devices that have a place, also when devices without a place come before it.
        /// </summary>
        [Fact]
        public void DevicePickerOpensOnTheSelectedDeviceBehindDevicesWithoutAPlace()
        {
            // The manager's index 1 is the speaker. The picker lists only devices that have a
            // place, so the relay before it drops out and the speaker sits at the picker's index
            // 0.
            using (global::CommonLibrary.Devices.DeviceManager manager = new global::CommonLibrary.Devices.DeviceManager())
            {
                manager.AddDevice(new global::CommonLibrary.Devices.NetworkControlInterfaceDevice { DeviceName = "relay", RemoteIpAddress = "127.0.0.1" });
                manager.AddDevice(new global::AudioStreamerLibrary.Devices.BarixStreamingDevice { DeviceName = "speaker", RemoteIpAddress = "127.0.0.1" });
                manager.SelectedDeviceIndex = 1;
                UiThread.Run(() =>
                {
                    using (global::CommonControls.Forms.DialogLocationDevicePicker picker = new global::CommonControls.Forms.DialogLocationDevicePicker())
                    {
                        picker.DeviceManager = manager;
                        Assert.Equal(0, picker.SelectedIndex);
                        Assert.Equal("speaker", picker.SelectedDevice);
                        // Unbinds before the picker is disposed.
                        picker.DeviceManager = null;
                    }
                });
            }
        }

        /// <summary>
        /// A saved map entry that can't be read is passed over: the maps saved after it still load.
        /// </summary>
        [Fact]
        public void LoadsTheMapsSavedAfterOneItCannotRead()
        {
            bool upgrade = global::CommonLibrary.DataManager.Instance.SettingUpgrade;
            StringCollection savedMaps = Settings.Default.SettingMapProperties;
            try
            {
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = false;
                // The first entry is JSON the loader cannot read, since its CircleCnt holds a
                // word. The second is a valid map written by Stringify.
                Settings.Default.SettingMapProperties = new StringCollection
                {
                    "{\"MapProperties\":{\"Name\":\"old\",\"CircleCnt\":\"three\"}}",
                    map("inland", new Point(0, 0), new PointD(40.0, -75.0), new Point(200, 100), new PointD(39.0, -74.0)).Stringify(),
                };
                ApplicationDataManager.Instance.LoadMaps();
                // Assert.Single checks that exactly one map loaded and returns it.
                Assert.Equal("inland", Assert.Single(ApplicationDataManager.Instance.Maps).Name);
            }
            finally
            {
                Settings.Default.SettingMapProperties = savedMaps;
                Settings.Default.Save();
                // Reloads from the restored settings so the shared ApplicationDataManager does not
                // carry the test's map list into later tests.
                ApplicationDataManager.Instance.LoadMaps();
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = upgrade;
            }
        }

        /// <summary>
        /// South of the equator and east of Greenwich the map places coordinates through its
        /// anchors too: latitude falls and longitude grows across the picture.
        /// </summary>
        [Fact]
        public void PlacesCoordinatesSouthAndEastThroughItsAnchors()
        {
            UiThread.Run(() =>
            {
                using (PictureBoxMapImage picture = new PictureBoxMapImage())
                {
                    // Anchors (0, 0) at 33 S 151 E and (200, 100) at 34 S 152 E give 0.01 degrees
                    // of latitude down and 0.005 of longitude across per pixel. So (100, 50) is
                    // -33 - 0.5 = -33.5 and 151 + 0.5 = 151.5.
                    picture.InitializeProperties(map("harbour", new Point(0, 0), new PointD(-33.0, 151.0), new Point(200, 100), new PointD(-34.0, 152.0)));
                    Assert.Equal(new Point(100, 50), picture.CoordinateToPoint(-33.5, 151.5));
                    SpatialCoordinatesDataType place = picture.PointToCoordinate(new Point(200, 100));
                    Assert.Equal(-34.0, place.Latitude, 6);
                    Assert.Equal(152.0, place.Longitude, 6);
                }
            });
        }
    }
}
