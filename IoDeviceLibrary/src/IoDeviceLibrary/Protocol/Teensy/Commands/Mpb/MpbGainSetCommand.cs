/*
 * Builds the "gain" command for the board. The constructor rejects gain values outside the
 * inclusive range MIN_GAIN_VALUE..MAX_GAIN_VALUE and stores the channel and gain. CommandParams
 * turns the stored channel into the token list that goes with CommandName to the TeensyCommand
 * base. ParseResponse does not inspect the reply; it wraps it in a NullResponse. A bad channel is
 * caught only when CommandParams is read, not at construction.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Mpb
{
    class MpbGainSetCommand : TeensyCommand
    {
        private const string className = "GainSetCommand";

        private double gainValue;

        public const int MIN_GAIN_VALUE = 0;
        public const int MAX_GAIN_VALUE = 1;

        protected override string CommandName
        {
            get { return "gain"; }
        }

        /// <summary>
        /// Starts as NOT_SET, but the constructor always overwrites it with the caller's channel,
        /// so NOT_SET appears here only if a caller passes it.
        /// </summary>
        private MpbGainChannelParameterType channel = MpbGainChannelParameterType.NOT_SET;

        public MpbGainSetCommand(MpbGainChannelParameterType gainChannelParam, double gainValueParam)
        {
            string currentMethod = "::GainSetCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);

            // The bounds are inclusive, so 0 and 1 are accepted while 1.5 or -0.1 throw before any
            // field is set.
            if (gainValueParam > MAX_GAIN_VALUE || gainValueParam < MIN_GAIN_VALUE)
                throw new ArgumentOutOfRangeException("GainSetCommand - invalid gain value: " + gainValueParam.ToString());

            channel = gainChannelParam;
            gainValue = gainValueParam;
        }

        protected override List<string> CommandParams
        {
            get
            {
                // Each case puts the channel token first and the gain last, and formats the gain
                // in invariant culture so 0.5 is always sent as "0.5" and never as "0,5". The two
                // mixer channels carry an extra fixed token ("0" or "1") between the name and the
                // gain, so they produce three items; master and usb produce two.
                switch (channel)
                {
                    case MpbGainChannelParameterType.GAIN_MIXER2_USB:
                        return new List<string> { "mixer2", "0", gainValue.ToString(CultureInfo.InvariantCulture) };

                    case MpbGainChannelParameterType.GAIN_MASTER:
                        return new List<string> { "master", gainValue.ToString(CultureInfo.InvariantCulture) };

                    case MpbGainChannelParameterType.GAIN_USB:
                        return new List<string> { "usb", gainValue.ToString(CultureInfo.InvariantCulture) };

                    case MpbGainChannelParameterType.GAIN_MIXER3_USB:
                        return new List<string> { "mixer3", "1", gainValue.ToString(CultureInfo.InvariantCulture) };
                }

                // Reached for NOT_SET or any value without a case, so the failure shows up when
                // the command text is built.
                throw new ArgumentOutOfRangeException("Unknown channel: " + channel.ToString());
            }
        }

        protected override IDeviceMessage ParseResponse(string responseMessage)
        {
            string currentMethod = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);

            return new NullResponse(responseMessage);
        }
    }
}
