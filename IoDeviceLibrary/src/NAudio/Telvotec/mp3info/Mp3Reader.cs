using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.mp3info
{
    /// <summary>
    /// Reads the frame headers of an MP3 stream without decoding it. BitRate is the average bit
    /// rate of all frames in bits per second, 0 when the stream holds no MP3 frame.
    /// </summary>
    [ComVisible(false)]
    public class Mp3Reader : IDisposable
    {
        private const string className = "Mp3Reader";

        private readonly Stream stream;

        public double BitRate { get; private set; }
        public int FrameCount { get; private set; }
        public int SampleRate { get; private set; }

        public Mp3Reader(Stream stream)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Mp3Reader");

            this.stream = stream;
            double totalBitRate = 0;
            Mp3Frame frame;
            while ((frame = Mp3Frame.LoadFromStream(stream, false)) != null)
            {
                totalBitRate += frame.BitRate;
                SampleRate = frame.SampleRate;
                FrameCount++;
            }
            BitRate = FrameCount == 0 ? 0 : totalBitRate / FrameCount;
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
