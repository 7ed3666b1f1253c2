/*
 * Copies the header fields of a parsed NAudio Mp3Frame into an object whose values can only be set
 * by its own constructors, so that frame formats can be compared later. Comparing with another
 * Mp3FrameInfo checks five fields: bit rate, channel mode, layer, version and sample rate.
 * Comparing with an Mp3Frame through Equals checks all nine fields, while IsSimilar checks only
 * the same five. GetHashCode combines exactly the five fields used between infos, so equal infos
 * hash alike. Every equality, similarity and hash call writes a verbose trace event first.
 * Mp3Index pairs a file position with sample and byte counts.
 */
using System;
using NAudio;
using NAudio.Wave;
using NAudio.FileFormats.Mp3;
namespace NAudio.Telvotec.mp3info
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using NAudio;
    using NAudio.Wave;
    using CommonLibrary;

    [ComVisible(false)]
    public class Mp3FrameInfo
    {
        /// <summary>
        /// Prefixes the function name in each trace message, giving text such as
        /// "Mp3FrameInfo::Equals".
        /// </summary>
        private const string className = "Mp3FrameInfo";
        //
        // Summary:
        //     Sample Rate
        public int SampleRate { get; private set; }
        //
        // Summary:
        //     Frame length in bytes
        public int FrameLength { get; private set; }
        //
        // Summary:
        //     Bit Rate
        public int BitRate { get; private set; }
        //
        // Summary:
        //     MPEG Version
        public MpegVersion MpegVersion { get; private set; }
        //
        // Summary:
        //     MPEG Layer
        public MpegLayer MpegLayer { get; private set; }
        //
        // Summary:
        //     Channel Mode
        public ChannelMode ChannelMode { get; private set; }
        //
        // Summary:
        //     Sample count
        public int SampleCount { get; private set; }
        //
        // Summary:
        //     Channel extension
        public int ChannelExtension { get; private set; }
        //
        // Summary:
        //     Bit rate index
        public int BitRateIndex { get; private set; }

        /// <summary>
        /// An empty info holds zero for every number, Reserved for version and layer, and Stereo
        /// for the channel mode.
        /// </summary>
        public Mp3FrameInfo()
        {
            this.BitRate = 0;
            this.BitRateIndex = 0;
            this.ChannelExtension = 0;
            this.ChannelMode = ChannelMode.Stereo;
            this.FrameLength = 0;
            this.MpegLayer = MpegLayer.Reserved;
            this.MpegVersion = MpegVersion.Reserved;
            this.SampleCount = 0;
            this.SampleRate = 0;
        }

        /// <summary>
        /// Takes all nine fields straight from the frame; passing a null frame throws
        /// NullReferenceException on the first property read.
        /// </summary>
        public Mp3FrameInfo(Mp3Frame frame)
        {
            this.BitRate = frame.BitRate;
            this.BitRateIndex = frame.BitRateIndex;
            this.ChannelExtension = frame.ChannelExtension;
            this.ChannelMode = frame.ChannelMode;
            this.FrameLength = frame.FrameLength;
            this.MpegLayer = frame.MpegLayer;
            this.MpegVersion = frame.MpegVersion;
            this.SampleCount = frame.SampleCount;
            this.SampleRate = frame.SampleRate;
        }

        /// <summary>
        /// Values are joined with spaces in a fixed order and carry no labels, so an info from the
        /// default constructor prints "Mp3FrameInfo: 0 0 0 Stereo 0 Reserved Reserved 0 0".
        /// </summary>
        public override string ToString()
        {
            return "Mp3FrameInfo: " +
                this.BitRate.ToString() + " " +
                this.BitRateIndex.ToString() + " " +
                this.ChannelExtension.ToString() + " " +
                this.ChannelMode.ToString() + " " +
                this.FrameLength.ToString() + " " +
                this.MpegLayer.ToString() + " " +
                this.MpegVersion.ToString() + " " +
                this.SampleCount.ToString() + " " +
                this.SampleRate.ToString();
        }

        /// <summary>
        /// Dispatches on the runtime type, and null or any other type gives false. The result
        /// depends on which type is passed: an Mp3Frame goes to the nine-field overload, while an
        /// Mp3FrameInfo goes to the five-field one.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + functionName);
            if (obj is Mp3Frame)
            {
                return Equals(obj as Mp3Frame);
            }
            else if (obj is Mp3FrameInfo)
            {
                return Equals(obj as Mp3FrameInfo);
            }
            else
                return false;
        }

        /// <summary>
        /// Frame length, sample count, channel extension and bit-rate index are ignored here. Two
        /// infos whose frames differ only in length, for example through padding, therefore count
        /// as equal, which keeps this consistent with GetHashCode.
        /// </summary>
        public virtual bool Equals(Mp3FrameInfo obj)
        {
            var functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + functionName);
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            //Check to see if all the other properties are equal.
            if (!(this.BitRate == obj.BitRate))
                return (false);
            if (!(this.ChannelMode == obj.ChannelMode))
                return (false);
            if (!(this.MpegLayer == obj.MpegLayer))
                return (false);
            if (!(this.MpegVersion == obj.MpegVersion))
                return (false);
            if (!(this.SampleRate == obj.SampleRate))
                return (false);

            //if we've gotten this far, everything is equal.
            return (true);
        }

        /// <summary>
        /// All nine copied fields must match, so a frame whose length differs only by padding is
        /// not equal to this info.
        /// </summary>
        public virtual bool Equals(Mp3Frame obj)
        {
            var functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + functionName);
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            //Check to see if all the other properties are equal.
            if (!(this.BitRate == obj.BitRate))
                return (false);
            if (!(this.ChannelExtension == obj.ChannelExtension))
                return (false);
            if (!(this.ChannelMode == obj.ChannelMode))
                return (false);
            if (!(this.MpegLayer == obj.MpegLayer))
                return (false);
            if (!(this.MpegVersion == obj.MpegVersion))
                return (false);
            if (!(this.SampleRate == obj.SampleRate))
                return (false);
            if (!(this.BitRateIndex == obj.BitRateIndex))
                return (false);
            if (!(this.FrameLength == obj.FrameLength))
                return (false);
            if (!(this.SampleCount == obj.SampleCount))
                return (false);

            //if we've gotten this far, everything is equal.
            return (true);
        }

        /// <summary>
        /// Checks the same five fields as info-to-info equality, but against a raw frame. A frame
        /// that differs only in length, sample count, channel extension or bit-rate index still
        /// counts as similar.
        /// </summary>
        public bool IsSimilar(Mp3Frame obj)
        {
            var functionName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + functionName);
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            //Check to see if all the other properties are equal.
            if (!(this.BitRate == obj.BitRate))
                return (false);
            if (!(this.ChannelMode == obj.ChannelMode))
                return (false);
            if (!(this.MpegLayer == obj.MpegLayer))
                return (false);
            if (!(this.MpegVersion == obj.MpegVersion))
                return (false);
            if (!(this.SampleRate == obj.SampleRate))
                return (false);

            //if we've gotten this far, everything is equal.
            return (true);
        }

        /// <summary>
        /// The hash comes from the five fields compared between infos.
        /// </summary>
        public override int GetHashCode()
        {
            var functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + functionName);

            // Starts at 17, then for each field multiplies by 31 and adds that field's hash. The
            // unchecked block lets the arithmetic wrap on overflow instead of throwing when
            // checked arithmetic is on.
            var computedHashCode = 17;
            unchecked
            {
                computedHashCode = computedHashCode * 31 + this.BitRate;
                computedHashCode = computedHashCode * 31 + this.ChannelMode.GetHashCode();
                computedHashCode = computedHashCode * 31 + this.MpegLayer.GetHashCode();
                computedHashCode = computedHashCode * 31 + this.MpegVersion.GetHashCode();
                computedHashCode = computedHashCode * 31 + this.SampleRate;
            }
            return computedHashCode;
        }

    }
    /// <summary>
    /// Holds four values and has no logic: a position in the file, a position in samples, a sample
    /// count and a byte count.
    /// </summary>
    class Mp3Index
    {
        public long FilePosition { get; set; }
        public int SamplePosition { get; set; }
        public int SampleCount { get; set; }
        public int ByteCount { get; set; }
    }

}
