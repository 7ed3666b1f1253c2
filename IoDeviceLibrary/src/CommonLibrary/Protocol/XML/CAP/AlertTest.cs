/*
 * Fetches a CAP alert from a syndication link or takes one from a string, deserializes it into an
 * Alert with XmlSerializer, serializes it straight back, and writes the timings and the XML text
 * to the trace. The two link methods first copy the whole HTTP response into a MemoryStream so the
 * same bytes can be traced, rewound and parsed more than once. One Stopwatch per call is restarted
 * before serialization, so deserialize and serialize times are reported separately. Failures are
 * traced and then rethrown to the caller.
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
    public class AlertTest
    {
        public AlertTest()
        {
        }

        /// <summary>
        /// Downloads the document at link.Uri, parses it as an Alert with one retry, re-serializes
        /// it and traces the result; a null link throws on link.Uri before any request is made.
        /// </summary>
        public static void TestLink(SyndicationLink link)
        {
            Debugging.TRACE_EVENT(TraceEventType.Start, 256, $": GetResponseStream: {link.Uri}");

            System.Net.WebRequest request = System.Net.WebRequest.Create(link.Uri);

            // The request is synchronous, and a transport or HTTP error status from GetResponse
            // propagates uncaught, because it happens before any try block.
            Stream stream = request.GetResponse().GetResponseStream();
            Debugging.TRACE_EVENT(TraceEventType.Stop, 512, $": GetResponseStream: {link.Uri}");

            // Copies the response in 256-byte chunks until Read returns 0; for a 600-byte body the
            // reads return 256, 256, 88 and then 0.
            byte[] buffer = new byte[256];
            MemoryStream ms = new MemoryStream();
            int read = stream.Read(buffer, 0, 256);
            while (read > 0)
            {
                ms.Write(buffer, 0, read);
                read = stream.Read(buffer, 0, 256);
            }

            // The writes left Position at the end, so without rewinding the XmlReader would see no
            // input.
            ms.Position = 0;
            stream.Close();
            stream = null;

            // XmlReader.Create over a Stream does not close that stream when the reader closes
            // (CloseInput defaults to false), which lets the retry and the finally block keep
            // using ms.
            XmlReader xmlDocReader = XmlReader.Create(ms);
            Stopwatch stopWatch = new Stopwatch();
            XmlSerializer serializer = null;
            Alert alert = null;
            Type t = null;
            string data_type = "CAP 1.1 Alert";
            t = typeof(Alert);

            // ToArray copies the whole buffer regardless of Position, so tracing the raw text does
            // not disturb the reader.
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, $": {Encoding.UTF8.GetString(ms.ToArray())}");

            try
            {
                serializer = new XmlSerializer(t);
                stopWatch.Start();
                alert = serializer.Deserialize(xmlDocReader) as Alert;
                long time = stopWatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"{data_type} deserialize: {time}");
            }
            catch (Exception ex)
            {
                // The first failure is only traced: the reader is closed, the buffer is rewound to
                // 0, and a fresh reader and serializer parse the same bytes again, with data_type
                // switched so later timings carry the other label. A second failure is traced and
                // rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, $": failed to deserialize CAP 1.2 alert message. Try CAP 1.1 alert. Exception: {ex}");
                try
                {
                    if (xmlDocReader != null)
                        xmlDocReader.Close();

                    ms.Position = 0;
                    xmlDocReader = XmlReader.Create(ms);
                    data_type = "CAP 1.2 Alert";
                    t = typeof(Alert);
                    serializer = new XmlSerializer(t);
                    // Restart zeroes the watch, so the reported time covers only this second
                    // attempt.
                    stopWatch.Restart();
                    alert = serializer.Deserialize(xmlDocReader) as Alert;
                    long time = stopWatch.ElapsedMilliseconds;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"{data_type} deserialize: {time}");
                }
                catch (Exception ex_)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, $": failed to deserialize CAP alert message. Abort. Exception: {ex_}");
                    throw ex_;
                }
            }

            try
            {
                // Maps the empty prefix to the alert's own namespace, so the output root is
                // written with a default xmlns instead of a generated prefix.
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", alert.NameSpace);
                MemoryStream outpus_ms = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.ConformanceLevel = ConformanceLevel.Document;
                using (XmlWriter writer = XmlWriter.Create(outpus_ms, settings))
                {
                    stopWatch.Restart();
                    serializer.Serialize(writer, alert, ns);
                }
                // The elapsed time is read after the using block, so it includes the writer's
                // flush on dispose.
                long time = stopWatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"{data_type} serialize: {time}");
                // Encoding.UTF8 makes the writer emit a byte-order mark, which GetString decodes
                // as a leading U+FEFF character; Substring(1) drops it before tracing.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, $"{Encoding.UTF8.GetString(outpus_ms.ToArray()).Substring(1)}");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, $": failed to serialize CAP alert message. Exception: {ex}");
                throw ex;
            }
            finally
            {
                // Runs whether serialization succeeds or rethrows, closing the reader and the
                // downloaded buffer.
                if (xmlDocReader != null)
                    xmlDocReader.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Performs the same download-and-round-trip as TestLink, but with no retry: it first peeks
        /// at the root element's namespace, and any deserialize failure is traced and rethrown at
        /// once.
        /// </summary>
        public static void TestLink_xmlReader(SyndicationLink link)
        {
            System.Net.WebRequest request = System.Net.WebRequest.Create(link.Uri);

            Stream stream = request.GetResponse().GetResponseStream();

            // The full response is buffered because the peek and the real parse each need to start
            // from byte 0.
            byte[] buffer = new byte[256];
            MemoryStream ms = new MemoryStream();
            int read = stream.Read(buffer, 0, 256);
            while (read > 0)
            {
                ms.Write(buffer, 0, read);
                read = stream.Read(buffer, 0, 256);
            }

            ms.Position = 0;
            stream.Close();
            stream = null;

            XmlReader r = XmlReader.Create(ms);
            Stopwatch stopWatch = new Stopwatch();
            XmlSerializer serializer = null;
            Alert alert = null;
            Type t = typeof(Alert);
            string data_type = string.Empty;
            string alert_ns = string.Empty;

            // Read may stop on the XML declaration; IsStartElement then calls MoveToContent,
            // skipping the declaration, comments and whitespace, so the check sees the root
            // element. alert_ns stays empty when the root's local name is not alert.
            r.Read();
            if(r.IsStartElement() && r.LocalName == "alert")
            {
                alert_ns = r.NamespaceURI;
            }
            // The peek consumed part of the stream, so the buffer is rewound and a new reader is
            // created; closing the old reader leaves ms open.
            ms.Position = 0;
            r.Close();
            r = XmlReader.Create(ms);
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, $": {Encoding.UTF8.GetString(ms.ToArray())}");

            try
            {
                serializer = new XmlSerializer(t);
                stopWatch.Start();
                alert = serializer.Deserialize(r) as Alert;

                long time = stopWatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"CAP 1.2 Alert deserialize: {time}");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, $": failed to deserialize CAP 1.2 alert message. Try CAP 1.1 alert. Exception: {ex}");
                throw ex;
            }

            try
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Binds the default namespace to alert.NameSpace for output, as TestLink does.
                ns.Add("", alert.NameSpace);
                MemoryStream outpus_ms = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.ConformanceLevel = ConformanceLevel.Document;
                using (XmlWriter writer = XmlWriter.Create(outpus_ms, settings))
                {
                    stopWatch.Restart();
                    serializer.Serialize(writer, alert, ns);
                }
                long time = stopWatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"Alert serialize: {time}");
                // Substring(1) strips the leading byte-order-mark character that the UTF-8 writer
                // emitted.
                Debugging.TRACE_EVENT(TraceEventType.Information, 16, $"{Encoding.UTF8.GetString(outpus_ms.ToArray()).Substring(1)}");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, $": failed to serialize alert message. Exception: {ex}");
                throw ex;
            }
            finally
            {
                if (r != null)
                    r.Close();
                if (ms != null)
                    ms.Close();
            }
        }

        /// <summary>
        /// Round-trips an alert supplied as text. A StringReader feeds characters directly, so no
        /// encoding detection or byte buffer is involved. Any failure in either direction is traced
        /// at Error level and rethrown.
        /// </summary>
        public static void TestString(string data)
        {
            Type t = typeof(Alert);
            try
            {
                XmlSerializer serializer = new XmlSerializer(t);
                StringReader reader = new StringReader(data);
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                Alert alert = serializer.Deserialize(reader) as Alert;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"Alert deserialize: {stopWatch.ElapsedMilliseconds}");

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                ns.Add("", alert.NameSpace);
                MemoryStream ms = new MemoryStream();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.ConformanceLevel = ConformanceLevel.Document;
                // The serialize time is read after dispose, so it includes the writer's flush.
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    stopWatch.Restart();
                    serializer.Serialize(writer, alert, ns);
                }
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, $"Alert serialize: {stopWatch.ElapsedMilliseconds}");
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, $"{Encoding.UTF8.GetString(ms.ToArray()).Substring(1)}");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, $"{ex}");
                throw ex;
            }
        }
    }
}
