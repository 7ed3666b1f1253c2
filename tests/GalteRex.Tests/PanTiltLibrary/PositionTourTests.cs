using System;
using System.IO;
using System.Xml;
using PanTiltControls.Forms;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Tour;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// A position tour runs on the MOXA device against the pan-tilt stand-in.
    /// </summary>
    public class PositionTourTests
    {
        private const int TIMEOUT = 5000;

        private static void waitFor(Func<bool> condition)
        {
            Assert.True(global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(condition, TIMEOUT), "timed out");
        }

        private static void addPoint(PositionTourTable table, float pan, float tilt, bool enabled)
        {
            PositionTourPoint point = (PositionTourPoint)table.AddTourPoint();
            point.PanAngle = pan;
            point.TiltAngle = tilt;
            point.Dwell = 0;
            point.Enabled = enabled;
        }

        [Fact]
        public void TourVisitsEnabledPointsUntilStopped()
        {
            // The tour form is made on the tests' one UI thread.
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (TelvotecPanTiltStandIn standIn = new TelvotecPanTiltStandIn())
                using (MoxaDevice device = new MoxaDevice())
                using (PanTiltFormTour tour = new PanTiltFormTour())
                {
                    standIn.Start();
                    device.Connect("127.0.0.1", standIn.Port);
                    waitFor(() => device.StartupComplete);

                    addPoint(tour.TourTable, 5.0f, 2.0f, true);
                    addPoint(tour.TourTable, 40.0f, 40.0f, false);
                    addPoint(tour.TourTable, -5.0f, -2.0f, true);
                    tour.PanTilt = device;
                    tour.StartTour();
                    Assert.True(device.TourIsRunning);

                    waitFor(() => standIn.RawPan == 500 && standIn.RawTilt == 200);
                    waitFor(() => standIn.RawPan == -500 && standIn.RawTilt == -200);
                    waitFor(() => standIn.RawPan == 500);
                    Assert.NotEqual(4000, standIn.GetSetpoint(0)[0]);

                    tour.StopTour();
                    Assert.False(device.TourIsRunning);
                    waitFor(() => standIn.ImmediateStops == 1 && !standIn.Moving);
                    device.Close("test done");
                }
            });
        }

        [Fact]
        public void TourTableIsWrittenAndReadBack()
        {
            PositionTourTable table = new PositionTourTable();
            addPoint(table, 12.5f, -3.0f, true);
            PositionTourPoint point = (PositionTourPoint)table.Rows[0];
            point.Name = "gate";
            point.Speed = 40;

            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Tour");
                table.WriteXml(writer);
                writer.WriteEndElement();
            }

            PositionTourTable copy = new PositionTourTable();
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.ReadToFollowing("Tour");
                copy.ReadXml(reader, "Tour");
            }
            Assert.Equal(1, copy.Rows.Count);
            Assert.Equal(point.ToString(), copy.Rows[0].ToString());
        }
    }
}
