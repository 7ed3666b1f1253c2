// Stand-in for NAudio.Wave.SimpleCompressorStream, the compressing WaveStream of NAudio 1.8, which
// NAudio 1.10 (the version served) no longer has. The compression itself is NAudio's own
// SimpleCompressorEffect; this class only gives it the WaveStream shape the normalizer reads.
using System;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
    public class SimpleCompressorStream : WaveStream
    {
        private readonly WaveStream sourceStream;
        private readonly SimpleCompressorEffect compressor;
        private readonly IWaveProvider output;

        public SimpleCompressorStream(WaveStream sourceStream)
        {
            this.sourceStream = sourceStream;
            compressor = new SimpleCompressorEffect(sourceStream.ToSampleProvider());
            // Back to the source's own format, so the output can be written with it.
            if (sourceStream.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
            {
                output = new SampleToWaveProvider(compressor);
            }
            else
            {
                output = new SampleToWaveProvider16(compressor);
            }
        }

        public double MakeUpGain { get { return compressor.MakeUpGain; } set { compressor.MakeUpGain = value; } }
        public double Threshold { get { return compressor.Threshold; } set { compressor.Threshold = value; } }
        public double Ratio { get { return compressor.Ratio; } set { compressor.Ratio = value; } }
        public double Attack { get { return compressor.Attack; } set { compressor.Attack = value; } }
        public double Release { get { return compressor.Release; } set { compressor.Release = value; } }
        public bool Enabled { get { return compressor.Enabled; } set { compressor.Enabled = value; } }

        public override WaveFormat WaveFormat { get { return output.WaveFormat; } }
        public override long Length { get { return sourceStream.Length; } }
        public override long Position
        {
            get { return sourceStream.Position; }
            set { sourceStream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return output.Read(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                sourceStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
