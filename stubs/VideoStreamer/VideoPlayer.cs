// Stand-in for the ONVIF Device Manager video player library video.player (native, Windows-only;
// no package is served). HostedPlayer receives raw frames instead of decoding RTSP/RTP: it opens
// the stream address (host and port of the URI) over TCP, asks "STREAM path" and reads frames of
// stride x height bytes, BGRA32, into the VideoBuffer's memory, marking each with a signal.
// Stubs.VideoStreamer.OnvifCameraSource serves the frames.
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace video.player
{
    public enum PixFrmt
    {
        bgra32
    }

    public interface IPlaybackSession
    {
    }

    public interface IPlaybackController
    {
        bool Initialized(IPlaybackSession playbackSession);
        void Shutdown();
    }

    public class UserNameToken
    {
        public UserNameToken(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }

        public string userName { get; private set; }
        public string password { get; private set; }
    }

    public class MediaStreamInfo
    {
        public enum Transport
        {
            UDP,
            TCP,
            HTTP
        }

        public MediaStreamInfo(string url, Transport transport, UserNameToken userNameToken)
        {
            this.url = url;
            this.transport = transport;
            this.userNameToken = userNameToken;
        }

        public string url { get; private set; }
        public Transport transport { get; private set; }
        public UserNameToken userNameToken { get; private set; }
    }

    /// <summary>
    /// The frame memory and the signal flag of the last frame (1 when a new frame was written).
    /// </summary>
    public class VideoBufferData
    {
        public IntPtr scan0Ptr { get; internal set; }
        public byte signal { get; set; }
    }

    public sealed class VideoBufferLock : IDisposable
    {
        internal VideoBufferLock(VideoBufferData value)
        {
            this.value = value;
        }

        public VideoBufferData value { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Frame memory of width x height pixels; Lock gives access to it (it does not exclude other
    /// holders: the player writes while the panel reads).
    /// </summary>
    public class VideoBuffer
    {
        private readonly VideoBufferData data = new VideoBufferData();

        public VideoBuffer(int width, int height, PixFrmt pixelFormat)
        {
            this.width = width;
            this.height = height;
            stride = width * 4;
            data.scan0Ptr = Marshal.AllocHGlobal(stride * height);
            Marshal.Copy(new byte[stride * height], 0, data.scan0Ptr, stride * height);
        }

        ~VideoBuffer()
        {
            Marshal.FreeHGlobal(data.scan0Ptr);
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public int stride { get; private set; }

        public VideoBufferLock Lock()
        {
            return new VideoBufferLock(data);
        }
    }

    public sealed class HostedPlayer : IDisposable
    {
        private VideoBuffer videoBuffer;
        private TcpClient client;
        private Thread thread;

        public void SetVideoBuffer(VideoBuffer videoBuffer)
        {
            this.videoBuffer = videoBuffer;
        }

        /// <summary>
        /// Starts receiving frames into the video buffer; the result stops it.
        /// </summary>
        public IDisposable Play(MediaStreamInfo mediaStreamInfo, IPlaybackController playbackController)
        {
            Uri uri = new Uri(mediaStreamInfo.url);
            client = new TcpClient();
            client.Connect(uri.Host, uri.Port);
            NetworkStream stream = client.GetStream();
            StringBuilder request = new StringBuilder();
            if (mediaStreamInfo.userNameToken != null)
            {
                request.Append("USER " + mediaStreamInfo.userNameToken.userName + " " + mediaStreamInfo.userNameToken.password + "\n");
            }
            request.Append("STREAM " + uri.AbsolutePath.TrimStart('/') + "\n");
            byte[] requestBytes = Encoding.ASCII.GetBytes(request.ToString());
            stream.Write(requestBytes, 0, requestBytes.Length);
            playbackController.Initialized(new PlaybackSession());

            VideoBuffer buffer = videoBuffer;
            thread = new Thread(() => receive(stream, buffer)) { IsBackground = true, Name = "HostedPlayer" };
            thread.Start();
            return new Stopper(this);
        }

        public void Dispose()
        {
            TcpClient c = client;
            client = null;
            if (c != null)
            {
                c.Close();
            }
        }

        private static void receive(NetworkStream stream, VideoBuffer buffer)
        {
            byte[] frame = new byte[buffer.stride * buffer.height];
            try
            {
                while (true)
                {
                    int count = 0;
                    while (count < frame.Length)
                    {
                        int read = stream.Read(frame, count, frame.Length - count);
                        if (read <= 0)
                        {
                            return;
                        }
                        count += read;
                    }
                    using (VideoBufferLock locked = buffer.Lock())
                    {
                        Marshal.Copy(frame, 0, locked.value.scan0Ptr, frame.Length);
                        locked.value.signal = 1;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private sealed class PlaybackSession : IPlaybackSession
        {
        }

        private sealed class Stopper : IDisposable
        {
            private readonly HostedPlayer player;

            public Stopper(HostedPlayer player)
            {
                this.player = player;
            }

            public void Dispose()
            {
                player.Dispose();
            }
        }
    }
}
