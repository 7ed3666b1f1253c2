/*
 * Holds one analog gain value for each of nine stages of a mixer chain and compares two chains
 * stage by stage. Each stage starts at 0.0 through AnalogProperty's conversion from double.
 */
namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    using IoDeviceLibrary.Devices.Teensy.Shared;
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class MixerChain : IEquatable<MixerChain>
    {
        /// <summary>
        /// Two chains are equal only when all nine stages match by AnalogProperty.Equals. A null
        /// argument throws NullReferenceException at the first member access.
        /// </summary>
        public bool Equals(MixerChain otherGain) => 
            (((((((this.MasterGain.Equals(otherGain.MasterGain) && this.Mixer1.Equals(otherGain.Mixer1)) && this.Mixer2.Equals(otherGain.Mixer2)) && (this.Mixer3.Equals(otherGain.Mixer3) && this.AnaIn.Equals(otherGain.AnaIn))) && (this.Usb.Equals(otherGain.Usb) && this.Mixer4.Equals(otherGain.Mixer4) && this.Mixer5.Equals(otherGain.Mixer5))) && this.Diag.Equals(otherGain.Diag))));

        public AnalogProperty MasterGain { get; set; } = 0.0;

        public AnalogProperty Mixer1 { get; set; } = 0.0;

        public AnalogProperty Mixer2 { get; set; } = 0.0;

        public AnalogProperty Mixer3 { get; set; } = 0.0;

        public AnalogProperty AnaIn { get; set; } = 0.0;

        public AnalogProperty Usb { get; set; } = 0.0;

        public AnalogProperty Mixer4 { get; set; } = 0.0;

        public AnalogProperty Mixer5 { get; set; } = 0.0;

        public AnalogProperty Diag { get; set; } = 0.0;
    }
}
