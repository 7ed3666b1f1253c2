/*
 * Translates MPB device-level enums into the protocol's command enums and the protocol's response
 * values back into device-level types. It also builds a MixerChain from a status response. Each
 * enum switch maps a member to the same-named member of the other type, for example PERIPHERAL_FAN
 * becomes POWER_FAN. Any value without a case throws ArgumentOutOfRangeException, so a member
 * added to one enum must also get a case here.
 */
using System;

using IoDeviceLibrary.Devices.Teensy.Shared;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;

using CommandParameter = IoDeviceLibrary.Protocol.Teensy.Commands.Mpb.PeripheralParameterType;
using CommandGainParameter = IoDeviceLibrary.Protocol.Teensy.Commands.Mpb.MpbGainChannelParameterType;
using ResponseParameter = IoDeviceLibrary.Protocol.Teensy.Responses.Mpb.Enums.MpbInputModeParameterType;
using ResponseStatus = IoDeviceLibrary.Protocol.Teensy.Responses.Mpb.MpbStatusResponse;

namespace IoDeviceLibrary.Devices.Teensy.Mpb
{
    internal static class Mapper
    {
        /// <summary>
        /// Picks the power command parameter for a peripheral. All ten listed peripherals map to a
        /// POWER_ value; any other value, including an undefined integer cast to the enum, reaches
        /// the default and throws.
        /// </summary>
        internal static CommandParameter ToCommandParameter(this Enums.MpbPeripheralType source)
        {
            switch (source)
            {
                case Enums.MpbPeripheralType.PERIPHERAL_APB1:
                    return CommandParameter.POWER_APB1;
                case Enums.MpbPeripheralType.PERIPHERAL_APB2:
                    return CommandParameter.POWER_APB2;
                case Enums.MpbPeripheralType.PERIPHERAL_DAZZ:
                    return CommandParameter.POWER_DAZZ;
                case Enums.MpbPeripheralType.PERIPHERAL_FAN:
                    return CommandParameter.POWER_FAN;
                case Enums.MpbPeripheralType.PERIPHERAL_MAXA:
                    return CommandParameter.POWER_MAXA;
                case Enums.MpbPeripheralType.PERIPHERAL_EXTPWER:
                    return CommandParameter.POWER_EXTPWER;
                case Enums.MpbPeripheralType.PERIPHERAL_HEAT:
                    return CommandParameter.POWER_HEAT;
                case Enums.MpbPeripheralType.PERIPHERAL_CAM:
                    return CommandParameter.POWER_CAM;
                case Enums.MpbPeripheralType.PERIPHERAL_FIND:
                    return CommandParameter.POWER_FIND;
                case Enums.MpbPeripheralType.PERIPHERAL_K300:
                    return CommandParameter.POWER_K300;
                default:
                    throw new ArgumentOutOfRangeException("Unknown MpbPeripheralType: " + source.ToString());
            }
        }

        /// <summary>
        /// Maps a gain-mixer selector to the command gain channel of the same name. Only the five
        /// listed channels have a case; anything else throws.
        /// </summary>
        internal static CommandGainParameter ToCommandParameter(this Enums.MpbInputGainMixerType source)
        {
            switch (source)
            {
                case Enums.MpbInputGainMixerType.GAIN_MIXER3_USB:
                    return CommandGainParameter.GAIN_MIXER3_USB;
                case Enums.MpbInputGainMixerType.GAIN_USB:
                    return CommandGainParameter.GAIN_USB;
                case Enums.MpbInputGainMixerType.GAIN_MIXER2_USB:
                    return CommandGainParameter.GAIN_MIXER2_USB;
                case Enums.MpbInputGainMixerType.GAIN_MIXER3_CHANNEL0:
                    return CommandGainParameter.GAIN_MIXER3_CHANNEL0;
                case Enums.MpbInputGainMixerType.GAIN_MASTER:
                    return CommandGainParameter.GAIN_MASTER;
                default:
                    throw new ArgumentOutOfRangeException("Unknown MpbInputGainMixerType: " + source.ToString());
            }
        }

        /// <summary>
        /// Converts an input mode read from a device response into the device-level enum. Only MUTE
        /// and USB are recognised, so a response carrying any other mode throws here rather than
        /// being passed on.
        /// </summary>
        internal static Enums.MpbInputModeType FromResponse(this ResponseParameter source)
        {
            switch (source)
            {
                case ResponseParameter.INPUTMODE_MUTE:
                    return Enums.MpbInputModeType.INPUTMODE_MUTE;
                case ResponseParameter.INPUTMODE_USB:
                    return Enums.MpbInputModeType.INPUTMODE_USB;
                default:
                    throw new ArgumentOutOfRangeException("Unknown MpbInputModeParameterType: " + source.ToString());
            }
        }

        /// <summary>
        /// Turns a device-level input mode into the shared TeensyCommon InputModeParameterType.
        /// MUTE and USB each map to the member of the same name.
        /// </summary>
        internal static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums.InputModeParameterType ToCommandParameter(this Enums.MpbInputModeType source)
        {
            switch (source)
            {
                case Enums.MpbInputModeType.INPUTMODE_MUTE:
                    return IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_MUTE;
                case Enums.MpbInputModeType.INPUTMODE_USB:
                    return IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_USB;
                default:
                    throw new ArgumentOutOfRangeException("Unknown ApbInputModeType: " + source.ToString());
            }
        }

        /// <summary>
        /// Copies the four gain readings from a status response into a new MixerChain, converting
        /// each through an explicit cast to AnalogProperty. Other MixerChain members keep whatever
        /// values its constructor gives them.
        /// </summary>
        internal static MixerChain FromResponse(this ResponseStatus response)
        {
            MixerChain result = new MixerChain();
            result.Usb = (AnalogProperty)response.GainUsbCh;
            result.Mixer2 = (AnalogProperty)response.GainMixer2;
            result.Mixer3 = (AnalogProperty)response.GainMixer3;
            result.MasterGain = (AnalogProperty)response.GainMaster;

            return result;
        }
    }
}
