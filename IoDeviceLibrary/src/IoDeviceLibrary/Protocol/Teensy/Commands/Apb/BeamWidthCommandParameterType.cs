/*
 * Internal beam-width command values: 0 for wide, 1 for narrow.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    internal enum BeamWidthCommandParameterType
    {
        BEAMWIDTH_WIDE = 0, 
        BEAMWIDTH_NARROW = 1
    }
}
