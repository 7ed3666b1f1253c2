/*
 * Checks the CAP alert model and its XML signature parts on one fixed signed alert held as a
 * string. The alert is parsed from XML, written back with ToString and parsed again, and both
 * readings must hold the same content. Parts of the alert (signature, signed info, area, circle)
 * are written with Stringify, read back with ParseJson and compared with Equals. The signature
 * values are carried through as plain text; nothing here verifies them. The last test checks
 * IsSimilar and GetDifferences, where fields left unset on the pattern take no part.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML.CAP;
using CommonLibrary.Protocol.XML.Security;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// CAP 1.1 alerts (the namespace the alert is written in) with an enveloped XML signature: read an alert, write it and read it back;
    /// an alert's circle in its JSON form.
    /// </summary>
    public class CapAlertTests
    {
        /// <summary>
        /// One info block with two parameters, and one area with four polygon points, a circle and
        /// two SAME geocodes, plus an enveloped signature. Later tests cut and splice this text by
        /// its element tags, so their spelling matters.
        /// </summary>
        private const string SignedAlert =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.1\">" +
            "<identifier>TEST-2026-0001</identifier><sender>ops@example.org</sender><sent>2026-12-13T07:27:44+00:00</sent>" +
            "<status>Actual</status><msgType>Alert</msgType><scope>Public</scope><code>IPAWSv1.0</code>" +
            "<info><category>Met</category><event>Tornado Warning</event><urgency>Immediate</urgency><severity>Extreme</severity><certainty>Observed</certainty>" +
            "<eventCode><valueName>SAME</valueName><value>TOR</value></eventCode>" +
            "<headline>Tornado warning</headline>" +
            "<parameter><valueName>PlayAudioRemote</valueName><value>siren.wav</value></parameter>" +
            "<parameter><valueName>EAS-ORG</valueName><value>WXR</value></parameter>" +
            "<area><areaDesc>North county</areaDesc>" +
            "<polygon>38.47,-120.14 38.34,-119.95 38.52,-119.74 38.47,-120.14</polygon>" +
            "<circle>38.47,-120.14 3500</circle>" +
            "<geocode><valueName>SAME</valueName><value>006109</value></geocode>" +
            "<geocode><valueName>SAME</valueName><value>006009</value></geocode>" +
            "</area></info>" +
            "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo>" +
            "<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments\"/>" +
            "<SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>" +
            "<Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/></Transforms>" +
            "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>xawTFEMnZGUK6sPMTWA1uWcXSeI=</DigestValue></Reference>" +
            "</SignedInfo><SignatureValue>ul8c5qEo1aXDMrg9LZId</SignatureValue>" +
            "<KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGe</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo>" +
            "</Signature></alert>";

        [Fact]
        public void SignedAlertIsReadWrittenAndReadBack()
        {
            // The constructor parses the XML text; ToString writes it again.
            Alert alert = new Alert(SignedAlert);
            assertContent(alert);

            string written = alert.ToString();
            // The polygon and the key value must come out as the same text they went in as.
            Assert.Contains("<polygon>38.47,-120.14 38.34,-119.95 38.52,-119.74 38.47,-120.14</polygon>", written);
            Assert.Contains("<KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGe</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue>", written);

            Alert again = new Alert(written);
            assertContent(again);
            // IsSimilar and an empty GetDifferences both confirm that the written and reread alert
            // matches the original.
            Assert.True(alert.IsSimilar(again));
            Assert.Equal(string.Empty, alert.GetDifferences(again));
        }

        private static void assertContent(Alert alert)
        {
            // Shared by both readings, so every assertion here must hold before and after the
            // write.
            Assert.Equal("urn:oasis:names:tc:emergency:cap:1.1", alert.NameSpace);
            Assert.Equal("TEST-2026-0001", alert.Identifier);
            Info info = Assert.Single(alert.Info);
            EventCode eventCode = Assert.Single(info.EventCode);
            Assert.Equal("SAME", eventCode.ValueName);
            Assert.Equal("TOR", eventCode.Value);
            Assert.Equal(new[] { "PlayAudioRemote", "EAS-ORG" }, info.Parameter.Select(p => p.ValueName));
            Assert.Equal("siren.wav", info.Parameter[0].Value);
            Area area = Assert.Single(info.Area);
            Assert.Equal(4, area.Polygon.Points.Count);
            // Points[1] is the second pair "38.34,-119.95", and Y holds its second number.
            Assert.Equal(-119.95, area.Polygon.Points[1].Y);
            // In "38.47,-120.14 3500" the number after the space is the radius.
            Assert.Equal(3500, area.Circle.Radius);
            Assert.Equal(new[] { "006109", "006009" }, area.Geocode.Select(g => g.Value));

            var reference = Assert.Single(alert.Signature.SignedInfo.Reference);
            // An empty URI refers to the whole document, which the enveloped-signature transform
            // goes with.
            Assert.Equal(string.Empty, reference.URI);
            Assert.Equal("http://www.w3.org/2000/09/xmldsig#enveloped-signature", Assert.Single(reference.Transforms).Attribute);
            Assert.Equal("http://www.w3.org/2000/09/xmldsig#sha1", reference.DigestMethod.Attribute);
            Assert.Equal("xawTFEMnZGUK6sPMTWA1uWcXSeI=", reference.DigestValue);
            Assert.Equal("ul8c5qEo1aXDMrg9LZId", alert.Signature.SignatureValue);
            Assert.Equal("AQAB", alert.Signature.KeyInfo.KeyValue.RSAKeyValue.Exponent);
        }

        [Fact]
        public void AlertCutShortIsRefused()
        {
            // Cutting the text just before "</area>" leaves elements unclosed, so reading throws
            // XmlException rather than returning a partial alert.
            Assert.Throws<XmlException>(() => new Alert(SignedAlert.Substring(0, SignedAlert.IndexOf("</area>"))));
        }

        [Fact]
        public void SignatureWithTwoObjectsIsSavedAsJsonAndReadBack()
        {
            // Inserting two Object elements after KeyInfo checks that a list of objects survives
            // the JSON round trip in order.
            Signature signature = new Alert(SignedAlert.Replace("</KeyInfo>", "</KeyInfo><Object>first</Object><Object>second</Object>")).Signature;
            Signature copy = new Signature();
            copy.ParseJson(signature.Stringify());
            Assert.Equal(new[] { "first", "second" }, copy.Object);
            Assert.True(copy.Equals(signature));
        }

        [Fact]
        public void SignedInfoWithTwoReferencesIsSavedAsJsonAndReadBack()
        {
            // Copies the Reference element, from "<Reference " up to "</SignedInfo>", so a second
            // reference with URI "#second" can be appended.
            string reference = SignedAlert.Substring(SignedAlert.IndexOf("<Reference "), SignedAlert.IndexOf("</SignedInfo>") - SignedAlert.IndexOf("<Reference "));
            SignedInfo signedInfo = new Alert(SignedAlert.Replace("</SignedInfo>", reference.Replace("URI=\"\"", "URI=\"#second\"") + "</SignedInfo>")).Signature.SignedInfo;
            SignedInfo copy = new SignedInfo();
            copy.ParseJson(signedInfo.Stringify());
            // The references keep their order, with the original empty URI first.
            Assert.Equal(new[] { "", "#second" }, copy.Reference.Select(r => r.URI));
            Assert.True(copy.Equals(signedInfo));
        }

        [Fact]
        public void CircleIsWrittenAndReadAsJson()
        {
            Circle circle = new Circle();
            // In JSON the circle is a single string "lat,lon radius", so "38.5,-120.25 3500" gives
            // centre (38.5, -120.25) and radius 3500.
            circle.ParseJson("{\"Circle\":{\"circle\":\"38.5,-120.25 3500\"}}");
            Assert.Equal(new PointD(38.5, -120.25), circle.Center);
            Assert.Equal(3500, circle.Radius);

            // Decodes the Stringify output by hand and reads its inner table with FromHashtable, a
            // second path into the same fields besides ParseJson.
            Hashtable stringified = (Hashtable)Json.JsonDecode(circle.Stringify());
            Circle copy = new Circle();
            copy.FromHashtable((Hashtable)stringified["Circle"]);
            Assert.True(copy.Equals(circle));
        }

        [Fact]
        public void CircleWithAWholeNumberCoordinateIsReadAndWrittenUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture uses a comma as the decimal separator, the same character that
                // splits latitude from longitude. "38,-120.25" must still give 38 and -120.25, and
                // writing must read back equal.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Circle circle = new Circle();
                circle.ParseJson("{\"Circle\":{\"circle\":\"38,-120.25 3500\"}}");
                Assert.Equal(new PointD(38, -120.25), circle.Center);

                Circle copy = new Circle();
                copy.ParseJson(circle.Stringify());
                Assert.True(copy.Equals(circle));
            }
            finally
            {
                // Culture is set per thread, so it is put back in finally for later tests on the
                // same thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AreaGeocodesAreSavedAsJsonAndReadBack()
        {
            Area area = new Alert(SignedAlert).Info[0].Area[0];
            Area copy = new Area();
            copy.ParseJson(area.Stringify());
            // Both SAME geocodes survive the JSON round trip, in order.
            Assert.Equal(new[] { "006109", "006009" }, copy.Geocode.Select(g => g.Value));
        }

        [Fact]
        public void SimilarityTreatsUnsetFieldsAsWildcardsAndNamesTheDifferences()
        {
            Alert alert = new Alert(SignedAlert);
            // Only Event and EventCode are set on this pattern; its other fields stay unset and
            // match anything.
            Info pattern = new Info();
            pattern.Event = "Tornado Warning";
            pattern.EventCode = new[] { new EventCode { ValueName = "SAME", Value = "TOR" } };
            Assert.True(pattern.IsSimilar(alert.Info[0]));

            pattern.EventCode = new[] { new EventCode { ValueName = "SAME", Value = "EQW" } };
            Assert.False(pattern.IsSimilar(alert.Info[0]));
            // The difference names only the field that differs, as "EventCode:Value".
            Assert.Equal("EventCode:Value", pattern.GetDifferences(alert.Info[0]));

            Area area = new Area();
            area.Geocode = new[] { new Geocode { ValueName = "SAME", Value = "006003" } };
            Assert.False(area.IsSimilar(alert.Info[0].Area[0]));
            // The difference text lists the pattern's geocode, a semicolon, then the candidate's
            // two geocodes joined by a comma.
            Assert.Equal("Geocode(006003;006109,006009)", area.GetDifferences(alert.Info[0].Area[0]));
        }
    }
}
