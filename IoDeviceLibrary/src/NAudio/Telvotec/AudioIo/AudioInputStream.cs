using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// Base of the audio sources that are streamed as RTP: the source's audio (InputStream, in
    /// the RtpPayload format of AverageBytesPerSecond and BlockAlign), sent in frames of
    /// FRAME_MILLISECONDS; the frame counters and DataReady start over on Reset. A subclass fills
    /// InputStream before calling Open and sets its format in InitializeProperties, which the
    /// constructor runs.
    /// </summary>
    [ComVisible(false)]
    public abstract class AudioInputStream : JsonSerializableBase
    {
        internal const string className = "AudioInputStream";

        public const int FRAME_MILLISECONDS = 20;

        private const string XML_RecordFileName = "RecordFileName";

        protected AudioInputStream()
        {
            InitializeProperties();
        }

        public Stream InputStream { get; protected set; }
        public int AverageBytesPerSecond { get; protected set; }
        public int BlockAlign { get; protected set; }
        public RtpPayloadType RtpPayload { get; protected set; }
        public RtpPayloadType UnCompandedRtpPayload { get; protected set; }
        public string RecordFileName { get; protected set; }
        public bool DataReady { get; protected set; }
        public SampleAggregatorType SampleAggregator { get; private set; }

        /// <summary>
        /// Bytes in one frame: FRAME_MILLISECONDS of audio, whole blocks.
        /// </summary>
        public int FrameSize { get; private set; }
        public long FramePosition { get; protected set; }
        public long AudioFramesSent { get; protected set; }
        public uint RtpTimeStamp { get; protected set; }

        /// <summary>
        /// Starts the filled InputStream from its beginning.
        /// </summary>
        public virtual void Open()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdentifier.METHOD_ENTER, className + "::Open");
            if (InputStream == null)
            {
                throw new InvalidOperationException(className + "::Open: no input stream");
            }
            FrameSize = Math.Max(1, BlockAlign) * Math.Max(1, AverageBytesPerSecond * FRAME_MILLISECONDS / 1000 / Math.Max(1, BlockAlign));
            Reset();
        }

        public virtual void Close()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdentifier.METHOD_ENTER, className + "::Close");
            if (InputStream != null)
            {
                InputStream.Dispose();
                InputStream = null;
            }
            DataReady = false;
        }

        /// <summary>
        /// Back to the start of the audio, nothing sent.
        /// </summary>
        public virtual void Reset()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdentifier.METHOD_ENTER, className + "::Reset");
            if (InputStream != null)
            {
                InputStream.Position = 0;
            }
            FramePosition = 0;
            AudioFramesSent = 0;
            RtpTimeStamp = 0;
            DataReady = false;
        }

        protected virtual void InitializeProperties()
        {
            InputStream = null;
            RecordFileName = string.Empty;
            SampleAggregator = new SampleAggregatorType();
            RtpPayload = RtpPayloadType.unknown;
            UnCompandedRtpPayload = RtpPayloadType.unknown;
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add(XML_RecordFileName, RecordFileName);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            if ((string)entry.Key == XML_RecordFileName)
            {
                RecordFileName = (string)entry.Value;
                return;
            }
            Debugging.TRACE_EVENT(TraceEventType.Information, EventIdentifier.METHOD_ENTER, className + "::FromHashtable: unknown key " + entry.Key);
        }
    }
}
