// Stand-in for an ONVIF network video camera (device service and video stream), which can't be
// had here. It listens on 127.0.0.1 and answers the requests of the odm.core and video.player
// stand-ins, one request line each: "USER name password" (checked when the source has
// credentials), "HELLO", "PROFILES", "STREAMURI token" and "STREAM token", which sends BGRA32
// frames of the profile's size (a colour that changes with each frame) until the client leaves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.VideoStreamer
{
    public sealed class OnvifCameraSource : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Thread acceptThread;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly string userName;
        private readonly string password;
        private volatile bool running = true;
        private int framesSent;

        /// <param name="port">Port to listen on; 0 picks a free one (see Port).</param>
        /// <param name="width">Frame width of the single profile "profile0".</param>
        /// <param name="height">Frame height of that profile.</param>
        /// <param name="userName">User name the requests must give; null accepts any.</param>
        public OnvifCameraSource(int port, int width, int height, string userName = null, string password = null)
        {
            Width = width;
            Height = height;
            this.userName = userName;
            this.password = password;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(accept) { IsBackground = true, Name = "OnvifCameraSource" };
            acceptThread.Start();
        }

        public int Port { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int FramesSent { get { return framesSent; } }
        public int FrameInterval { get; set; } = 20;

        /// <summary>Device service address a video panel is pointed at.</summary>
        public string DeviceServiceUrl
        {
            get { return "http://127.0.0.1:" + Port + "/onvif/device_service"; }
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
            acceptThread.Join(2000);
        }

        private void accept()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => serve(client)) { IsBackground = true, Name = "OnvifCameraSourceClient" }.Start();
            }
        }

        private void serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
                bool authorized = (userName == null);
                string line;
                while (running && (line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(' ');
                    switch (fields[0])
                    {
                        case "USER":
                            authorized = authorized || (fields.Length == 3 && fields[1] == userName && fields[2] == password);
                            continue;
                        case "HELLO":
                        case "PROFILES":
                        case "STREAMURI":
                        case "STREAM":
                            if (!authorized)
                            {
                                writer.WriteLine("ERROR not authorized");
                                return;
                            }
                            break;
                        default:
                            writer.WriteLine("ERROR unknown request: " + line);
                            return;
                    }
                    switch (fields[0])
                    {
                        case "PROFILES":
                            writer.WriteLine("PROFILE profile0 " + Width + " " + Height);
                            break;
                        case "STREAMURI":
                            writer.WriteLine("URI rtsp://127.0.0.1:" + Port + "/" + (fields.Length > 1 ? fields[1] : "profile0"));
                            break;
                        case "STREAM":
                            sendFrames(stream);
                            return;
                    }
                    writer.WriteLine("END");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        private void sendFrames(NetworkStream stream)
        {
            byte[] frame = new byte[Width * Height * 4];
            while (running)
            {
                int n = Interlocked.Increment(ref framesSent);
                for (int i = 0; i < frame.Length; i += 4)
                {
                    frame[i] = (byte)n;              // blue
                    frame[i + 1] = 0x80;             // green
                    frame[i + 2] = (byte)(255 - n);  // red
                    frame[i + 3] = 0xFF;             // alpha
                }
                stream.Write(frame, 0, frame.Length);
                Thread.Sleep(FrameInterval);
            }
        }
    }
}
