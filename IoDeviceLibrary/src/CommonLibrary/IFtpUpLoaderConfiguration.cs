/*
 * Settings for an FTP upload: user name and password, SSL and client certificates, proxy, cache
 * policy, two timeouts, and keep-alive, binary and passive flags, all typed with System.Net
 * classes.
 */
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography.X509Certificates;

namespace CommonLibrary
{
    public interface IFtpUpLoaderConfiguration
    {
        string Password { get; set; }
        string UserName { get; set; }
        RequestCachePolicy DefaultCachePolicy { get; set; }
        X509CertificateCollection ClientCertificates { get; set; }
        bool EnableSsl { get; set; }
        bool KeepAlive { get; set; }
        IWebProxy Proxy { get; set; }
        int ReadWriteTimeout { get; set; }
        int Timeout { get; set; }
        bool UseBinary { get; set; }
        bool UsePassive { get; set; }
    }
}
