using System;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// A feed-forward compressor with a fast attack: the level of the louder channel is followed
    /// by an envelope (attack and release times in milliseconds); above Threshold (dB) the gain is
    /// reduced by Ratio; MakeUpGain (dB) is added back, and Mix blends the compressed signal with
    /// the dry one (1 = compressed only). Samples are floats in [-1, 1].
    /// </summary>
    [ComVisible(false)]
    public class FastAttackCompressor
    {
        private readonly float sampleRate;
        private double envelope;

        public float MakeUpGain { get; set; }
        public float Threshold { get; set; }
        public float Ratio { get; set; }
        public float AttackTime { get; set; }
        public float ReleaseTime { get; set; }
        public float Mix { get; set; }

        public FastAttackCompressor(float sampleRate)
        {
            this.sampleRate = sampleRate;
            Ratio = 1.0F;
            AttackTime = 1.0F;
            ReleaseTime = 100.0F;
            Mix = 1.0F;
        }

        public void ProcessSamples(ref float sample)
        {
            float gain = nextGain(Math.Abs(sample));
            sample = blend(sample, gain);
        }

        public void ProcessSamples(ref float left, ref float right)
        {
            float gain = nextGain(Math.Max(Math.Abs(left), Math.Abs(right)));
            left = blend(left, gain);
            right = blend(right, gain);
        }

        private float nextGain(float level)
        {
            double time = (level > envelope) ? AttackTime : ReleaseTime;
            double coefficient = Math.Exp(-1.0 / (Math.Max(time, 0.01) * 0.001 * sampleRate));
            envelope = level + coefficient * (envelope - level);

            double levelDb = 20.0 * Math.Log10(Math.Max(envelope, 1e-9));
            double reductionDb = 0.0;
            if (levelDb > Threshold && Ratio > 0)
            {
                reductionDb = (levelDb - Threshold) * (1.0 - 1.0 / Ratio);
            }
            return (float)Math.Pow(10.0, (MakeUpGain - reductionDb) / 20.0);
        }

        private float blend(float dry, float gain)
        {
            return dry * (1.0F - Mix) + dry * gain * Mix;
        }
    }
}
