/*
 * Translates between the protocol-layer response and parameter types and the device-layer types
 * for this device. Most enum mappings are explicit switch tables that throw
 * ArgumentOutOfRangeException for a value they do not list. The two fault-code mappings instead
 * cast by underlying number. Response mappings copy fields into a fresh device object and reuse
 * the enum mappings for fields whose types differ. The version mapping hands the common fields to
 * the shared Teensy mapper and then appends the filter entries.
 */
using static IoDeviceLibrary.Devices.Teensy.Apb.Enums;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Commands.Apb;
using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
using static IoDeviceLibrary.Protocol.Teensy.Responses.Apb.Enums;
using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;
using System;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    internal static class Mapper
    {
        /// <summary>
        /// Only wide and narrow are accepted; each maps to the device value of the same name.
        /// </summary>
        internal static ApbBeamWidthType FromResponse(BeamWidthCommandParameterType source)
        {
            switch (source)
            {
                case BeamWidthCommandParameterType.BEAMWIDTH_WIDE:
                    return ApbBeamWidthType.BEAMWIDTH_WIDE;

                case BeamWidthCommandParameterType.BEAMWIDTH_NARROW:
                    return ApbBeamWidthType.BEAMWIDTH_NARROW;

                default:
                    // This default is reached by any numeric value outside the named members,
                    // since a C# enum variable can hold any value of its underlying type.
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(BeamWidthCommandParameterType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Copies the six monitor readings one to one with no unit or scale conversion, into a new
        /// ApbMonitor on each call.
        /// </summary>
        internal static ApbMonitor FromResponse(ApbMonitorShowResponse response)
        {
            ApbMonitor apbMonitor = new ApbMonitor();

            apbMonitor.Hall1 = response.Hall1;
            apbMonitor.Hall2 = response.Hall2;
            apbMonitor.InputVdc = response.InputVdc;
            apbMonitor.InputIdc = response.InputIdc;
            apbMonitor.Humidity = response.Humidity;
            apbMonitor.TempC = response.TempC;

            return apbMonitor;
        }
        /// <summary>
        /// Builds an ApbStatus by copying each response field. BeamWidth and BeamWidthSwitch go
        /// through a FromResponse overload, and FaultCode, AmpFaultCode and InputMode go through
        /// FromCommandParameter overloads chosen by their types. ValidVin goes through the shared
        /// Teensy mapper. A switch-based overload that meets an unlisted value throws, so one such
        /// field fails the whole status mapping and no partial status is returned.
        /// </summary>
        internal static ApbStatus FromResponse(ApbStatusResponse response)
        {
            var status = new ApbStatus();

            // Inside this class an unqualified Mapper means this class, so the shared Teensy
            // mapper has to be named in full, as it is for ValidVin.
            status.BeamWidth = Mapper.FromResponse(response.BeamWidth);
            status.BeamWidthSwitch = Mapper.FromResponse(response.BeamWidthSwitch);
            status.FaultCode = Mapper.FromCommandParameter(response.FaultCode);
            status.ValidVin = IoDeviceLibrary.Devices.Teensy.TeensyCommon.Mapper.FromCommandParameter(response.ValidVin);
            status.PowerStatus = response.PowerStatus;
            status.AmpPowerStatus = response.AmpPowerStatus;
            status.ThermalShutdownAlarm = response.ThermalShutdownAlarm;
            status.AmpFault = response.AmpFault;
            status.AmpClip = response.AmpClip;
            status.AmpFaultCode = FromCommandParameter(response.AmpFaultCode);
            status.AmpClipCounter = response.AmpClipCounter;
            status.AmpFaultCounter = response.AmpFaultCounter;
            status.SdCard = response.SdCard;
            status.VoiceBoost = response.VoiceBoost;
            status.VoiceBoostSwitch = response.VoiceBoostSwitch;
            status.ThermalShutdownWarning = response.ThermalShutdownWarning;
            status.ControlUnit = response.ControlUnit;
            status.VdcIn = response.VdcIn;
            status.IdcIn = response.IdcIn;
            status.Temp = response.Temp;
            status.Humidity = response.Humidity;
            status.Hall1 = response.Hall1;
            status.Hall2 = response.Hall2;
            status.GainMaster = response.GainMaster;
            status.GainAnalogCh = response.GainAnalogCh;
            status.GainUsbCh = response.GainUsbCh;
            status.GainMixer1 = response.GainMixer1;
            status.GainMixer2 = response.GainMixer2;
            status.GainMixer3 = response.GainMixer3;
            status.GainMixer4 = response.GainMixer4;
            status.GainMixer5 = response.GainMixer5;
            status.InputMode = FromCommandParameter(response.InputMode);
            status.IsMonCalMean = response.IsMonCalMean;
            status.IsMonRaw = response.IsMonRaw;
            status.IsMonRawMean = response.IsMonRawMean;
            status.Peak = response.Peak;

            return status;
        }
        /// <summary>
        /// Copies each gain value one to one. The response's Analog field lands in AnaIn, and Diag
        /// is carried here although the status mapping has no counterpart for it.
        /// </summary>
        internal static MixerChain FromResponse(ApbGainShowResponse apbGainResponse)
        {
            var chain = new MixerChain();

            chain.MasterGain = apbGainResponse.Master;
            chain.AnaIn = apbGainResponse.Analog;
            chain.Usb = apbGainResponse.Usb;
            chain.Mixer1 = apbGainResponse.Mixer1;
            chain.Mixer2 = apbGainResponse.Mixer2;
            chain.Mixer3 = apbGainResponse.Mixer3;
            chain.Mixer4 = apbGainResponse.Mixer4;
            chain.Mixer5 = apbGainResponse.Mixer5;
            chain.Diag = apbGainResponse.Diag;

            return chain;
        }
        /// <summary>
        /// All three position values, including unknown, map by identical name. Only a numeric
        /// value outside the named members reaches the throw.
        /// </summary>
        internal static ApbPositionType FromResponse(ApbPositionParameterType source)
        {
            switch (source)
            {
                case ApbPositionParameterType.APBPOS_RIGHT:
                    return ApbPositionType.APBPOS_RIGHT;

                case ApbPositionParameterType.APBPOS_LEFT:
                    return ApbPositionType.APBPOS_LEFT;

                case ApbPositionParameterType.APBPOS_UNKNOWN:
                    return ApbPositionType.APBPOS_UNKNOWN;

                default:
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbPositionParameterType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Maps channel names one to one except for two renames. Protocol GAIN_MIXER5 becomes
        /// GAIN_MIXER5_STREAMING, and GAIN_MIXER3_CHANNEL3 becomes GAIN_MIXER3_STREAMING.
        /// ToCommandParameter below is the exact inverse, so any listed value round-trips
        /// unchanged; a new channel must be added to both tables.
        /// </summary>
        internal static ApbInputGainMixerType FromCommandParameter(GainChannelParameterType source)
        {
            switch (source)
            {
                case GainChannelParameterType.GAIN_MIXER3_USB:
                    return ApbInputGainMixerType.GAIN_MIXER3_USB;

                case GainChannelParameterType.GAIN_MIXER3_SD:
                    return ApbInputGainMixerType.GAIN_MIXER3_SD;

                case GainChannelParameterType.GAIN_USB:
                    return ApbInputGainMixerType.GAIN_USB;

                case GainChannelParameterType.GAIN_ANAIN:
                    return ApbInputGainMixerType.GAIN_ANAIN;

                case GainChannelParameterType.GAIN_MIXER1_ANALOG:
                    return ApbInputGainMixerType.GAIN_MIXER1_ANALOG;

                case GainChannelParameterType.GAIN_MIXER2_USB:
                    return ApbInputGainMixerType.GAIN_MIXER2_USB;

                case GainChannelParameterType.GAIN_MIXER3_CHANNEL0:
                    return ApbInputGainMixerType.GAIN_MIXER3_CHANNEL0;

                case GainChannelParameterType.GAIN_MIXER1_SINE:
                    return ApbInputGainMixerType.GAIN_MIXER1_SINE;

                case GainChannelParameterType.GAIN_MIXER1_TONE:
                    return ApbInputGainMixerType.GAIN_MIXER1_TONE;

                case GainChannelParameterType.GAIN_MIXER4_WAV:
                    return ApbInputGainMixerType.GAIN_MIXER4_WAV;

                case GainChannelParameterType.GAIN_MIXER4_MP3:
                    return ApbInputGainMixerType.GAIN_MIXER4_MP3;

                case GainChannelParameterType.GAIN_MASTER:
                    return ApbInputGainMixerType.GAIN_MASTER;

                // The device-side streaming names pair with these protocol channel names, and this
                // pairing must match the reverse table.
                case GainChannelParameterType.GAIN_MIXER5:
                    return ApbInputGainMixerType.GAIN_MIXER5_STREAMING;

                case GainChannelParameterType.GAIN_MIXER3_CHANNEL3:
                    return ApbInputGainMixerType.GAIN_MIXER3_STREAMING;
                default:
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbInputGainMixerType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Inverse of the table above, reversing the same two streaming renames, so
        /// GAIN_MIXER5_STREAMING is sent as GAIN_MIXER5.
        /// </summary>
        internal static GainChannelParameterType ToCommandParameter(ApbInputGainMixerType source)
        {
            switch (source)
            {
                case ApbInputGainMixerType.GAIN_MIXER3_USB:
                    return GainChannelParameterType.GAIN_MIXER3_USB;

                case ApbInputGainMixerType.GAIN_MIXER3_SD:
                    return GainChannelParameterType.GAIN_MIXER3_SD;

                case ApbInputGainMixerType.GAIN_USB:
                    return GainChannelParameterType.GAIN_USB;

                case ApbInputGainMixerType.GAIN_ANAIN:
                    return GainChannelParameterType.GAIN_ANAIN;

                case ApbInputGainMixerType.GAIN_MIXER1_ANALOG:
                    return GainChannelParameterType.GAIN_MIXER1_ANALOG;

                case ApbInputGainMixerType.GAIN_MIXER2_USB:
                    return GainChannelParameterType.GAIN_MIXER2_USB;

                case ApbInputGainMixerType.GAIN_MIXER3_CHANNEL0:
                    return GainChannelParameterType.GAIN_MIXER3_CHANNEL0;

                case ApbInputGainMixerType.GAIN_MIXER1_SINE:
                    return GainChannelParameterType.GAIN_MIXER1_SINE;

                case ApbInputGainMixerType.GAIN_MIXER1_TONE:
                    return GainChannelParameterType.GAIN_MIXER1_TONE;

                case ApbInputGainMixerType.GAIN_MIXER4_WAV:
                    return GainChannelParameterType.GAIN_MIXER4_WAV;

                case ApbInputGainMixerType.GAIN_MIXER4_MP3:
                    return GainChannelParameterType.GAIN_MIXER4_MP3;

                case ApbInputGainMixerType.GAIN_MASTER:
                    return GainChannelParameterType.GAIN_MASTER;

                case ApbInputGainMixerType.GAIN_MIXER5_STREAMING:
                    return GainChannelParameterType.GAIN_MIXER5;

                case ApbInputGainMixerType.GAIN_MIXER3_STREAMING:
                    return GainChannelParameterType.GAIN_MIXER3_CHANNEL3;
                default:
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbInputGainMixerType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Nine input modes map by identical name. Keep this list in step with the reverse table
        /// below so that both directions accept the same set of modes.
        /// </summary>
        internal static InputModeParameterType ToCommandParameter(ApbInputModeType source)
        {
            switch (source)
            {
                case ApbInputModeType.INPUTMODE_FS_USB:
                    return InputModeParameterType.INPUTMODE_FS_USB;

                case ApbInputModeType.INPUTMODE_FS_UNBAL:
                    return InputModeParameterType.INPUTMODE_FS_UNBAL;

                case ApbInputModeType.INPUTMODE_FS_SD:
                    return InputModeParameterType.INPUTMODE_FS_SD;

                case ApbInputModeType.INPUTMODE_MUTE:
                    return InputModeParameterType.INPUTMODE_MUTE;

                case ApbInputModeType.INPUTMODE_SD:
                    return InputModeParameterType.INPUTMODE_SD;

                case ApbInputModeType.INPUTMODE_SINE:
                    return InputModeParameterType.INPUTMODE_SINE;

                case ApbInputModeType.INPUTMODE_USB:
                    return InputModeParameterType.INPUTMODE_USB;

                case ApbInputModeType.INPUTMODE_FS_BAL:
                    return InputModeParameterType.INPUTMODE_FS_BAL;

                case ApbInputModeType.INPUTMODE_STREAMING:
                    return InputModeParameterType.INPUTMODE_STREAMING;

                default:
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbInputModeType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Converts by casting the underlying number, so both enums must keep the same number for
        /// each code. For example, a protocol code whose value is 3 becomes the device code whose
        /// value is 3. A number with no named device member passes through as that number instead
        /// of being rejected.
        /// </summary>
        internal static ApbAmpFaultCodesType FromCommandParameter(ApbAmpFaultCodesParamterType source)
        {
            try
            {
                return (ApbAmpFaultCodesType)source;
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbAmpFaultCodesParamterType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Uses the same number-preserving cast as the amp fault mapping, here for the general
        /// fault codes, so both enums must keep matching values.
        /// </summary>
        internal static ApbFaultCodesType FromCommandParameter(ApbFaultCodesParameterType source)
        {
            try
            {
                return (ApbFaultCodesType)source;
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException($"Unknown {nameof(ApbFaultCodesParameterType)}: {source.ToString()}");
            }
        }
        /// <summary>
        /// Reverse of ToCommandParameter for input modes, mapping name for name across the same
        /// nine values.
        /// </summary>
        internal static ApbInputModeType FromCommandParameter(InputModeParameterType source)
        {
            switch (source)
            {
                case InputModeParameterType.INPUTMODE_FS_USB:
                    return ApbInputModeType.INPUTMODE_FS_USB;

                case InputModeParameterType.INPUTMODE_FS_UNBAL:
                    return ApbInputModeType.INPUTMODE_FS_UNBAL;

                case InputModeParameterType.INPUTMODE_FS_SD:
                    return ApbInputModeType.INPUTMODE_FS_SD;

                case InputModeParameterType.INPUTMODE_MUTE:
                    return ApbInputModeType.INPUTMODE_MUTE;

                case InputModeParameterType.INPUTMODE_SD:
                    return ApbInputModeType.INPUTMODE_SD;

                case InputModeParameterType.INPUTMODE_SINE:
                    return ApbInputModeType.INPUTMODE_SINE;

                case InputModeParameterType.INPUTMODE_USB:
                    return ApbInputModeType.INPUTMODE_USB;

                case InputModeParameterType.INPUTMODE_FS_BAL:
                    return ApbInputModeType.INPUTMODE_FS_BAL;

                case InputModeParameterType.INPUTMODE_STREAMING:
                    return ApbInputModeType.INPUTMODE_STREAMING;

                default:
                    throw new ArgumentOutOfRangeException($"Unknown {nameof(InputModeParameterType)}: {source.ToString()}");
            }
        }

        /// <summary>
        /// Builds the common version fields with the shared Teensy mapper and wraps them in an
        /// ApbVersionInfo. It then appends one ApbFilterItem per response entry, passing Item1 and
        /// Item2 as the constructor's two arguments. Response order is kept, which matters because
        /// ApbVersionInfo equality compares filter lists position by position.
        /// </summary>
        public static ApbVersionInfo FromResponse(ApbVersionResponse versionResponse)
        {
            var baseInfo = IoDeviceLibrary.Devices.Teensy.TeensyCommon.Mapper.FromResponse(versionResponse);
            // The copy constructor carries the shared fields into the subtype, whose FilterList
            // starts as a new empty list.
            var apbVersionInfo = new ApbVersionInfo(baseInfo);

            // An empty response list leaves FilterList empty, which still compares equal to
            // another empty list.
            foreach (var filterItem in versionResponse.FilterList)
            {
                apbVersionInfo.FilterList.Add(new ApbFilterItem(filterItem.Item1, filterItem.Item2));
            }

            return apbVersionInfo;
        }
    }
}
