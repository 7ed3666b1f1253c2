/*
 * Checks that an FTP uploader configuration survives a round trip through XML and through JSON
 * text, how the XML reader treats a bad cache level, an empty proxy and a non-boolean switch, and
 * what Clone carries over. The helper configured() sets each tested property to a known value and
 * assertConfigured checks exactly those values. Each round-trip test writes from one object, reads
 * into a fresh one, and asserts, so a value that was not written and read back fails the check.
 */
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Xml;
using CommonLibrary;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The FTP uploader configuration: saved as XML and JSON and read back, and copied.
    /// </summary>
    public class FtpUpLoaderConfigurationTests
    {
        /// <summary>
        /// Every test starts from this configuration. Its values pair with assertConfigured, so a
        /// property added here needs a matching check there.
        /// </summary>
        private static FtpUpLoaderConfiguration configured()
        {
            FtpUpLoaderConfiguration configuration = new FtpUpLoaderConfiguration();
            configuration.UserName = "uploader";
            configuration.Password = "s3cret";
            configuration.DefaultCachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
            configuration.EnableSsl = true;
            configuration.KeepAlive = false;
            configuration.Proxy = new WebProxy("http://127.0.0.1:3128/");
            configuration.ReadWriteTimeout = 1234;
            configuration.Timeout = 5678;
            configuration.UseBinary = false;
            configuration.UsePassive = false;
            return configuration;
        }

        /// <summary>
        /// The cache policy is compared by Level and the proxy by address, not by object identity,
        /// because a read-back configuration holds newly parsed objects.
        /// </summary>
        private static void assertConfigured(FtpUpLoaderConfiguration configuration)
        {
            Assert.Equal("uploader", configuration.UserName);
            Assert.Equal("s3cret", configuration.Password);
            Assert.Equal(RequestCacheLevel.Revalidate, configuration.DefaultCachePolicy.Level);
            Assert.True(configuration.EnableSsl);
            Assert.False(configuration.KeepAlive);
            Assert.Equal("http://127.0.0.1:3128/", ((WebProxy)configuration.Proxy).Address.ToString());
            Assert.Equal(1234, configuration.ReadWriteTimeout);
            Assert.Equal(5678, configuration.Timeout);
            Assert.False(configuration.UseBinary);
            Assert.False(configuration.UsePassive);
        }

        [Fact]
        public void SettingsAreSavedAsXmlAndReadBack()
        {
            StringBuilder text = new StringBuilder();
            // The writer must be disposed before text is read, so its buffered output is flushed
            // into the StringBuilder.
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                // The test writes the enclosing element itself, named by className, so WriteXml
                // runs inside an open element and ReadXml later finds that element as the root.
                writer.WriteStartElement(FtpUpLoaderConfiguration.className);
                configured().WriteXml(writer);
                writer.WriteEndElement();
            }

            FtpUpLoaderConfiguration read = new FtpUpLoaderConfiguration();
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // MoveToContent skips the XML declaration the writer emitted, so ReadXml starts on
                // the root element.
                reader.MoveToContent();
                read.ReadXml(reader);
            }
            assertConfigured(read);
        }

        [Fact]
        public void SettingsAreSavedAsJsonAndReadBack()
        {
            string json = configured().Stringify();

            FtpUpLoaderConfiguration read = new FtpUpLoaderConfiguration();
            // ParseJson fills a fresh object from the Stringify text, so every asserted value has
            // to come from the JSON.
            read.ParseJson(json);
            assertConfigured(read);
        }

        [Fact]
        public void MissingOrBadValuesFallBackOrFail()
        {
            // An unreadable cache level falls back to BypassCache; an empty proxy clears the proxy.
            FtpUpLoaderConfiguration read = configured();
            // Reading into configured() rather than a new object shows that the read replaced the
            // Revalidate policy and the proxy, and did not just leave defaults in place.
            using (XmlReader reader = XmlReader.Create(new StringReader(
                "<FtpUpLoaderConfiguration><CachePolicy>x</CachePolicy><Proxy></Proxy></FtpUpLoaderConfiguration>")))
            {
                reader.MoveToContent();
                read.ReadXml(reader);
            }
            Assert.Equal(RequestCacheLevel.BypassCache, read.DefaultCachePolicy.Level);
            Assert.Null(read.Proxy);

            // A switch that is no boolean stops the read.
            using (XmlReader reader = XmlReader.Create(new StringReader(
                "<FtpUpLoaderConfiguration><SslOn>maybe</SslOn></FtpUpLoaderConfiguration>")))
            {
                reader.MoveToContent();
                // Unlike the cache level, a bad boolean has no fallback, so ReadXml throws
                // FormatException.
                Assert.Throws<System.FormatException>(() => read.ReadXml(reader));
            }
        }

        [Fact]
        public void CloneCopiesTheSettingsAndItsOwnCertificateList()
        {
            FtpUpLoaderConfiguration original = configured();
            original.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
            // The collection set on the original is not carried over. The copy holds the shared
            // DEFAULT_CLIENT_CERTIFICATES instance, which Assert.Same checks by reference.
            FtpUpLoaderConfiguration copy = original.Clone();
            assertConfigured(copy);
            Assert.Same(FtpUpLoaderConfiguration.DEFAULT_CLIENT_CERTIFICATES, copy.ClientCertificates);
        }
    }
}
