/*
 * Full command set of a MaxaBeam light, built on the control-interface and spotlight contracts. It
 * has settable beam level, strobe and zoom properties, read-only state and temperature, and one
 * method per discrete command for beam, strobe, zoom and stored positions.
 */
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.BaseTypes;
using SpotlightLibrary.Protocol.MaxaBeam;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace SpotlightLibrary.Devices
{
    [ComVisible(false)]
    public interface IMaxaBeamDevice : IControlInterfaceDevice, ISpotlightDevice
    {
        BeamLevelType BeamLevel { get; set; }

        bool IsLaser { get; }

        SpotlightStateType SpotlightState { get; }

        /// <summary>
        /// StrobePercentage and StrobeRate are plain ints, and the interface declares no range for
        /// them.
        /// </summary>
        int StrobePercentage { get; set; }

        int StrobeRate { get; set; }

        StrobeStateType StrobeState { get; set; }

        string Temperature { get; }

        int ZoomPosition { get; set; }

        void BeamLevelRecall();

        void BeamLevelStore();

        void DecrementBeamLevel();

        void DecrementStrobeState();

        void GoToFullProgrammedFloodPosition();

        void GoToFullProgrammedSpotPosition();

        /// <summary>
        /// GoToPositionXX takes a percent of travel as an int, and no range is declared here.
        /// </summary>
        void GoToPositionXX(int percentOfTravel);

        void GoToProgrammedInitailPosition();

        void IncrementBeamLevel();

        void IncrementStrobeState();

        void RestoreFactorySettings();

        void StoreInitialPosition();

        void StoreZoomInMaximum();

        void StoreZoomOutMaximum();

        void StrobeDurationDecreases();

        void StrobeDurationIncreases();

        void StrobeDurationStopAndStore();

        void StrobeFrequencyDecreases();

        void StrobeFrequencyIncreases();

        void StrobeFrequencyStopAndStore();

        void StrobeOff();

        /// <summary>
        /// These fixed-rate strobe commands sit beside StrobeOff and the settable StrobeState
        /// property.
        /// </summary>
        void StrobeOnAt5Hz();

        void StrobeOnAt10Hz();

        void StrobeOnAt25Hz();

        void StrobeOnAt49Hz();

        void StrobeStoreCurrentPercentage();

        void StrobeStoreCurrentRate();

        void ZoomIn();

        void ZoomInOverridingStoredSpotLimit();

        void ZoomOut();

        void ZoomOutOverridingStoredSpotLimit();

        void ZoomRateDecreases();

        void ZoomRateIncreases();

        void ZoomStop();

        void ZoomStopAndStore();

        void ZoomStop_PZS();
    }
}
