/*
 * Converts between the Teensy protocol's command and response types and the enums and version
 * record used by the Teensy device code. Enum pairs that share numbering are converted by a direct
 * cast. Log levels go through explicit switches in both directions, which pair members by name
 * rather than by number. Version responses are copied field by field into a new TeensyVersionInfo,
 * with the board position passed to the Apb mapper. The class holds no state, so its methods can
 * be called in any order.
 */
using IoDeviceLibrary.Devices.Teensy.Apb;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;
using System;

namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{

    internal static class Mapper
    {
        /// <summary>
        /// Casts by underlying numeric value, so the result is only meaningful while both enums
        /// keep the same numbering. A source value with no matching member comes back as an unnamed
        /// number rather than an error.
        /// </summary>
        internal static Enums.TeensyValidVinType FromCommandParameter(TeensyValidVinParameterType source)
        {
            try
            {
                return ((Enums.TeensyValidVinType)source);
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException("Unknown ApbValidVinParameterType: " + source.ToString());
            }
        }
                
        /// <summary>
        /// Uses the same unchecked numeric cast as above, so the two enums must keep matching
        /// values for a result to mean the same thing.
        /// </summary>
        internal static Enums.TeensySdCardTestResultParameter FromResponse(TeensySdCardTestResultParameterType source)
        {
            return((Enums.TeensySdCardTestResultParameter)source);
        }        

        /// <summary>
        /// Builds a fresh TeensyVersionInfo. Every field except Position is assigned straight from
        /// the response; Position goes through Apb.Mapper.FromResponse instead of a direct copy.
        /// </summary>
        internal static TeensyVersionInfo FromResponse(VersionResponse versionResponse)
        {
            TeensyVersionInfo result = new TeensyVersionInfo();
            result.Version = versionResponse.Version;
            result.RawVersionInfo = versionResponse.RawVersionInfo;
            result.DateCompiled = versionResponse.DateCompiled;
            result.EepromUid = versionResponse.EepromUid;
            result.ManufacturerId = versionResponse.ManufacturerId;
            result.Board = versionResponse.Board;
            result.Position = Apb.Mapper.FromResponse(versionResponse.Position);
            result.Pca = versionResponse.Pca;
            return result;           
        }

        /// <summary>
        /// Maps the eight protocol levels onto the device enum in ascending order: ZERO to ALERT,
        /// ONE to CRITICAL, on through LEVEL_INFO to INFO, LEVEL_SIX to DEBUG and LEVEL_DEBUG to
        /// DEBUG_1. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        internal static Apb.Enums.TeensyLogLevelType FromCommandParameter(TeensyLogLevelParameterType source)
        {
            switch (source)
            {
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_ZERO:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_ALERT);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_ONE:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_CRITICAL);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_TWO:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_ERROR);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_THREE:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_WARN);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_FOUR:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_NOTIF);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_INFO:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_INFO);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_SIX:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_DEBUG);
                case TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_DEBUG:
                    return (Apb.Enums.TeensyLogLevelType.TEENSY_LOG_DEBUG_1);
                default:
                    throw new ArgumentOutOfRangeException("Unknown TeensyLogLevelParameterType: " + source.ToString());
            }
        }

        /// <summary>
        /// This is the exact inverse of the switch above, so converting any of the eight levels
        /// there and back returns the starting value. For example, TEENSY_LOG_WARN becomes
        /// LEVEL_THREE and then TEENSY_LOG_WARN again. When a level is added, both switches must be
        /// edited together.
        /// </summary>
        internal static TeensyLogLevelParameterType ToCommandParameter(Apb.Enums.TeensyLogLevelType source)
        {
            switch (source)
            {
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_ALERT:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_ZERO);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_CRITICAL:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_ONE);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_ERROR:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_TWO);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_WARN:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_THREE);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_NOTIF:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_FOUR);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_INFO:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_INFO);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_DEBUG:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_SIX);
                case Apb.Enums.TeensyLogLevelType.TEENSY_LOG_DEBUG_1:
                    return (TeensyLogLevelParameterType.TEENSY_LOG_LEVEL_DEBUG);
                default:
                    throw new ArgumentOutOfRangeException("Unknown TeensyLogLevelType: " + source.ToString());
            }
        }
    }
}
