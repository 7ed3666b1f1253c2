/*
 * Runs a fixed round trip whenever an instance is constructed. An inline alert document is encoded
 * to bytes, parsed into an Alert through XmlSerializableBase.DeserializeObject, then written back
 * with XmlSerializer, and the timings and output text are traced. All the work happens in the
 * constructor, and exceptions inside its try block are traced rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;


namespace CommonLibrary.Protocol.XML.CAP
{
    [ComVisible(false)]
    public class AlertTest2
    {
        public AlertTest2()
        {
            // The literal is a complete alert document that also carries a Signature element in
            // another namespace after the info block, so the parse meets content outside the alert
            // namespace.
            string rss = @"<?xml version=""1.0"" encoding=""ISO-8859-1""?><alert xmlns=""urn:oasis:names:tc:emergency:cap:1.2""><identifier>USGS-earthquakes-pr14130002.357347.0.20140510T072744.086Z.0</identifier><sender>http://earthquake.usgs.gov/research/monitoring/anss/regions/pr/</sender><sent>2014-05-10T07:27:44+00:00</sent><status>Actual</status><msgType>Alert</msgType><scope>Public</scope><addresses>0</addresses><code>IPAWSv1.0</code><info><category>Geo</category><event>Earthquake</event><urgency>Past</urgency><severity>Unknown</severity><certainty>Likely</certainty><eventCode><valueName>SAME</valueName><value>EQW</value></eventCode><onset>2014-05-10T04:44:31+00:00</onset><expires>2014-05-17T07:27:44+00:00</expires><senderName>Puerto Rico Seismic Network</senderName><headline>EQ 1.5 Lluveras, PR - PRELIMINARY REPORT</headline><description>An earthquake with magnitude 1.5 occurred near Lluveras, PR at 04:44:31.40 UTC on May 10, 2014. (This event has been reviewed by a seismologist.)</description><instruction>None</instruction><web>http://earthquake.usgs.gov/earthquakes/eventpage/pr14130002</web><contact>http://earthquake.usgs.gov/research/monitoring/anss/regions/pr/</contact><parameter><valueName>EventTime</valueName><value>20140510T044431.400Z</value></parameter><parameter><valueName>EventIDKey</valueName><value>pr14130002</value></parameter><parameter><valueName>Version</valueName><value>0</value></parameter><parameter><valueName>Magnitude</valueName><value>1.5</value></parameter><parameter><valueName>Depth</valueName><value>12.0 km (7.5 miles)</value></parameter><parameter><valueName>HorizontalError</valueName><value>3.2 km</value></parameter><parameter><valueName>VerticalError</valueName><value>5.9 km</value></parameter><parameter><valueName>NumStations</valueName><value>3</value></parameter><parameter><valueName>NumPhases</valueName><value>6</value></parameter><parameter><valueName>MinDistance</valueName><value>19.2 km</value></parameter><parameter><valueName>RMSTimeError</valueName><value>0.23 seconds</value></parameter><parameter><valueName>AzimuthalGap</valueName><value>202 degrees</value></parameter><area><areaDesc>3 miles (5 km) NNW of Lluveras, PR; 4 miles (6 km) NE of Liborio Negr?n Torres, PR; 4 miles (6 km) E of Sabana Grande, PR; 20 miles (32 km) WNW of Ponce, PR; 58 miles (93 km) WSW of SAN JUAN, Puerto Rico</areaDesc><circle>18.083,-66.907 0.0</circle></area></info><Signature xmlns=""http://www.w3.org/2000/09/xmldsig#""><SignedInfo><CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments""/><SignatureMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#rsa-sha1""/><Reference URI=""""><Transforms><Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#enveloped-signature""/></Transforms><DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/><DigestValue>xawTFEMnZGUK6sPMTWA1uWcXSeI=</DigestValue></Reference></SignedInfo><SignatureValue>ul8c5qEo1aXDMrg9LZId/oqnAdu27gAKqes47Oi/W6ZLxeKwsD40kcZ3Qfj2lwxxxLdZzkiHIRY2kdmECLeLbbWRVc4td8ogJFkr4uljPMq8bk1MALXe9dbcGe3iZ9kCQnpNBRXbmlJTXba9pnNS9SqNj6JML1JpcOf5O3uXuHI7xajemXxAd6TNQxzDNpmk9IUWz1Lx1mHQBiAKNImPYThVtGlRs0rA8YkWuYqhd9xBhhvPfSzXIvhYtJVOEixhkTVYfDhToNwZymm9UgJb5tFqw1gLFk0A9EZGbO7SK6gu0xBnb0yr8/RNPQBjJxNwWARacpGEhQx3u+LFTtFmoA==</SignatureValue><KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature></alert>";
            try
            {
                Type t = typeof(Alert);
                // This UTF-8 encoding is used both to turn the string into input bytes (GetBytes
                // adds no byte-order mark) and as the writer's output encoding, which does write
                // one.
                Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                MemoryStream ms = new MemoryStream(encoding.GetBytes(rss));

                Stopwatch stopWatch = new Stopwatch();
                // The stopwatch starts before the reader is created, so the deserialize time
                // includes reader setup and MoveToContent.
                stopWatch.Start();
                Alert alert = null;
                using (XmlReader reader = XmlReader.Create(ms))
                {
                    // MoveToContent skips the XML declaration and positions the reader on the root
                    // element before DeserializeObject reads from it.
                    reader.MoveToContent();
                    // The result is cast with as, so a non-Alert result leaves alert null, and the
                    // NameSpace access below then throws into the catch.
                    alert = XmlSerializableBase.DeserializeObject(reader, t) as Alert;
                }

                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"Alert deserialize: {stopWatch.ElapsedMilliseconds}");

                MemoryStream op_ms = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = encoding;
                settings.ConformanceLevel = ConformanceLevel.Document;

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Binds the empty prefix to the alert's namespace so the re-serialized root
                // carries a default xmlns.
                ns.Add("", alert.NameSpace);
                using (XmlWriter writer = XmlWriter.Create(op_ms, settings))
                {
                    stopWatch.Restart();
                    // The serializer is built after Restart, so the reported serialize time
                    // includes its construction as well as the write and the flush on dispose.
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(t);
                    serializer.Serialize(writer, alert, ns);
                }
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"Alert serialize: {stopWatch.ElapsedMilliseconds}");
                // Decoding with Encoding.UTF8 matches the writer's encoding; Substring(1) removes
                // the leading byte-order-mark character.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, $"{Encoding.UTF8.GetString(op_ms.ToArray()).Substring(1)}");
            }
            catch(Exception e)
            {
                // The exception is traced at Error level and swallowed, so a failed parse or write
                // still leaves the object constructed, with nothing reported to the caller.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, $"{e}");
            }
        }
    }
}
