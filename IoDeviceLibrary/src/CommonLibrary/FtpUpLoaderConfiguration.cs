using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography.X509Certificates;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary
{
    /// <summary>
    /// Interface that describes an FTP configuration
    /// </summary>
    public interface IFtpUpLoaderConfiguration : IJsonSerializable<FtpUpLoaderConfiguration>
    {
        /// <summary>
        /// User name to use for authentication. Default is an empty string.
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password to use to authenticate the FTP request. Default is an empty string.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an SSL connection is required. Default is false.
        /// </summary>
        bool EnableSsl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control connection to the FTP server is kept open after 
        /// the request completes. Default is true.
        /// </summary>
        bool KeepAlive { get; set; }

        /// <summary>
        /// Gets or sets the proxy Web connectivity information for this client. Default is null.
        /// </summary>
        IWebProxy Proxy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use binary mode or ASCII for file transfers. Default is true.
        /// </summary>
        bool UseBinary { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use an active or passive connection. Default is true.
        /// </summary>
        bool UsePassive { get; set; }

        /// <summary>
        /// Gets or sets how long to wait before giving up on the response.  Default is 100 seconds.
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// Gets or sets how long to wait before giving up on reading or writing.  Default is 300 seconds.
        /// </summary>
        int ReadWriteTimeout { get; set; }

        /// <summary>
        /// Deep copy constructor
        /// </summary>
        /// <returns></returns>
        FtpUpLoaderConfiguration Clone();
    }

    /// <summary>
    /// Class to hold all FTP configuration information
    /// </summary>
    [ComVisible(false)]
    public class FtpUpLoaderConfiguration : JsonSerializableBase, IFtpUpLoaderConfiguration
    {
        public const string className = "FtpUpLoaderConfiguration";

        /// <summary>
        /// Default User name to use for authentication
        /// </summary>
        public const string DEFAULT_USERNAME = "";

        /// <summary>
        /// Default Password to use to authenticate the FTP request
        /// </summary>
        public const string DEFAULT_PASSWORD = "";

        /// <summary>
        /// Default Requested caching policy for FtpWebRequest
        /// </summary>
        public const RequestCacheLevel DEFAULT_CACHE_POLICY = RequestCacheLevel.BypassCache;

        /// <summary>
        /// SSL or no SSL
        /// </summary>
        public const bool DEFAULT_ENABLE_SSL = false;

        /// <summary>
        /// Default keep alive option
        /// </summary>
        public const bool DEFAULT_KEEP_ALIVE = true;

        /// <summary>
        /// Default proxy to use 
        /// </summary>
        public const IWebProxy DEFAULT_PROXY = null;

        /// <summary>
        /// Default read or write action timeout
        /// </summary>
        public const int DEFAULT_READ_WRITE_TIMEOUT = 300000;    // msec

        /// <summary>
        /// Default response timeout
        /// </summary>
        public const int DEFAULT_TIMEOUT = 100000;  // msec

        /// <summary>
        /// Default transfer mode
        /// </summary>
        public const bool DEFAULT_USE_BINARY = true;

        /// <summary>
        /// Passive or active connection
        /// </summary>
        public const bool DEFAULT_USE_PASSIVE = true;

        /// <summary>
        /// XML element name identifying the User Name
        /// </summary>
        public const string XML_UserName = "UserName";

        /// <summary>
        /// XML element name identifying the password that is be used to authenticate the FTP request
        /// </summary>
        public const string XML_Password = "Password";

        /// <summary>
        /// XML element name identifying the requested caching policy for FtpWebRequest
        /// </summary>
        public const string XML_DefaultCachePolicy = "CachePolicy";

        /// <summary>
        /// XML element name identifying the client certificates
        /// </summary>
        public const string XML_ClientCertificates = "ClientCertificates";

        /// <summary>
        /// XML element name identifying if ssl is on
        /// </summary>
        public const string XML_EnableSsl = "SslOn";

        /// <summary>
        /// XML element name identifying if keep alive is on
        /// </summary>
        public const string XML_KeepAlive = "KeepAliveOn";

        /// <summary>
        /// XML element name identifying the proxy to use
        /// </summary>
        public const string XML_Proxy = "Proxy";

        /// <summary>
        /// XML element name identifying the read/write timeout
        /// </summary>
        public const string XML_ReadWriteTimeout = "RwTimeout";

        /// <summary>
        /// XML element name identifying the response timeout
        /// </summary>
        public const string XML_Timeout = "Timeout";

        /// <summary>
        /// XML element name identifying if use binary is on
        /// </summary>
        public const string XML_UseBinary = "BinaryOn";

        /// <summary>
        /// XML element name identifying if use passive is on
        /// </summary>
        public const string XML_UsePassive = "PassiveOn";

        /// <summary>
        /// User name to use for authentication
        /// </summary>
        [XmlElement(XML_UserName, IsNullable = false)]
        public string UserName { get; set; }

        /// <summary>
        /// Password to use to authenticate the FTP request
        /// </summary>
        [XmlElement(XML_Password, IsNullable = false)]
        public string Password { get; set; }

        /// <summary>
        /// Requested caching policy for FtpWebRequest
        /// </summary>
        [XmlElement(XML_DefaultCachePolicy, IsNullable = false)]
        public RequestCachePolicy DefaultCachePolicy { get; set; }

        /// <summary>
        /// Client certificates
        /// </summary>
        [XmlElement(XML_ClientCertificates, IsNullable = false)]
        public X509CertificateCollection ClientCertificates { get; set; }

        /// <summary>
        /// SSL or no SSL 
        /// </summary>
        [XmlElement(XML_EnableSsl, IsNullable = false)]
        public bool EnableSsl { get; set; }

        /// <summary>
        /// Keep alive option
        /// </summary>
        [XmlElement(XML_KeepAlive, IsNullable = false)]
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Proxy to use 
        /// </summary>
        [XmlElement(XML_Proxy, IsNullable = false)]
        public IWebProxy Proxy { get; set; }

        /// <summary>
        /// Read or write action timeout
        /// </summary>
        [XmlElement(XML_ReadWriteTimeout, IsNullable = false)]
        public int ReadWriteTimeout { get; set; }

        /// <summary>
        /// Response timeout
        /// </summary>
        [XmlElement(XML_Timeout, IsNullable = false)]
        public int Timeout { get; set; }

        /// <summary>
        /// Transfer mode
        /// </summary>
        [XmlElement(XML_UseBinary, IsNullable = false)]
        public bool UseBinary { get; set; }

        /// <summary>
        /// Passive or active connection
        /// </summary>
        [XmlElement(XML_UsePassive, IsNullable = false)]
        public bool UsePassive { get; set; }

        public static X509CertificateCollection DEFAULT_CLIENT_CERTIFICATES = new X509CertificateCollection();

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public FtpUpLoaderConfiguration()
        {
            string name = "::FtpUpLoaderConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Names the element at which reading of this object stops, so it must stay equal to
            // className.
            ReadXmlEndElementName = FtpUpLoaderConfiguration.className;
            UserName = DEFAULT_USERNAME;
            Password = DEFAULT_PASSWORD;
            DefaultCachePolicy = new RequestCachePolicy(DEFAULT_CACHE_POLICY);
            // Every default-constructed instance shares this one static collection; adding a
            // certificate to it affects all instances still holding the default.
            ClientCertificates = DEFAULT_CLIENT_CERTIFICATES;
            EnableSsl = DEFAULT_ENABLE_SSL;
            KeepAlive = DEFAULT_KEEP_ALIVE;
            Proxy = DEFAULT_PROXY;
            ReadWriteTimeout = DEFAULT_READ_WRITE_TIMEOUT;
            Timeout = DEFAULT_TIMEOUT;
            UseBinary = DEFAULT_USE_BINARY;
            UsePassive = DEFAULT_USE_PASSIVE;
        }

        /// <summary>
        /// Overridden member function to create a deep copy of the class
        /// </summary>
        /// <returns>Returns a deep copy of the class</returns>
        public FtpUpLoaderConfiguration Clone()
        {
            string name = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Creates the runtime type rather than this base type, so derived configurations clone
            // as themselves; the type needs a public parameterless constructor.
            FtpUpLoaderConfiguration clone = (FtpUpLoaderConfiguration)System.Activator.CreateInstance(this.GetType());
            clone.UserName = this.UserName;
            clone.Password = this.Password;
            // The cache policy and proxy are shared by reference with the original, not copied.
            clone.DefaultCachePolicy = this.DefaultCachePolicy;
            // An empty or null collection is not copied, so the clone keeps its constructor
            // default, the shared static collection.
            if (ClientCertificates != null && ClientCertificates.Count > 0)
            {
                clone.ClientCertificates = new X509CertificateCollection();
                foreach (var cert in ClientCertificates)
                {
                    clone.ClientCertificates.Add(cert);
                }
            }
            clone.EnableSsl = this.EnableSsl;
            clone.KeepAlive = this.KeepAlive;
            clone.Proxy = this.Proxy;
            clone.ReadWriteTimeout = this.ReadWriteTimeout;
            clone.Timeout = this.Timeout;
            clone.UseBinary = this.UseBinary;
            clone.UsePassive = this.UsePassive;
            return clone;
        }

        /// <summary>
        /// Overridden member function to print out the contents of the class
        /// </summary>
        /// <returns>String containing the contents of the class</returns>
        public override string ToString()
        {
            string name = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            string clientCerts = string.Empty;
            if (ClientCertificates != null && ClientCertificates.Count > 0)
            {
                foreach (var cert in ClientCertificates)
                {
                    clientCerts += cert.Subject.ToString() + ",";
                }
                // Drops the trailing separator, e.g. "CN=a,CN=b," becomes "CN=a,CN=b".
                clientCerts = clientCerts.Substring(0, clientCerts.Length - 1);
            }
            else
            {
                clientCerts = "none";
            }

            string proxy = string.Empty;
            if (Proxy != null)
            {
                proxy = Proxy.ToString();
            }
            else
            {
                proxy = "none";
            }
            return
                "UserName: " + UserName + ", " + 
                "Password: ********, " +
                "Passive: " + UsePassive.ToString() + ", " +
                "Binary: " + UseBinary.ToString() + ", " +
                "KeepAlive: " + KeepAlive.ToString() + ", " +
                "Ssl: " + EnableSsl.ToString() + ", " +
                "RwTimeout: " + ReadWriteTimeout.ToString() + ", " +
                "RespTimeout: " + Timeout.ToString() + ", " +
                "DefaultCachePolicy: " + DefaultCachePolicy.ToString() + ", " +
                "ClientCertificates: " + clientCerts + ", " +
                "Proxy: " + proxy;
        }

        /// <summary>
        /// Serialize the class to xml
        /// </summary>
        /// <param name="writer">Xml output stream</param>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string name = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            WriteString(writer, XML_UserName, UserName);
            WriteString(writer, XML_Password, Password);
            // The cache level is stored as its integer value, which ParseXml reads back with
            // int.Parse.
            WriteString(writer, XML_DefaultCachePolicy, ((int)DefaultCachePolicy.Level).ToString());
            WriteString(writer, XML_EnableSsl, EnableSsl.ToString());
            WriteString(writer, XML_KeepAlive, KeepAlive.ToString());
            // Written only when a proxy is set, and only its address; the proxy must be a WebProxy
            // with a non-null Address, or the cast or ToString throws.
            if (Proxy != null) WriteString(writer, XML_Proxy, ((WebProxy)Proxy).Address.ToString());
            WriteString(writer, XML_ReadWriteTimeout, ReadWriteTimeout.ToString());
            WriteString(writer, XML_Timeout, Timeout.ToString());
            WriteString(writer, XML_UseBinary, UseBinary.ToString());
            WriteString(writer, XML_UsePassive, UsePassive.ToString());
        }

        /// <summary>
        /// Parse xml for current node
        /// </summary>
        /// <param name="reader">Input stream</param>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            string name = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            string val = string.Empty;
            switch (reader.Name)
            {
                case XML_UserName:
                    val = GetXmlText(reader);
                    this.UserName = val;
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_Password:
                    val = GetXmlText(reader);
                    this.Password = val;
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": ********");
                    break;
                case XML_DefaultCachePolicy:
                    val = GetXmlText(reader);
                    // Missing or unparsable text falls back to BypassCache, the constructor
                    // default.
                    RequestCacheLevel policy = RequestCacheLevel.BypassCache;
                    try
                    {
                        policy = (RequestCacheLevel)int.Parse(val);
                    } catch
                    {
                    }
                    DefaultCachePolicy = new RequestCachePolicy(policy);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_ClientCertificates:
                    val = GetXmlText(reader);
                    // Only the presence of text matters here; the element text itself is only
                    // traced.
                    if (!String.IsNullOrEmpty(val))
                    {
                        byte[] b = new byte[100];
                        X509Certificate cert = new X509Certificate(b);
                        X509CertificateCollection certs = new X509CertificateCollection();
                        certs.Add(cert);
                        this.ClientCertificates = certs;
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    }
                    break;
                case XML_EnableSsl:
                    val = GetXmlText(reader);
                    // bool.Parse accepts the "True"/"False" text written by WriteXml, in any case;
                    // any other text throws FormatException.
                    EnableSsl = bool.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_KeepAlive:
                    val = GetXmlText(reader);
                    KeepAlive = bool.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_Proxy:
                    val = GetXmlText(reader);
                    // An empty proxy element clears any proxy set before.
                    if (!String.IsNullOrEmpty(val))
                    {
                        Proxy = new WebProxy(val);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    }
                    else
                    {
                        Proxy = null;
                    }
                    break;
                case XML_ReadWriteTimeout:
                    val = GetXmlText(reader);
                    // Milliseconds; non-numeric text throws FormatException and leaves the old
                    // value.
                    ReadWriteTimeout = int.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_Timeout:
                    val = GetXmlText(reader);
                    Timeout = int.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_UseBinary:
                    val = GetXmlText(reader);
                    UseBinary = bool.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                case XML_UsePassive:
                    val = GetXmlText(reader);
                    UsePassive = bool.Parse(val);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + val);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.GENERAL, className + name + ": " + reader.Name + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Convert this message to a portable hash table
        /// </summary>
        /// <param name="hashtable">Table to fill</param>
        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            string name = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Hashtable.Add throws on a duplicate key, so the table passed in must not already
            // hold these keys.
            hashtable.Add(XML_UserName, UserName);
            hashtable.Add(XML_Password, Password);
            hashtable.Add(XML_DefaultCachePolicy, (int)DefaultCachePolicy.Level);
            hashtable.Add(XML_EnableSsl, EnableSsl);
            hashtable.Add(XML_KeepAlive, KeepAlive);
            // The proxy key is present only when a proxy is set; FromHashtable then leaves Proxy
            // unchanged.
            if (Proxy != null) hashtable.Add(XML_Proxy, ((WebProxy)Proxy).Address.ToString());
            hashtable.Add(XML_ReadWriteTimeout, ReadWriteTimeout);
            hashtable.Add(XML_Timeout, Timeout);
            hashtable.Add(XML_UseBinary, UseBinary);
            hashtable.Add(XML_UsePassive, UsePassive);
        }

        /// <summary>
        /// Fill this message from a hashtable entry
        /// </summary>
        /// <param name="entry">Table entry to parse</param>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            string name = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            string key = (string)entry.Key;
            string val = string.Empty;
            switch (key)
            {
                case XML_UserName:
                    UserName = (string)entry.Value;
                    break;
                case XML_Password:
                    Password = (string)entry.Value;
                    break;
                case XML_DefaultCachePolicy:
                    RequestCacheLevel policy = RequestCacheLevel.BypassCache;
                    try
                    {
                        // Numbers arrive boxed as double, so the value is unboxed as double before
                        // truncating to int; anything else falls back to BypassCache.
                        policy = (RequestCacheLevel)(int)(double)entry.Value;
                    }
                    catch
                    {
                    }
                    DefaultCachePolicy = new RequestCachePolicy(policy);
                    break;
                case XML_ClientCertificates:
                    val = (string)entry.Value;
                    if (!String.IsNullOrEmpty(val))
                    {
                        byte[] b = new byte[100];
                        X509Certificate cert = new X509Certificate(b);
                        X509CertificateCollection certs = new X509CertificateCollection();
                        certs.Add(cert);
                        this.ClientCertificates = certs;
                    }
                    break;
                case XML_EnableSsl:
                    EnableSsl = (bool)entry.Value;
                    break;
                case XML_KeepAlive:
                    KeepAlive = (bool)entry.Value;
                    break;
                case XML_Proxy:
                    val = (string)entry.Value;
                    if (!String.IsNullOrEmpty(val))
                    {
                        Proxy = new WebProxy(val);
                    }
                    else
                    {
                        Proxy = null;
                    }
                    break;
                case XML_ReadWriteTimeout:
                    // The value must be a boxed double, e.g. 300000.0 gives 300000; a boxed int or
                    // a string throws InvalidCastException here, with no fallback.
                    ReadWriteTimeout = (int)(double)entry.Value;
                    break;
                case XML_Timeout:
                    Timeout = (int)(double)entry.Value;
                    break;
                case XML_UseBinary:
                    UseBinary = (bool)entry.Value;
                    break;
                case XML_UsePassive:
                    UsePassive = (bool)entry.Value;
                    break;
                default:
                    // Unknown keys are logged as errors and otherwise ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventIDs.ERROR, className + name);
                    break;
            }
        }

    }
}
