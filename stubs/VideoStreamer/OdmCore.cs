// Stand-in for the ONVIF Device Manager session library odm.core (no package is served). A
// session talks to a camera source over TCP at the device service address the panel names
// (host and port of the URI): "PROFILES" lists the media profiles ("PROFILE token width height"
// lines up to "END"), "STREAMURI token" answers "URI address". Stubs.VideoStreamer.OnvifCameraSource
// serves these requests. Each request runs on the task pool and reports through IObservable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using onvif.services;

namespace odm.core
{
    public interface INvtSession
    {
        IObservable<Profile[]> GetProfiles();
        IObservable<MediaUri> GetStreamUri(StreamSetup streamSetup, string profileToken);
    }

    public class NvtSessionFactory
    {
        private readonly NetworkCredential credential;

        public NvtSessionFactory(NetworkCredential credential)
        {
            this.credential = credential;
        }

        /// <summary>
        /// Opens a session with the first device service address that answers.
        /// </summary>
        public IObservable<INvtSession> CreateSession(Uri[] uris)
        {
            return Observable.Start<INvtSession>(() =>
            {
                Exception last = new ArgumentException("no device service address");
                foreach (Uri uri in uris)
                {
                    try
                    {
                        NvtSession session = new NvtSession(uri, credential);
                        session.Request("HELLO");
                        return session;
                    }
                    catch (Exception e)
                    {
                        last = e;
                    }
                }
                throw last;
            });
        }
    }

    internal class NvtSession : INvtSession
    {
        private readonly Uri uri;
        private readonly NetworkCredential credential;

        public NvtSession(Uri uri, NetworkCredential credential)
        {
            this.uri = uri;
            this.credential = credential;
        }

        public IObservable<Profile[]> GetProfiles()
        {
            return Observable.Start(() =>
            {
                List<Profile> profiles = new List<Profile>();
                foreach (string line in Request("PROFILES"))
                {
                    string[] fields = line.Split(' ');
                    if (fields.Length == 4 && fields[0] == "PROFILE")
                    {
                        profiles.Add(new Profile
                        {
                            token = fields[1],
                            videoEncoderConfiguration = new VideoEncoderConfiguration
                            {
                                resolution = new VideoResolution { width = int.Parse(fields[2]), height = int.Parse(fields[3]) }
                            }
                        });
                    }
                }
                return profiles.ToArray();
            });
        }

        public IObservable<MediaUri> GetStreamUri(StreamSetup streamSetup, string profileToken)
        {
            return Observable.Start(() =>
            {
                foreach (string line in Request("STREAMURI " + profileToken))
                {
                    if (line.StartsWith("URI "))
                    {
                        return new MediaUri { uri = line.Substring(4) };
                    }
                }
                throw new InvalidOperationException("no stream address for profile " + profileToken);
            });
        }

        /// <summary>
        /// Sends one request (after the credentials, when there are any) and returns the answer
        /// lines up to "END". An "ERROR" line throws.
        /// </summary>
        internal List<string> Request(string request)
        {
            using (TcpClient client = new TcpClient())
            {
                client.ReceiveTimeout = 5000;
                client.Connect(uri.Host, uri.Port);
                NetworkStream stream = client.GetStream();
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                if (credential != null)
                {
                    writer.WriteLine("USER " + credential.UserName + " " + credential.Password);
                }
                writer.WriteLine(request);
                List<string> lines = new List<string>();
                string line;
                while ((line = reader.ReadLine()) != null && line != "END")
                {
                    if (line.StartsWith("ERROR"))
                    {
                        throw new WebException(line);
                    }
                    lines.Add(line);
                }
                return lines;
            }
        }
    }
}
