/*
 * Builds a two-stop tour and saves it. It checks that the stops come back unchanged through
 * Stringify and ParseJson, and through WriteXml and ReadXml. It also checks that RestoreTourData
 * throws away edits made after the last SaveTourData.
 */
using System.IO;
using System.Text;
using System.Xml;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.ObneVex
{
    /// <summary>
    /// Tours (J20): the tour a Telvotec device keeps (its stops with pan/tilt angle, dwell, speed,
    /// zoom) is saved with the device list as JSON and XML and comes back the same.
    /// </summary>
    public class TelvotecTourTests
    {
        private static void addStops(TelvotecTourController tour)
        {
            // The arguments run dwell, enabled, name, pan angle, speed, tilt angle, zoom, matching
            // what assertStops reads back: Gate has dwell 5, pan 10.5, speed 20, tilt -3.25, zoom
            // 2.
            tour.AddTourTableRow(5, true, "Gate", 10.5f, 20, -3.25f, 2);
            tour.AddTourTableRow(0, false, "Pier", -45f, 10, 0f, 0);
            // Saving fixes this two-stop state as the one RestoreTourData returns to.
            tour.SaveTourData();
        }

        /// <summary>
        /// Checks both stops, their count and their order, so any lost, added or reordered row
        /// fails the test.
        /// </summary>
        private static void assertStops(TelvotecTourController tour)
        {
            Assert.Equal(2, tour.TourCount);
            Assert.Equal("Gate", tour.TourTable[0].Name);
            Assert.Equal(10.5f, tour.TourTable[0].PanAngle);
            Assert.Equal(-3.25f, tour.TourTable[0].TiltAngle);
            Assert.Equal(5, tour.TourTable[0].Dwell);
            Assert.Equal(20f, tour.TourTable[0].Speed);
            Assert.Equal(2, tour.TourTable[0].Zoom);
            Assert.True(tour.TourTable[0].Enabled);
            Assert.Equal("Pier", tour.TourTable[1].Name);
            Assert.False(tour.TourTable[1].Enabled);
        }

        [Fact]
        public void TourComesBackFromJsonAndXml()
        {
            // Three separate controllers keep the source and the two rebuilt copies from sharing
            // any tour table.
            using (TelvotecTourController tour = new TelvotecTourController(null))
            using (TelvotecTourController fromJson = new TelvotecTourController(null))
            using (TelvotecTourController fromXml = new TelvotecTourController(null))
            {
                addStops(tour);

                fromJson.ParseJson(tour.Stringify());
                assertStops(fromJson);

                StringBuilder xml = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(xml))
                {
                    // The test writes the enclosing element itself around WriteXml's output, and
                    // MoveToContent places the reader on that element before ReadXml.
                    writer.WriteStartElement("TelvotecTourController");
                    tour.WriteXml(writer);
                    writer.WriteEndElement();
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(xml.ToString())))
                {
                    reader.MoveToContent();
                    fromXml.ReadXml(reader);
                }
                assertStops(fromXml);
            }
        }

        [Fact]
        public void RestoreTourDataUndoesEditsSinceTheLastSave()
        {
            using (TelvotecTourController tour = new TelvotecTourController(null))
            {
                addStops(tour);
                // Both edits, the removed first stop and the added Extra stop, must be undone so
                // the saved Gate and Pier rows come back in order.
                tour.RemoveTourTableRow(0);
                tour.AddTourTableRow(1, true, "Extra", 1f, 1, 1f, 1);
                tour.RestoreTourData();
                assertStops(tour);
            }
        }
    }
}
