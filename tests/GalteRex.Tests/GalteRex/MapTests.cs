/*
 * Checks that the main window draws a saved unit on a saved map. The test saves a one-unit device
 * list and a one-map list with two anchor points, and points the map index at that map. It then
 * opens the window and samples the picture box's rendered bitmap at the pixel the box computes for
 * the unit's coordinates. Every setting and file it touches is restored or deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using global::CommonControls;
using global::CommonControls.Components;
using global::CommonLibrary.BaseTypes;
using global::GalteRex.Tests.CommonControls;
using ObneVex.Devices;
using Xunit;
using Settings = global::CommonControls.Properties.Settings;

namespace GalteRex.Tests.GalteRex
{
    /// <summary>
    /// The map of the program's main window (as Program.Main creates it).
    /// </summary>
    [Collection("CommonControls UI")]
    public class MapTests
    {
        /// <summary>
        /// Job: see the units on the map: a listed unit placed on the saved map is drawn there as
        /// a filled blue circle while it is not connected.
        /// </summary>
        [Fact]
        public void MainWindowDrawsAListedUnitOnTheMap()
        {
            // The upgrade flag, map list and map index are global, so their values are kept to put
            // back afterwards.
            bool upgrade = global::CommonLibrary.DataManager.Instance.SettingUpgrade;
            StringCollection savedMaps = Settings.Default.SettingMapProperties;
            int savedIndex = Settings.Default.SettingMapIndex;
            string file;
            // A separate manager writes the list file that the window loads at start; the file
            // name is kept so finally can delete it.
            using (TelvotecGroupManager saving = new TelvotecGroupManager())
            {
                file = saving.DeviceListFileName;
                saving.AddDevice(new TelvotecRxDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mast", RemoteIpAddress = "127.0.0.1", Latitude = 40.6, Longitude = -75.6 });
                saving.SaveDeviceList();
            }
            try
            {
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = false;
                // 0.01 degrees a pixel from the top left corner at 41 N, 76 W: the unit is at (40, 40).
                MapProperties map = new MapProperties();
                map.Name = "coast";
                // With these anchors, latitude 40.6 is 0.4 degrees below 41 and longitude -75.6 is
                // 0.4 degrees east of -76; at 0.01 degrees a pixel, both give 40.
                map.AddMapAnchorPoint(new MapAnchorType(new Point(0, 0), new PointD(41.0, -76.0)));
                map.AddMapAnchorPoint(new MapAnchorType(new Point(100, 100), new PointD(40.0, -75.0)));
                ApplicationDataManager.Instance.SaveMaps(new List<MapProperties> { map });
                // Index 0 selects the one map just saved.
                Settings.Default.SettingMapIndex = 0;
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        // The navigator is a private field read by reflection. If the field is
                        // renamed, GetField returns null and GetValue throws here.
                        Control navigator = (Control)typeof(global::GalteRex.GalteRexFormMain).GetField("telvotecDeviceNavigatorMap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        PictureBoxMapImage picture = (PictureBoxMapImage)navigator.Controls.Find("pictureBoxMapImage", true)[0];
                        // Asking the picture box for the pixel, rather than hard-coding (40, 40),
                        // ties the check to the box's own scaling.
                        Point place = picture.CoordinateToPoint(40.6, -75.6);
                        using (Bitmap drawn = new Bitmap(picture.Width, picture.Height))
                        {
                            picture.DrawToBitmap(drawn, new Rectangle(0, 0, picture.Width, picture.Height));
                            // Only that single pixel is compared, as an exact ARGB match with
                            // blue.
                            Assert.Equal(Color.Blue.ToArgb(), drawn.GetPixel(place.X, place.Y).ToArgb());
                        }
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                // Runs even when an assertion fails, so the list file and map settings do not
                // carry into later tests of the collection.
                File.Delete(file);
                Settings.Default.SettingMapProperties = savedMaps;
                Settings.Default.SettingMapIndex = savedIndex;
                Settings.Default.Save();
                global::CommonLibrary.DataManager.Instance.SettingUpgrade = upgrade;
            }
        }
    }
}
