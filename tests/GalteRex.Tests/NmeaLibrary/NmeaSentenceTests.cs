/*
 * Checks how NMEA 0183 text is read. Each test frames a sentence body with "$", "*" and a
 * checksum, parses the bytes with Nmea0183Protocol, and hands the result to the class for its
 * sentence identifier (GGA fix data, TTM target or OSD own ship), then checks the fields that
 * class read. The tests also check that decimals are read the same under a culture that writes a
 * decimal comma, and what the parser does when the checksum is missing or wrong or when fields are
 * missing.
 */
using System;
using System.Text;
using NmeaLibrary.Protocol;
using NmeaLibrary.Protocol.GPS;
using NmeaLibrary.Protocol.Radar;
using Xunit;

namespace GalteRex.Tests.NmeaLibrary
{
    public class NmeaSentenceTests
    {
        // The radar device reads each received line this way: the bytes become a sentence first,
        // then the sentence identifier picks the class that reads its fields.
        internal static Nmea0183Protocol Receive(string body, string checksum = null)
        {
            // ASCII turns each character into one byte, so the parser sees the same bytes the
            // checksum in Framed was computed over. The whole array goes in, from offset 0 to its
            // full length.
            byte[] data = Encoding.ASCII.GetBytes(Framed(body, checksum));
            return new Nmea0183Protocol(data, 0, data.Length);
        }

        /// <summary>The sentence as sent: "$", the body, "*" and its XOR checksum (or the one given).</summary>
        internal static string Framed(string body, string checksum = null)
        {
            // The XOR covers only the body, the characters between "$" and "*". For the body "AB",
            // 0x41 ^ 0x42 gives 0x03, which is written as "03".
            int sum = 0;
            foreach (char c in body) { sum ^= (byte)c; }
            // A checksum passed in replaces the computed one, so a test can send a sentence whose
            // sum does not match.
            return "$" + body + "*" + (checksum ?? sum.ToString("X2"));
        }

        [Fact]
        public void GpsFixDataIsReadFromGgaSentence()
        {
            Nmea0183Protocol sentence = Receive("GPGGA,123519.00,4807.038,S,01131.000,E,1,08,0.9,545.4,M,46.9,M,,");
            Assert.Equal(Nmea0183Protocol.TalkerIdentifierCodesType.GP, sentence.TalkerIdentifier);
            Assert.Equal(GlobalPositioningSystemFixData.SENTENCE_IDENTIFIER, sentence.SentenceIdentifier);

            GlobalPositioningSystemFixData fix = new GlobalPositioningSystemFixData(sentence);
            Assert.Equal(-4807.038, fix.Latitude, 3);
            Assert.Equal(1131.0, fix.Longitude, 3);
            Assert.Equal(GpsQualityIndicatorType.GpsFix, fix.GpsQualityIndicator);
            Assert.Equal(8, fix.NumberOfSatellites);
            Assert.Equal(545.4, fix.Altitude, 1);
            Assert.Equal(new TimeSpan(12, 35, 19), fix.UtcTime.TimeOfDay);
        }

        [Fact]
        public void GpsFixDataWithoutAFixHasEmptyFields()
        {
            // The talker here is II, not GP. Quality 0 gives Invalid, the empty position fields
            // leave Latitude at 0.0, and the time is still read.
            GlobalPositioningSystemFixData fix = new GlobalPositioningSystemFixData(Receive("IIGGA,101500.00,,,,,0,00,,,M,,M,,"));
            Assert.Equal(GpsQualityIndicatorType.Invalid, fix.GpsQualityIndicator);
            Assert.Equal(0.0, fix.Latitude);
            Assert.Equal(new TimeSpan(10, 15, 0), fix.UtcTime.TimeOfDay);
        }

        [Fact]
        public void GpsFixDataEndingInAStationIdIsRead()
        {
            // The last two fields are the age of the differential data and the station ID. The ID
            // stays a string, so its leading zeros survive.
            Nmea0183Protocol sentence = Receive("GPGGA,123519,4807.038,N,01131.000,E,2,08,0.9,545.4,M,46.9,M,1.2,0031");
            GlobalPositioningSystemFixData fix = new GlobalPositioningSystemFixData(sentence);
            Assert.Equal(4807.038, fix.Latitude, 3);
            Assert.Equal(1.2, fix.AgeOfDifferentialGpsData, 1);
            Assert.Equal("0031", fix.DifferentialReferenceStationID);
            // The time field without a fraction, and with one or three fractional digits.
            Assert.Equal(new TimeSpan(12, 35, 19), fix.UtcTime.TimeOfDay);
            // ".5" and ".500" both give 500 ms, so the digits after the point are read as a
            // fraction of a second, not as a count of milliseconds.
            Assert.Equal(new TimeSpan(0, 12, 35, 19, 500), new GlobalPositioningSystemFixData(Receive("GPGGA,123519.5,,,,,0,00,,,M,,M,,")).UtcTime.TimeOfDay);
            Assert.Equal(new TimeSpan(0, 12, 35, 19, 500), new GlobalPositioningSystemFixData(Receive("GPGGA,123519.500,,,,,0,00,,,M,,M,,")).UtcTime.TimeOfDay);
        }

        [Fact]
        public void TrackedTargetIsReadFromTtmSentence()
        {
            // Traced fields: 11 is the target number, BUOY the name, Q the status (Query), and R
            // marks a reference target.
            TrackedTargetMessageSentence target = new TrackedTargetMessageSentence(
                Receive("RATTM,11,0.5,273.5,T,5.2,90.0,T,0.3,1.5,N,BUOY,Q,R,123519.50,A"));
            Assert.Equal(11, target.TargetNumber);
            Assert.Equal("BUOY", target.TargetName);
            Assert.Equal(TargetStatusDataType.Query, target.TargetStatus);
            Assert.True(target.IsReferenceTarget);

            // The copy made through IRadarTargetData keeps the number and status of the original.
            IRadarTargetData copy = target.Clone();
            Assert.Equal(11, copy.TargetNumber);
            Assert.Equal(TargetStatusDataType.Query, copy.TargetStatus);
        }

        [Fact]
        public void DecimalPointIsReadTheSameUnderACommaCulture()
        {
            // The current culture is saved here so the finally block can restore it for later
            // tests on this thread. de-DE writes a decimal comma, so a culture-sensitive parse
            // would misread "45.5".
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                OwnShipDataSentence ownShip = new OwnShipDataSentence(Receive("RAOSD,045.5,A,090.5,B,12.5,B,,,N,"));
                Assert.Equal(45.5f, ownShip.Heading.Value);
                Assert.Equal(12.5f, ownShip.VesselSpeed.Value);
                TrackedTargetMessageSentence target = new TrackedTargetMessageSentence(
                    Receive("RATTM,11,0.5,273.5,T,5.2,90.0,T,0.3,1.5,N,BUOY,Q,R,123519.50,A"));
                Assert.Equal(273.5f, target.BearingFromOwnShip.Value);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MalformedSentencesAreHandledAsTheParserSays()
        {
            // No checksum at all: refused.
            byte[] data = Encoding.ASCII.GetBytes("$RATTM,11,0.5,273.5");
            // Without a "*" there is no checksum, and the constructor throws
            // DataMisalignedException.
            Assert.Throws<DataMisalignedException>(() => new Nmea0183Protocol(data, 0, data.Length));

            // A wrong checksum is only traced: the sentence is still read.
            Nmea0183Protocol wrongSum = Receive("GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,", "00");
            // Checksum holds the text as received ("00"), not the computed sum.
            Assert.Equal("00", wrongSum.Checksum);
            Assert.Equal(4807.038, new GlobalPositioningSystemFixData(wrongSum).Latitude, 3);

            // Too few fields leaves the defaults instead of throwing.
            TrackedTargetMessageSentence shortTarget = new TrackedTargetMessageSentence(Receive("RATTM,11,0.5,"));
            // With only two fields present, the number stays 0 and the status stays Lost, the
            // values the class has before any field is read.
            Assert.Equal(0, shortTarget.TargetNumber);
            Assert.Equal(TargetStatusDataType.Lost, shortTarget.TargetStatus);
        }
    }
}
