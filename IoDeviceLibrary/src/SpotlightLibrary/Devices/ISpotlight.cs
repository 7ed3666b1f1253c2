/*
 * Minimal spotlight contract: power, beam level, strobe rate and zoom, all as read-write
 * properties.
 */
using SpotlightLibrary.Protocol.MaxaBeam;
using System.Runtime.InteropServices;

namespace SpotlightLibrary.Devices
{
    [ComVisible(false)]
    public interface ISpotlight
    {
        bool SpotlightPower { get; set; }

        BeamLevelType SpotlightBeamLevel { get; set; }

        StrobeStateType SpotlightStrobeRate { get; set; }

        int SpotlightZoom { get; set; }
    }
}
