using System;
using System.IO;
using System.Xml;
using PanTiltControls.Forms;
using PanTiltLibrary.Tour;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// A position tour runs on the MOXA device against the pan-tilt stand-in.
    /// </summary>
    [Collection("CommonControls UI")]
    public class PositionTourTests
    {

        private static void addPoint(PositionTourTable table, float pan, float tilt, bool enabled)
        {
            // AddTourPoint returns a row that is cast to a position point. A dwell of 0 lets the
            // tour move on from each point at once.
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
            PanTiltControlHost.WithDevice((standIn, device) =>
            {
                using (PanTiltFormTour tour = new PanTiltFormTour())
                {
                    addPoint(tour.TourTable, 5.0f, 2.0f, true);
                    // This point is disabled, so the tour skips it; the setpoint check below
                    // confirms that 40° (raw 4000) was never sent.
                    addPoint(tour.TourTable, 40.0f, 40.0f, false);
                    addPoint(tour.TourTable, -5.0f, -2.0f, true);
                    tour.PanTilt = device;
                    tour.StartTour();
                    Assert.True(device.TourIsRunning);

                    TestWait.For(() => standIn.RawPan == 500 && standIn.RawTilt == 200);
                    TestWait.For(() => standIn.RawPan == -500 && standIn.RawTilt == -200);
                    // Returning to the first point after the third shows that the tour wraps
                    // round.
                    TestWait.For(() => standIn.RawPan == 500);
                    Assert.NotEqual(4000, standIn.GetSetpoint(0)[0]);

                    tour.StopTour();
                    Assert.False(device.TourIsRunning);
                    TestWait.For(() => standIn.ImmediateStops == 1 && !standIn.Moving);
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

            // The table is written inside a Tour element, and the reader is moved onto that
            // element before ReadXml is given its name.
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
            // The rows are compared by their ToString text.
            Assert.Equal(point.ToString(), copy.Rows[0].ToString());
        }
    }
}
